/*
 * Tests the static geometry routines in Intersections and the matching extension methods on
 * triangles, oriented boxes, capsules, planes and rays. The cases start with 2D segment crossing
 * and convex polygons, then ray and segment hits on spheres and triangles, closest points and
 * triangle-versus-volume overlap. They go on to oriented-box corners, transforms, splitting,
 * containment, face planes and box-box separation, and end with capsules and segment-to-segment
 * distance. Values follow the XNA conventions: Forward is -Z, Backward is +Z, Right is +X, and a
 * Plane holds the points where Normal · p + D = 0. Each case uses numbers whose expected answer
 * can be worked out by hand.
 */
using System;
using Junction.Primitives;
using Microsoft.Xna.Framework;
using Xunit;

namespace Junction.Tests.Primitives
{
    public class LinesAndPolygonTests
    {
        [Fact]
        public void LinesCross_ReportsCrossingSegmentsOnly()
        {
            // The diagonals of the 10 by 10 square cross at (5, 5).
            Assert.True(Intersections.LinesCross(new Vector2(0, 0), new Vector2(10, 10), new Vector2(0, 10), new Vector2(10, 0)));
            // The second segment stops short of y = 0.
            Assert.False(Intersections.LinesCross(new Vector2(0, 0), new Vector2(10, 0), new Vector2(5, 1), new Vector2(5, 2)));
            // The first segment stops short of x = 5.
            Assert.False(Intersections.LinesCross(new Vector2(0, 0), new Vector2(1, 0), new Vector2(5, -1), new Vector2(5, 1)));
            // Distinct parallel segments never meet; collinear ones do where they overlap.
            Assert.False(Intersections.LinesCross(0, 0, 10, 0, 0, 5, 10, 5));
            // The segment from 8 to 12 shares 8..10 with 0..10, while 11..12 starts beyond 10.
            Assert.True(Intersections.LinesCross(0, 0, 10, 0, 8, 0, 12, 0));
            Assert.False(Intersections.LinesCross(0, 0, 10, 0, 11, 0, 12, 0));
        }

        [Fact]
        public void PointInConvexPolygon_UsesTheClockwiseWinding()
        {
            // In y-up axes these corners run clockwise. (8, 1) lies near an edge but inside, and
            // (15, 5) and (-1, 5) lie past opposite sides.
            Vector2[] square = { new Vector2(0, 0), new Vector2(0, 10), new Vector2(10, 10), new Vector2(10, 0) };
            Assert.True(Intersections.PointInConvexPolygon(new Vector2(5, 5), square));
            Assert.True(Intersections.PointInConvexPolygon(new Vector2(8, 1), square));
            Assert.False(Intersections.PointInConvexPolygon(new Vector2(15, 5), square));
            Assert.False(Intersections.PointInConvexPolygon(new Vector2(-1, 5), square));

            // Here the z of (b - a) × (c - a) is 0·0 - 10·10 = -100 and the result is true.
            // Swapping b and c gives +100 and false, and the collinear points give 0 and false.
            Assert.True(Intersections.TriangleIsCCW(new Vector2(0, 0), new Vector2(0, 10), new Vector2(10, 0)));
            Assert.False(Intersections.TriangleIsCCW(new Vector2(0, 0), new Vector2(10, 0), new Vector2(0, 10)));
            Assert.False(Intersections.TriangleIsCCW(new Vector2(0, 0), new Vector2(1, 1), new Vector2(2, 2)));
        }
    }

    public class RayAndSegmentTests
    {
        /// <summary>
        /// The triangle lies in the plane x = 5 with corners at (y, z) = (-1, -1), (2, -1) and (-1,
        /// 2), so it covers y + z ≤ 1 where y, z ≥ -1.
        /// </summary>
        static readonly Triangle WallAtX5 = new Triangle(new Vector3(5, -1, -1), new Vector3(5, 2, -1), new Vector3(5, -1, 2));

