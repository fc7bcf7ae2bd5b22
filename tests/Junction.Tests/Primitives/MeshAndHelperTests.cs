/*
 * Unit tests for the geometry and helper primitives: triangle centroid, plane and transforms; the
 * Triangles collection with its indexing, bounds and copying; BoundingBox measuring and fitting
 * extensions; color and rectangle conversion; and the seeded random helpers. Each test builds
 * fixed inputs and compares them with hand-computed results. The expected values are traced in the
 * comments so that a change in convention, such as winding, handedness or scaling, shows up where
 * it matters.
 */
using System;
using System.Collections.Generic;
using Junction.Primitives;
using Microsoft.Xna.Framework;
using Xunit;
using ColorExtension = Junction.Primitives.Extensions.Extension;

namespace Junction.Tests.Primitives
{
    public class TriangleMeshTests
    {
        [Fact]
        public void Triangle_TransformPlaneAndCentroid()
        {
            Triangle t = new Triangle(new Vector3(0, 0, 0), new Vector3(3, 0, 0), new Vector3(0, 3, 0));
            // The centroid is the mean of the three vertices: (0+3+0)/3 = 1 on x and (0+0+3)/3 = 1
            // on y.
            Assert.Equal(new Vector3(1, 1, 0), t.Centroid());
            Plane p = t.Plane();
            // The vertices wind counterclockwise in the xy-plane, so the expected normal is
            // Backward (0,0,1), and D is 0 because the plane passes through the origin.
            Near.Equal(Vector3.Backward, p.Normal);
            Assert.Equal(0f, p.D, 4);

            Matrix m = Matrix.CreateTranslation(0, 0, 5);
            Assert.Equal(new Vector3(3, 0, 5), Triangle.Transform(t, m).P1);
            Assert.Equal(new Vector3(0, 3, 5), Triangle.Transform(t, ref m).P2);
            Quaternion q = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);
            // A +90° turn about Up maps x to -z: x' = 3·cos90 = 0 and z' = -3·sin90 = -3, so P1
            // (3,0,0) lands on (0,0,-3).
            Near.Equal(new Vector3(0, 0, -3), Triangle.Transform(t, q).P1);
            Near.Equal(new Vector3(0, 0, -3), Triangle.Transform(t, ref q).P1);
            // The array constructor takes the vertices in the order P0, P1, P2.
            Assert.Equal(t.P1, new Triangle(new[] { t.P0, t.P1, t.P2 }).P1);
        }

        [Fact]
        public void Triangles_IndexTransformAndBound()
        {
            List<Triangle> list = new List<Triangle>
            {
                new Triangle(new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0)),
                new Triangle(new Vector3(-2, 0, 0), new Vector3(0, 0, 4), new Vector3(0, 3, 0))
            };
            Triangles mesh = new Triangles(list);
            Assert.Equal(2, mesh.Length);
            Assert.Equal(new Vector3(0, 0, 4), mesh.Triangle(1).P1);
            Assert.Equal(mesh.Triangle(1).P2, new Triangles(list.ToArray()).Triangle(1).P2);

            // The box spans all six vertices: min x -2 and max z 4 come from the second triangle,
            // max x 1 from the first, and max y 3 from the second.
            BoundingBox bx = mesh.BoundingBox();
            Assert.Equal(new Vector3(-2, 0, 0), bx.Min);
            Assert.Equal(new Vector3(1, 3, 4), bx.Max);

            // Transform returns a new mesh: P0 moves from -2 to -2+10 = 8, while the original
            // stays at -2.
            Triangles moved = mesh.Transform(Matrix.CreateTranslation(10, 0, 0));
            Assert.Equal(new Vector3(8, 0, 0), moved.Triangle(1).P0);
            Assert.Equal(new Vector3(-2, 0, 0), mesh.Triangle(1).P0);