        [Fact]
        public void LineSegment_Sphere_HitsWithinTheSegmentOnly()
        {
            // The sphere has radius 1 and sits 10 along +X. A segment of length 1 stops short, one
            // of length 20 enters at the near surface (9, 0, 0), and an upward ray passes beside
            // it.
            BoundingSphere sphere = new BoundingSphere(new Vector3(10, 0, 0), 1);
            Ray ray = new Ray(Vector3.Zero, Vector3.Right);
            Assert.Null(Intersections.LineSegment_Sphere(ray, 1, sphere));
            Near.Equal(new Vector3(9, 0, 0), Intersections.LineSegment_Sphere(ray, 20, sphere).Value);
            Assert.Null(Intersections.LineSegment_Sphere(new Ray(Vector3.Zero, Vector3.Up), 20, sphere));

            // The two-point form hits when one end is inside the sphere or the segment passes through it.
            Near.Equal(new Vector3(9, 0, 0), Intersections.LineSegment_Sphere(Vector3.Zero, new Vector3(9.5f, 0, 0), sphere).Value);
            Near.Equal(new Vector3(9, 0, 0), Intersections.LineSegment_Sphere(Vector3.Zero, new Vector3(20, 0, 0), sphere).Value);
            // This segment ends at x = 5, 4 units before the surface.
            Assert.Null(Intersections.LineSegment_Sphere(Vector3.Zero, new Vector3(5, 0, 0), sphere));
        }

        [Fact]
        public void LineSegment_Triangle_StopsAtTheSegmentEnd()
        {
            Ray ray = new Ray(Vector3.Zero, Vector3.Right);
            // The ray reaches the plane x = 5 at distance 5, so a segment of length 10 hits and
            // one of length 4 does not.
            Near.Equal(new Vector3(5, 0, 0), Intersections.LineSegment_Triangle(ray, 10, WallAtX5).Value);
            Assert.Null(Intersections.LineSegment_Triangle(ray, 4, WallAtX5));
            Near.Equal(new Vector3(5, 0, 0), Intersections.LineSegment_Triangle(Vector3.Zero, new Vector3(6, 0, 0), WallAtX5).Value);
            // This segment crosses x = 5 at y = 5, where y + z = 5 lies outside the triangle.
            Assert.Null(Intersections.LineSegment_Triangle(new Vector3(0, 5, 0), new Vector3(6, 5, 0), WallAtX5));
        }

        [Fact]
        public void Ray_Triangle_GivesDistanceAndPoint()
        {
            Assert.Equal(5f, Intersections.Ray_Triangle(new Ray(Vector3.Zero, Vector3.Right), WallAtX5).Value, 4);
            // The V form returns the hit point instead of the distance. (5, 0.5, 0) gives y + z =
            // 0.5, which is inside.
            Near.Equal(new Vector3(5, 0.5f, 0), Intersections.Ray_TriangleV(new Ray(new Vector3(0, 0.5f, 0), Vector3.Right), WallAtX5).Value);
            // A ray along -X points away from the plane x = 5.
            Assert.Null(Intersections.Ray_Triangle(new Ray(Vector3.Zero, Vector3.Left), WallAtX5));
            // At x = 5 this ray would pass (5, 3, 3), where y + z = 6, outside the triangle.
            Assert.Null(Intersections.Ray_TriangleV(new Ray(new Vector3(0, 3, 3), Vector3.Right), WallAtX5));
        }

        [Fact]
        public void PointTests_DifferOnTheEdge()
        {
            // A point exactly on the surface, 1 from the centre of a radius-1 sphere, counts as
            // inside, and 1.01 does not.
            Assert.True(Intersections.PointIntersectsSphere(new Vector3(1, 0, 0), new BoundingSphere(Vector3.Zero, 1)));
            Assert.False(Intersections.PointIntersectsSphere(new Vector3(1.01f, 0, 0), new BoundingSphere(Vector3.Zero, 1)));

            Vector3 a = Vector3.Zero, b = new Vector3(4, 0, 0), c = new Vector3(0, 4, 0);
            // The triangle is A(0,0,0), B(4,0,0), C(0,4,0), and (1, 1, 0) is inside with either
            // winding.
            Assert.True(Intersections.PointInsideTriangle(a, b, c, new Vector3(1, 1, 0)));
            Assert.True(Intersections.PointInsideTriangle(new Triangle(a, c, b), new Vector3(1, 1, 0)));
            // (2, 0, 0) lies on edge AB. PointInsideTriangle rejects it, as it rejects a NaN
            // coordinate, while PointInTriangle below accepts it.
            Assert.False(Intersections.PointInsideTriangle(a, b, c, new Vector3(2, 0, 0)));
            Assert.False(Intersections.PointInsideTriangle(a, b, c, new Vector3(float.NaN, 0, 0)));
            Assert.True(Intersections.PointInTriangle(new Vector3(2, 0, 0), a, b, c));
            // (3, 3, 0) has x + y = 6, beyond edge BC at x + y = 4.
            Assert.False(Intersections.PointInTriangle(new Vector3(3, 3, 0), a, b, c));
        }

        [Fact]
        public void Triangle_Triangle_FindsThePiercingEdge()
        {
            // The flat triangle lies in y = 0 around the origin. The upright triangle's edge from
            // (0, -1, 0) to (0, 1, 0) pierces it at the origin.
            Triangle flat = new Triangle(new Vector3(-5, 0, -5), new Vector3(5, 0, -5), new Vector3(0, 0, 5));
            Triangle upright = new Triangle(new Vector3(0, -1, 0), new Vector3(0, 1, 0), new Vector3(0, 1, 1));
            Near.Equal(Vector3.Zero, Intersections.Triangle_Triangle(upright, flat).Value);
            // Only the second triangle's edge pierces the first.
            Near.Equal(Vector3.Zero, Intersections.Triangle_Triangle(flat, upright).Value);
            // Only the third edge, from the second point to the third, crosses inside.
            Triangle third = new Triangle(new Vector3(10, 1, 0), new Vector3(0, 1, 0), new Vector3(0, -1, 0));
            Near.Equal(Vector3.Zero, Intersections.Triangle_Triangle(third, flat).Value);
            // All of the first triangle lies above the plane of the second.
            Triangle above = new Triangle(new Vector3(0, 1, 0), new Vector3(1, 2, 0), new Vector3(0, 2, 1));
            // All three corners have y ≥ 1, above the flat triangle's plane y = 0.
            Assert.Null(Intersections.Triangle_Triangle(above, flat));
        }
    }

    public class ClosestPointTests
    {
        /// <summary>
        /// A triangle in the plane z = 0 shared by the closest-point and overlap tests. Its long
        /// edge BC runs along x + y = 4.
        /// </summary>
        static readonly Vector3 A = Vector3.Zero, B = new Vector3(4, 0, 0), C = new Vector3(0, 4, 0);

        [Fact]
        public void ClosestPtPointTriangle_CoversVertexEdgeAndFaceRegions()
        {
            // A point past a corner, beyond both edges that meet there, maps to that corner.
            Near.Equal(A, Intersections.ClosestPtPointTriangle(new Vector3(-1, -1, 0), A, B, C));
            Near.Equal(B, Intersections.ClosestPtPointTriangle(new Vector3(6, -1, 0), A, B, C));
            Near.Equal(C, Intersections.ClosestPtPointTriangle(new Vector3(-1, 6, 0), A, B, C));
            // A point outside one edge projects onto it: (2, -3) onto AB at (2, 0), (-3, 2) onto
            // AC at (0, 2), and (3, 3) onto BC at its midpoint (2, 2).
            Near.Equal(new Vector3(2, 0, 0), Intersections.ClosestPtPointTriangle(new Vector3(2, -3, 0), A, B, C));
            Near.Equal(new Vector3(0, 2, 0), Intersections.ClosestPtPointTriangle(new Vector3(-3, 2, 0), A, B, C));
            Near.Equal(new Vector3(2, 2, 0), Intersections.ClosestPtPointTriangle(new Vector3(3, 3, 0), A, B, C));
            // Above the face, the point just drops its z, from (1, 1, 5) to (1, 1, 0).
            Near.Equal(new Vector3(1, 1, 0), Intersections.ClosestPtPointTriangle(new Vector3(1, 1, 5), A, B, C));
        }