            // A copied vertex array ignores a trailing partial triangle and later edits.
            Vector3[] verts = { Vector3.Zero, Vector3.One, Vector3.Up, Vector3.Down };
            Triangles copy = new Triangles(verts);
            verts[0] = new Vector3(9, 9, 9);
            Assert.Equal(1, copy.Length);
            Assert.Equal(Vector3.Zero, copy.Triangle(0).P0);
        }
    }

    public class BoxAndColorHelperTests
    {
        /// <summary>
        /// Shared by all tests here, with extent (3,4,6) from min (1,2,3) to max (4,6,9).
        /// </summary>
        static readonly BoundingBox Box = new BoundingBox(new Vector3(1, 2, 3), new Vector3(4, 6, 9));

        [Fact]
        public void BoundingBox_Measures()
        {
            Assert.Equal(new Vector3(3, 4, 6), Box.Dimensions());
            Assert.Equal(3f, Box.Width());
            Assert.Equal(4f, Box.Height());
            Assert.Equal(6f, Box.Depth());
            // Center is min + dimensions/2 = (1+1.5, 2+2, 3+3). FrontCenter keeps that x and y but
            // takes the min z of 3. MaxDimension is the largest extent, the depth of 6.
            Assert.Equal(new Vector3(2.5f, 4, 6), Box.Center());
            Assert.Equal(new Vector3(2.5f, 4, 3), Box.FrontCenter());
            Assert.Equal(6f, Box.MaxDimension());
        }

        [Fact]
        public void BoundingBox_TransformInflateAndFit()
        {
            BoundingBox moved = Box.Transform(Matrix.CreateTranslation(1, 1, 1));
            Assert.Equal(new Vector3(2, 3, 4), moved.Min);
            Assert.Equal(new Vector3(5, 7, 10), moved.Max);

            // Inflate subtracts the vector from Min and adds it to Max on every axis.
            BoundingBox grown = Box.Inflate(Vector3.One);
            Assert.Equal(new Vector3(0, 1, 2), grown.Min);
            Assert.Equal(new Vector3(5, 7, 10), grown.Max);

            // A point already on the box leaves it unchanged. (0,10,5) lowers min x to 0 and
            // raises max y to 10, while z 5 lies inside 3..9.
            Assert.Equal(Box, Box.Fit(new Vector3(4, 6, 9)));
            BoundingBox fitted = Box.Fit(new Vector3(0, 10, 5));
            Assert.Equal(new Vector3(0, 2, 3), fitted.Min);
            Assert.Equal(new Vector3(4, 10, 9), fitted.Max);
            // Fitting a box gives the union of both boxes: (-1,2,3) to (4,6,20).
            BoundingBox both = Box.Fit(new BoundingBox(new Vector3(-1, 3, 4), new Vector3(2, 3, 20)));
            Assert.Equal(new Vector3(-1, 2, 3), both.Min);
            Assert.Equal(new Vector3(4, 6, 20), both.Max);
        }

        [Fact]
        public void ColorAndRectangle_Conversions()
        {
            // Each channel is scaled by 255, so 0.2 becomes 51.
            Assert.Equal(new Color(255, 0, 51, 255), ColorExtension.ToColor(new Vector4(1, 0, 0.2f, 1)));
            // RightBottom is (X+Width, Y+Height) = (10+20, 20+40).
            Assert.Equal(new Point(30, 60), ColorExtension.RightBottom(new Rectangle(10, 20, 20, 40)));
        }
    }

    public class RandomFunctionTests
    {
        [Fact]
        public void Rnd_StaysInRangeAndRndV3IsUnitLength()
        {
            // A fixed seed keeps the 200 samples repeatable, so a range failure can be reproduced.
            Random r = new Random(7);
            for (int i = 0; i < 200; i++)
            {
                float f = RandomFunctions.Rnd(r);
                Assert.InRange(f, 0f, 0.99999f);
                Assert.InRange(RandomFunctions.Rnd(r, -3, -1), -3f, -1f);
                // RndV3 must return a unit vector, checked to four decimal places.
                Assert.Equal(1f, RandomFunctions.RndV3(r).Length(), 4);
            }
            // Equal seeds giving equal vectors shows that RndV3 draws only from the Random passed
            // in.
            Random a = new Random(3), b = new Random(3);
            Assert.Equal(RandomFunctions.RndV3(a), RandomFunctions.RndV3(b));
        }
    }
}