        [Fact]
        public void SphereAndBox_AgainstTriangle()
        {
            // The triangle point nearest (1, 1, 2) is (1, 1, 0), 2 away, so radius 2 touches and
            // radius 1.9 falls short.
            Assert.True(Intersections.Sphere_Triangle(new BoundingSphere(new Vector3(1, 1, 2), 2), A, B, C));
            Assert.False(Intersections.Sphere_Triangle(new BoundingSphere(new Vector3(1, 1, 2), 1.9f), A, B, C));
            // The box -1..1 holds corner A. The box 3..5 in x and y has x + y ≥ 6, wholly beyond
            // edge BC.
            Assert.True(Intersections.BoundingBox_Triangle(new BoundingBox(new Vector3(-1, -1, -1), new Vector3(1, 1, 1)), A, B, C));
            Assert.False(Intersections.BoundingBox_Triangle(new BoundingBox(new Vector3(3, 3, -1), new Vector3(5, 5, 1)), A, B, C));

            Triangle t = new Triangle(A, B, C);
            // The sphere at (1, 1, 1) is 1 from the face, inside radius 1.5. The box from z = 1 to
            // 2 stays above the triangle's plane z = 0.
            Assert.True(t.Intersects(new BoundingSphere(new Vector3(1, 1, 1), 1.5f)));
            Assert.False(t.Intersects(new BoundingBox(new Vector3(1, 1, 1), new Vector3(2, 2, 2))));
            Assert.True(t.Intersects(new OOBB(new BoundingBox(new Vector3(-1, -1, -1), new Vector3(1, 1, 1)))));
            // A box turned 45 degrees about Z across the long edge.
            Assert.True(t.Intersects(new OOBB(new Vector3(2, 2, 0), Vector3.Normalize(new Vector3(1, 1, 0)), Vector3.Normalize(new Vector3(-1, 1, 0)), Vector3.Backward, new Vector3(0.5f, 3, 1))));
            // A thin rod crossed by a slanted triangle whose point nearest the rod's centre is outside it.
            Assert.True(Intersections.BoundingBox_Triangle(new BoundingBox(new Vector3(-10, -0.1f, -0.1f), new Vector3(10, 0.1f, 0.1f)), new Vector3(9, -1, -1), new Vector3(9, -1, 1), new Vector3(2, 6, 0)));
            // Within asks for a vertex inside the sphere, not an edge crossing it.
            Assert.True(t.Within(new BoundingSphere(new Vector3(4, 0.5f, 0), 1)));
            // In the case above, vertex B is 0.5 from (4, 0.5, 0). Here edge AB crosses the
            // sphere, but A and B are 2 away and C is √20 away, so Within is false.
            Assert.False(t.Within(new BoundingSphere(new Vector3(2, 0, 0), 1)));
        }

        [Fact]
        public void TriangleBoxes_AreTight()
        {
            Triangle t = new Triangle(new Vector3(1, -2, 3), new Vector3(-4, 5, 0), new Vector3(2, 2, -6));
            // The box takes the smallest and largest of each coordinate over the three corners: x
            // from -4 to 2, y from -2 to 5, z from -6 to 3.
            BoundingBox bx = Intersections.BoundingBoxFromTriangle(t);
            Assert.Equal(new Vector3(-4, -2, -6), bx.Min);
            Assert.Equal(new Vector3(2, 5, 3), bx.Max);

            // Starting from float.MaxValue and float.MinValue lets the first input set both
            // corners. Each later triangle or point only widens them, so the point at z = 10
            // raises max z from 3 to 10.
            Vector3 min = new Vector3(float.MaxValue), max = new Vector3(float.MinValue);
            Intersections.TightBoundingBoxCoords(ref min, ref max, t);
            Intersections.TightBoundingBoxCoords(ref min, ref max, new Vector3(0, 0, 10));
            Assert.Equal(new Vector3(-4, -2, -6), min);
            Assert.Equal(new Vector3(2, 5, 10), max);
        }

        [Fact]
        public void RotateToFace_TurnsForwardTowardTheTarget()
        {
            Vector3 origin = new Vector3(1, 2, 3);
            Vector3 target = new Vector3(11, 2, 3);
            // The target is 10 units along +X, so the rotation turns Forward (-Z) onto Right (+X),
            // keeps Up, and adds no translation.
            Matrix m = Intersections.RotateToFace(origin, target, Vector3.Up);
            Near.Equal(Vector3.Right, Vector3.Transform(Vector3.Forward, m));
            Near.Equal(Vector3.Up, Vector3.Transform(Vector3.Up, m));
            Assert.Equal(Vector3.Zero, m.Translation);
        }
    }

    public class OrientedBoxTests
    {
        // The box from (-1,4,-1) to (1,6,1).
        static readonly OOBB Box = new OOBB(new BoundingBox(new Vector3(-1, 4, -1), new Vector3(1, 6, 1)));

        [Fact]
        public void Corners_MinMaxAndTransform()
        {
            Vector3[] v;
            // Verticies fills an array with 8 distinct corners, Min at index 0 and Max at index 6.
            Box.Verticies(out v);
            Assert.Equal(8, v.Length);
            Assert.Equal(Box.Min, v[0]);
            Assert.Equal(Box.Max, v[6]);
            Assert.Equal(new Vector3(-1, 4, -1), Box.Min);
            Assert.Equal(8, new System.Collections.Generic.HashSet<Vector3>(v).Count);

            OOBB box = Box;
            // XNA multiplies left to right, so the box first turns 90° about Y, then moves 10
            // along X. The centre (0, 5, 0) lies on the Y axis, so the turn leaves it in place and
            // the move takes it to (10, 5, 0). Right (+X) turns to Forward (-Z), and a pure
            // rotation leaves the half dimensions unchanged.
            Matrix m = Matrix.CreateRotationY(MathHelper.PiOver2) * Matrix.CreateTranslation(10, 0, 0);
            OOBB moved;
            OOBB.Transform(ref box, ref m, out moved);
            Near.Equal(new Vector3(10, 5, 0), moved.Center);
            Near.Equal(Vector3.Forward, moved.Right);
            Near.Equal(Vector3.Up, moved.Up);
            Assert.Equal(Box.HalfDims, moved.HalfDims);
        }

        [Fact]
        public void Transform_ScalesTheHalfDims()
        {
            OOBB box = new OOBB(Vector3.Zero, Vector3.Right, Vector3.Up, Vector3.Backward, new Vector3(1, 2, 3));
            // A uniform scale of 2 doubles each half dimension while the axes stay unit length.
            // The centre at the origin only picks up the translation.
            Matrix m = Matrix.CreateScale(2) * Matrix.CreateTranslation(0, 5, 0);
            OOBB scaled;
            OOBB.Transform(ref box, ref m, out scaled);
            Near.Equal(new Vector3(2, 4, 6), scaled.HalfDims);
            Near.Equal(new Vector3(0, 5, 0), scaled.Center);
            Near.Equal(Vector3.Right, scaled.Right);
        }

        [Fact]
        public void SplitBox_HalvesTheLongestSide()
        {
            // Half dimensions are (4, 1, 1), so X is longest and each half gets (2, 1, 1), centred
            // at x = 2 and x = 6, summing to twice the original centre (4, 1, 1). MaxDimension
            // reports the largest half dimension, 4, not the full side of 8.
            OOBB bx = new OOBB(new BoundingBox(new Vector3(0, 0, 0), new Vector3(8, 2, 2)));
            OOBB a = default(OOBB), b = default(OOBB);
            OOBB.SplitBox(ref bx, ref a, ref b);
            Assert.Equal(new Vector3(2, 1, 1), a.HalfDims);
            Assert.Equal(a.HalfDims, b.HalfDims);
            Near.Equal(new Vector3(8, 2, 2), a.Center + b.Center);
            Assert.Equal(4f, Math.Abs(a.Center.X - b.Center.X), 4);
            Assert.Equal(4f, bx.MaxDimension());

            // Here Z is longest with half dimension 3, so each half gets 1.5 and the centres are 3
            // apart.
            OOBB tall = new OOBB(new BoundingBox(Vector3.Zero, new Vector3(2, 2, 6)));
            OOBB.SplitBox(ref tall, ref a, ref b);
            Assert.Equal(new Vector3(1, 1, 1.5f), a.HalfDims);
            Assert.Equal(3f, Math.Abs(a.Center.Z - b.Center.Z), 4);
        }

        [Fact]
        public void Contains_TestsThePointAgainstTheBox()
        {
            Assert.Equal(ContainmentType.Disjoint, Box.Contains(new Vector3(100, 100, 100)));
            // y = 3.9 is just below the box's lower face at y = 4.
            Assert.Equal(ContainmentType.Disjoint, Box.Contains(new Vector3(0, 3.9f, 0)));
            Assert.Equal(ContainmentType.Contains, Box.Contains(new Vector3(0.5f, 5.5f, -0.5f)));

            // The axes are turned 45° about Z, with half dimensions 2 and 0.5. (1.2, 1.2, 0)
            // projects to about 1.70 on the long axis and 0 on the short one, so it is inside.
            // (1.2, -1.2, 0) projects to about -1.70 on the short axis, beyond 0.5.
            OOBB turned = new OOBB(Vector3.Zero, Vector3.Normalize(new Vector3(1, 1, 0)), Vector3.Normalize(new Vector3(-1, 1, 0)), Vector3.Backward, new Vector3(2, 0.5f, 1));
            Assert.Equal(ContainmentType.Contains, turned.Contains(new Vector3(1.2f, 1.2f, 0)));
            Assert.Equal(ContainmentType.Disjoint, turned.Contains(new Vector3(1.2f, -1.2f, 0)));
        }

        [Fact]
        public void Planes_LieOnTheFacesWithOutwardNormals()
        {
            Plane[] p;
            Box.Planes(out p);
            // The planes come in the order -X, -Y, -Z, +X, +Y, +Z, with outward normals. With half
            // dimensions of 1, each face centre is the box centre plus its normal, and the box
            // centre lies at signed distance -1 from every face.
            Vector3[] normals = { Vector3.Left, Vector3.Down, Vector3.Forward, Vector3.Right, Vector3.Up, Vector3.Backward };
            for (int i = 0; i < 6; i++)
            {
                Near.Equal(normals[i], p[i].Normal);
                Vector3 faceCenter = Box.Center + normals[i];
                Assert.Equal(0f, p[i].DotCoordinate(faceCenter), 4);
                Assert.Equal(-1f, p[i].DotCoordinate(Box.Center), 4);
            }
        }

        [Fact]
        public void Plane_IntersectsUseXnasConvention()
        {
            // Since Normal · p + D = 0, Plane(Up, -5) is y = 5, which cuts the box from y = 4 to
            // 6. y = 7 clears the box, and Plane(Down, 6) is the top face y = 6, where touching
            // counts as intersecting.
            Plane y5 = new Plane(Vector3.Up, -5);
            Assert.Equal(PlaneIntersectionType.Intersecting, new BoundingBox(new Vector3(-1, 4, -1), new Vector3(1, 6, 1)).Intersects(y5));
            Assert.True(Intersections.OOBB_Plane(Box, y5));
            Assert.True(Box.Intersects(y5));
            Assert.True(y5.Intersects(Box));
            Plane y7 = new Plane(Vector3.Up, -7);
            Assert.False(Box.Intersects(y7));
            Assert.False(Extension.Intersects(y7, Box));
            Assert.True(Box.Intersects(new Plane(Vector3.Down, 6)));
        }

        [Fact]
        public void Ray_EntersTheBox()
        {
            // From z = -10 the ray enters the face at z = -1 after 9 units, and a ray starting
            // inside gives 0. A ray pointing away, or one passing at y = 7 above the box, gives
            // null.
            Assert.Equal(9f, Intersections.OOBB_Ray(Box, new Ray(new Vector3(0, 5, -10), Vector3.Backward)).Value, 4);
            Assert.Equal(0f, Intersections.OOBB_Ray(Box, new Ray(new Vector3(0, 5, 0), Vector3.Backward)).Value, 4);
            Assert.Null(Intersections.OOBB_Ray(Box, new Ray(new Vector3(0, 5, -10), Vector3.Forward)));
            Assert.Null(new Ray(new Vector3(0, 7, -10), Vector3.Backward).Intersects(Box));

            // A unit cube turned 45° about Y reaches √2 along X, so the ray from x = -10 enters at
            // x = -√2, 10 - √2 along.
            OOBB turned = new OOBB(Vector3.Zero, Vector3.Normalize(new Vector3(1, 0, 1)), Vector3.Up, Vector3.Normalize(new Vector3(-1, 0, 1)), Vector3.One);
            Assert.Equal(10f - (float)Math.Sqrt(2), Intersections.OOBB_Ray(turned, new Ray(new Vector3(-10, 0, 0), Vector3.Right)).Value, 3);
        }

        [Fact]
        public void OOBB_OOBB_SeparatesOnFaceAndEdgeAxes()
        {
            OOBB a = new OOBB(new BoundingBox(-Vector3.One, Vector3.One));
            // Box a spans -1 to 1 on X. The box starting at 0.9 overlaps it by 0.1, and the one
            // starting at 2.1 leaves a gap of 1.1.
            Assert.True(a.Intersects(new OOBB(new BoundingBox(new Vector3(0.9f, -1, -1), new Vector3(2.9f, 1, 1)))));
            Assert.False(Intersections.OOBB_OOBB(a, new OOBB(new BoundingBox(new Vector3(2.1f, -1, -1), new Vector3(4, 1, 1)))));

            // Rotated 45 degrees about Y: its corner reaches sqrt(2) along X.
            OOBB diamond = new OOBB(new Vector3(2.3f, 0, 0), Vector3.Normalize(new Vector3(1, 0, 1)), Vector3.Up, Vector3.Normalize(new Vector3(-1, 0, 1)), Vector3.One);
            // The diamond's corner reaches 2.3 - √2 ≈ 0.886, inside a's face at x = 1. Moved to
            // 2.5, the corner reaches about 1.086 and the boxes separate.
            Assert.True(Intersections.OOBB_OOBB(a, diamond));
            diamond.Center = new Vector3(2.5f, 0, 0);
            Assert.False(Intersections.OOBB_OOBB(diamond, a));

            // Two edges crossed at right angles, separated only along the cross of the edges.
            OOBB rodA = new OOBB(Vector3.Zero, Vector3.Normalize(new Vector3(1, 1, 0)), Vector3.Normalize(new Vector3(-1, 1, 0)), Vector3.Backward, new Vector3(0.1f, 0.1f, 5));
            OOBB rodB = new OOBB(new Vector3(0, 0.5f, 0), Vector3.Right, Vector3.Normalize(new Vector3(0, 1, 1)), Vector3.Normalize(new Vector3(0, -1, 1)), new Vector3(5, 0.1f, 0.1f));
            // Rod A lies along Z and rod B along X, so the separating axis is Y. Each rod's turned
            // cross-section reaches 0.1 · √2 ≈ 0.141 along Y, about 0.283 together, which is below
            // the 0.5 gap and above the 0.2 gap.
            Assert.False(Intersections.OOBB_OOBB(rodA, rodB));
            rodB.Center = new Vector3(0, 0.2f, 0);
            Assert.True(Intersections.OOBB_OOBB(rodA, rodB));
        }

        [Fact]
        public void PointAndSphere_AgainstTheBox()
        {
            Vector3 q = Vector3.Zero;
            // The point's offset on each box axis is clamped to the half dimensions, so (5, 5, 0)
            // has its x cut to 1, while (0.5, 4.5, 0), already inside, stays put. The result is
            // written into q.
            Intersections.ClosestPtPointOBB(new Vector3(5, 5, 0), Box, ref q);
            Near.Equal(new Vector3(1, 5, 0), q);
            Intersections.ClosestPtPointOBB(new Vector3(0.5f, 4.5f, 0), Box, ref q);
            Near.Equal(new Vector3(0.5f, 4.5f, 0), q);

            // Squared distances add the excess on each axis: (5 - 1)² = 16. For (-3, 2, 3), each
            // axis is 2 beyond the box, giving 4 + 4 + 4 = 12, and a point inside gives 0.
            Assert.Equal(16f, Intersections.SqDistPointOBB(new Vector3(5, 5, 0), Box), 4);
            Assert.Equal(12f, Intersections.SqDistPointOBB(new Vector3(-3, 2, 3), Box), 4);
            Assert.Equal(0f, Intersections.SqDistPointOBB(new Vector3(0, 5, 0), Box));

            // The sphere at (5, 5, 0) is 4 from the box, so radius 4 touches and radius 3.9 does
            // not.
            Assert.True(Intersections.OOBB_Sphere(Box, new BoundingSphere(new Vector3(5, 5, 0), 4)));
            Assert.False(new BoundingSphere(new Vector3(5, 5, 0), 3.9f).Intersects(Box));
        }
    }

    public class CapsuleTests
    {
        /// <summary>
        /// A capsule around the X-axis segment from -5 to 5 with radius 1, shared by the capsule
        /// tests.
        /// </summary>
        static readonly BoundingCapsule Rod = new BoundingCapsule { P0 = new Vector3(-5, 0, 0), P1 = new Vector3(5, 0, 0), Radius = 1 };

        [Fact]
        public void Capsules_IntersectThroughTheirCoreSegments()
        {
            // The upright core segment comes within 1.5 of the rod's core, at (3, 0, 0). Radii 1 +
            // 0.6 = 1.6 reach that gap and 1 + 0.4 = 1.4 do not.
            BoundingCapsule upright = new BoundingCapsule { P0 = new Vector3(3, 1.5f, 0), P1 = new Vector3(3, 8, 0), Radius = 0.6f };
            Assert.True(Rod.Intersects(upright));
            upright.Radius = 0.4f;
            Assert.False(Intersections.Capsule_Capsule(Rod, upright));
            // The centre (6.5, 0, 0) is 1.5 from the rod's end at x = 5, which gives the same 1.6
            // against 1.4 outcome.
            Assert.True(Rod.Intersects(new BoundingCapsule(new BoundingSphere(new Vector3(6.5f, 0, 0), 0.6f))));
            Assert.False(Rod.Intersects(new BoundingCapsule(new BoundingSphere(new Vector3(6.5f, 0, 0), 0.4f))));

            // The sphere centre is 2.5 from the core, exactly 1 + 1.5 at radius 1.5, and out of
            // reach at radius 1.4.
            Assert.True(Intersections.Sphere_Capsule(new BoundingSphere(new Vector3(0, 2.5f, 0), 1.5f), Rod));
            Assert.False(Intersections.Sphere_Capsule(new BoundingSphere(new Vector3(0, 2.5f, 0), 1.4f), Rod));
        }

        [Fact]
        public void Ray_Capsule_HitsWhenTheRayPassesWithinTheRadius()
        {
            // Rays along +Z at y = 0.5 pass within the radius. Starting at z = -5 instead of -10
            // must give a shorter distance that is still positive.
            float? far = Intersections.Ray_Capsule(new Ray(new Vector3(0, 0.5f, -10), Vector3.Backward), Rod);
            float? near = new Ray(new Vector3(0, 0.5f, -5), Vector3.Backward).Intersects(Rod);
            Assert.True(near.Value > 0 && near.Value < far.Value);
            // At y = 1.5 the ray passes outside the radius, and a ray along -Z from z = -10 heads
            // away from the rod.
            Assert.Null(Intersections.Ray_Capsule(new Ray(new Vector3(0, 1.5f, -10), Vector3.Backward), Rod));
            Assert.Null(new Ray(new Vector3(0, 0, -10), Vector3.Forward).Intersects(Rod));
        }

        [Fact]
        public void ClosestPtSegmentSegment_ClampsBothParameters()
        {
            float s, t;
            Vector3 c1, c2;
            // The return value is the squared distance. The closest points are (2.5, 0, 0) and
            // (2.5, 3, 0), 3 apart, so it is 9. s = (2.5 + 5) / 10 = 0.75, and t is the midpoint,
            // 0.5.
            float d = Intersections.ClosestPtSegmentSegment(new Vector3(-5, 0, 0), new Vector3(5, 0, 0), new Vector3(2.5f, 3, -1), new Vector3(2.5f, 3, 1), out s, out t, out c1, out c2);
            Assert.Equal(9f, d, 4);
            Assert.Equal(0.75f, s, 4);
            Assert.Equal(0.5f, t, 4);
            Near.Equal(new Vector3(2.5f, 0, 0), c1);

            // Beyond the end of the first segment both points clamp to ends.
            d = Intersections.ClosestPtSegmentSegment(Vector3.Zero, new Vector3(1, 0, 0), new Vector3(3, 1, 0), new Vector3(3, 5, 0), out s, out t, out c1, out c2);
            // The closest points are the first segment's end (1, 0, 0) and the second's start (3,
            // 1, 0): 2² + 1² = 5.
            Assert.Equal(5f, d, 4);
            Assert.Equal(1f, s);
            Assert.Equal(0f, t);

            // Parallel segments and points.
            d = Intersections.ClosestPtSegmentSegment(Vector3.Zero, new Vector3(4, 0, 0), new Vector3(1, 2, 0), new Vector3(3, 2, 0), out s, out t, out c1, out c2);
            // Parallel segments 2 apart in Y give 4. A first segment that is the single point (1,
            // 1, 1) projects to (1, 0, 0), so t = 1 / 4 and the squared distance is 1 + 1 = 2.
            Assert.Equal(4f, d, 4);
            d = Intersections.ClosestPtSegmentSegment(Vector3.One, Vector3.One, new Vector3(0, 0, 0), new Vector3(4, 0, 0), out s, out t, out c1, out c2);
            Assert.Equal(2f, d, 4);
            Assert.Equal(0.25f, t, 4);
            // Two single points, (0, 0, 0) and (0, 3, 4), give 9 + 16 = 25.
            d = Intersections.ClosestPtSegmentSegment(Vector3.Zero, Vector3.Zero, new Vector3(0, 3, 4), new Vector3(0, 3, 4), out s, out t, out c1, out c2);
            Assert.Equal(25f, d, 4);
        }

        [Fact]
        public void SqDistPointSegment_MeasuresToTheNearestPart()
        {
            Vector3 a = Vector3.Zero, b = new Vector3(2, 0, 0);
            // Above the middle of the segment, the distance is the height, so 1. Past an end it is
            // measured to that end: (-1, 1) to a gives 1 + 1 = 2, and (5, 1) to b gives 3² + 1² =
            // 10.
            Assert.Equal(1f, Intersections.SqDistPointSegment(a, b, new Vector3(1, 1, 0)), 4);
            Assert.Equal(2f, Intersections.SqDistPointSegment(a, b, new Vector3(-1, 1, 0)), 4);
            Assert.Equal(10f, Intersections.SqDistPointSegment(a, b, new Vector3(5, 1, 0)), 4);
        }
    }
}
