/*
 * Checks the geometry writers: LineHelper's lines, squares and rectangles, the vertex structs'
 * declarations against their memory layout, and Helper, RegularPolygon, Polygon and Tube from the
 * procedural model code. Each writer appends to a caller's array and advances a ref count, so
 * calls chain into one buffer, and the tests read back only the span each call wrote. The checks
 * look at counts, extents, winding and texture coordinates rather than exact vertex order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Junction.Library.ProceduralModel;
using Junction.Library.ProceduralModel.Structures;
using Junction.ProceduralModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Junction.Tests.Engine
{
    public class LineHelperTests
    {
        /// <summary>
        /// Only X and Y extents are compared, to four decimals; Z is ignored.
        /// </summary>
        static void AssertBounds(IEnumerable<Vector3> points, float minX, float maxX, float minY, float maxY)
        {
            Assert.Equal(minX, points.Min(p => p.X), 4);
            Assert.Equal(maxX, points.Max(p => p.X), 4);
            Assert.Equal(minY, points.Min(p => p.Y), 4);
            Assert.Equal(maxY, points.Max(p => p.Y), 4);
        }

        [Fact]
        public void Line_QuadsSpanTheSegmentAndItsEnds()
        {
            VertexPositionColor[] vx = new VertexPositionColor[100];
            short count = 0;
            // A segment from 0 to 10 with half-width 1 becomes two triangles, six vertices with no
            // index list; the float 2 pushes both ends out by 2, so x spans -2 to 12.
            LineHelper.Line(ref vx, ref count, new Vector2(0, 0), new Vector2(10, 0), Color.Red, 1, 2f);
            Assert.Equal(6, count);
            AssertBounds(vx.Take(6).Select(v => v.Position), -2, 12, -1, 1);
            Assert.All(vx.Take(6), v => Assert.Equal(Color.Red, v.Color));

            // The count carries on from 6, so this line fills slots 6 to 11; without the float
            // argument the ends still reach 1 past each end point, as far as the half-width.
            LineHelper.Line(ref vx, ref count, new Vector2(0, 0), new Vector2(0, 10), Color.Blue, 1);
            Assert.Equal(12, count);
            AssertBounds(vx.Skip(6).Take(6).Select(v => v.Position), -1, 1, -1, 11);

            VertexPositionColorTexture[] tx = new VertexPositionColorTexture[6];
            short tcount = 0;
            // The textured version fills the six-slot array exactly; one of the given texture
            // points turns up at vertex 4, while vertex 0 takes (1, 1).
            LineHelper.Line(ref tx, ref tcount, new Vector2(0, 0), new Vector2(10, 0), Color.White, 1, 2, new Vector2(0.5f, 0), new Vector2(0.5f, 1));
            Assert.Equal(6, tcount);
            AssertBounds(tx.Select(v => v.Position), -2, 12, -1, 1);
            Assert.Equal(new Vector2(1, 1), tx[0].TextureCoordinate);
            Assert.Equal(new Vector2(0.5f, 0), tx[4].TextureCoordinate);
        }

        [Fact]
        public void Line_RoundCapsStayWithinTheThickness()
        {
            VertexPositionColor[] vx = new VertexPositionColor[100];
            short count = 0;
            LineHelper.Line(ref vx, ref count, new Vector2(0, 0), new Vector2(10, 0), Color.Red, 2, 4);
            // 30 vertices: the six-vertex body plus 24 more for the two rounded ends.
            Assert.Equal(30, count);
            AssertBounds(vx.Take(30).Select(v => v.Position), -2, 12, -2, 2);
            foreach (VertexPositionColor v in vx.Take(30))
            {
                float along = MathHelper.Clamp(v.Position.X, 0, 10);
                // Clamping X gives the nearest point on the segment; each vertex lies within the
                // radius 2 of it, so the ends are arcs rather than square corners.
                Assert.True(Vector3.Distance(v.Position, new Vector3(along, 0, 0)) <= 2.0001f);
            }
        }

        [Fact]
        public void SquareAndRectangle_AreCentred()
        {
            VertexPositionColor[] vx = new VertexPositionColor[12];
            short count = 0;
            // The sizes are half-extents: the square of 2 at (5, 5) spans 3 to 7, and the
            // rectangle of 3 by 1 spans -3 to 3 by -1 to 1; at six vertices each, the 12 slots
            // fill exactly.
            LineHelper.Square(ref vx, ref count, new Vector2(5, 5), Color.Red, 2);
            LineHelper.Rectangle(ref vx, ref count, new Vector2(0, 0), Color.Red, 3, 1);
            Assert.Equal(12, count);
            AssertBounds(vx.Take(6).Select(v => v.Position), 3, 7, 3, 7);
            AssertBounds(vx.Skip(6).Select(v => v.Position), -3, 3, -1, 1);

            VertexPositionColorTexture[] tx = new VertexPositionColorTexture[6];
            short tcount = 0;
            LineHelper.Rectangle(ref tx, ref tcount, new Vector2(0, 0), Color.Red, 3, 1);
            AssertBounds(tx.Select(v => v.Position), -3, 3, -1, 1);
            // The sets ignore order and repeats; the textured rectangle uses the four corners of
            // the unit texture square.
            Assert.Equal(new HashSet<Vector2> { Vector2.Zero, Vector2.UnitX, Vector2.UnitY, Vector2.One }, new HashSet<Vector2>(tx.Select(v => v.TextureCoordinate)));
        }
    }

    public class VertexFormatTests
    {
        /// <summary>
        /// Each element count must match the field map, the stride must equal Marshal.SizeOf, and
        /// each element's offset must equal the Marshal offset of its named field, so reordered or
        /// padded fields fail here.
        /// </summary>
        static void AssertMatchesFields<T>(VertexDeclaration declaration, params (VertexElementUsage usage, int index, string field)[] map)
        {
            VertexElement[] elements = declaration.GetVertexElements();
            Assert.Equal(map.Length, elements.Length);
            Assert.Equal(Marshal.SizeOf<T>(), declaration.VertexStride);
            foreach (var m in map)
            {
                // Single also fails if two elements share a usage and index.
                VertexElement e = elements.Single(x => x.VertexElementUsage == m.usage && x.UsageIndex == m.index);
                Assert.Equal((int)Marshal.OffsetOf<T>(m.field), e.Offset);
            }
        }

        [Fact]
        public void EachElementSitsAtItsField()
        {
            AssertMatchesFields<MyVertexPositionNormalColored>(MyVertexPositionNormalColored.VertexDeclaration,
                (VertexElementUsage.Position, 0, "Position"), (VertexElementUsage.TextureCoordinate, 0, "TextureCoordinate"),
                (VertexElementUsage.Normal, 0, "Normal"), (VertexElementUsage.Tangent, 0, "Tangent"), (VertexElementUsage.Binormal, 0, "BiNormal"));
            AssertMatchesFields<VertexBillboard>(VertexBillboard.VertexDeclaration,
                (VertexElementUsage.Position, 0, "Position"), (VertexElementUsage.TextureCoordinate, 0, "TexCoord"),
                (VertexElementUsage.TextureCoordinate, 1, "AdditionalInfo"));
            AssertMatchesFields<VertexSolarFlare>(VertexSolarFlare.VertexDeclaration,
                (VertexElementUsage.Position, 0, "Position"), (VertexElementUsage.TextureCoordinate, 0, "TexCoord"),
                (VertexElementUsage.TextureCoordinate, 1, "AdditionalInfo"), (VertexElementUsage.Color, 0, "Color"));
            // Same checks identity: the interface property returns the static declaration itself.
            Assert.Same(VertexBillboard.VertexDeclaration, ((IVertexType)new VertexBillboard()).VertexDeclaration);
        }
    }

    public class ProceduralShapeTests
    {
        static readonly Vector3 V1 = new Vector3(0, 0, 0), V2 = new Vector3(0, 1, 0), V3 = new Vector3(1, 0, 0), V4 = new Vector3(1, 1, 0);

        [Fact]
        public void Square_WritesFourVerticesAndTwoTriangles()
        {
            MyVertexPositionNormalColored[] vx = new MyVertexPositionNormalColored[8];
            short[] ix = new short[12];
            short vi = 0, ii = 0;
            // Four corners become vertices 0 to 3 and triangles 1-0-2 and 1-2-3; the 2 scales
            // texture coordinates, so corner V4 gets (2, 2), and the normal is +Z (Backward).
            Helper.Square(ref vx, ref ix, ref vi, ref ii, V1, V2, V3, V4, 2);
            Assert.Equal(4, vi);
            Assert.Equal(6, ii);
            Assert.Equal(new short[] { 1, 0, 2, 1, 2, 3 }, ix.Take(6).ToArray());
            Assert.Equal(new Vector2(2, 2), vx[3].TextureCoordinate);
            Assert.All(vx.Take(4), v => Assert.Equal(Vector3.Backward, v.Normal));
            // Each triangle winds the same way as the normal.
            for (int t = 0; t < 6; t += 3)
            {
                Vector3 a = vx[ix[t]].Position, b = vx[ix[t + 1]].Position, c = vx[ix[t + 2]].Position;
                // For triangle 1-0-2, (0,-1,0) × (1,-1,0) = (0,0,1), which has a positive dot
                // product with +Z.
                Assert.True(Vector3.Dot(Vector3.Cross(b - a, c - a), Vector3.Backward) > 0);
            }

            // Writing carries on at vertex 4 and index 6, so the indices shift by 4; texture is
            // (corner + (1, 1)) / (4, 2), giving V1 (0.25, 0.5) and V4 (2/4, 2/2) = (0.5, 1).
            Helper.Square2(ref vx, ref ix, ref vi, ref ii, V1, V2, V3, V4, new Vector2(1, 1), new Vector2(4, 2));
            Assert.Equal(8, vi);
            Assert.Equal(new short[] { 5, 4, 6, 5, 6, 7 }, ix.Skip(6).ToArray());
            Assert.Equal(new Vector2(0.25f, 0.5f), vx[4].TextureCoordinate);
            Assert.Equal(new Vector2(0.5f, 1), vx[7].TextureCoordinate);
        }

        [Fact]
        public void NormalsAndPoints()
        {
            Vector3 n, b, t;
            // For these three points the normal is +Z, the binormal -X and the tangent -Y.
            Helper.CalculateNormals(V1, V2, V3, out n, out b, out t);
            Assert.Equal(Vector3.Backward, n);
            Assert.Equal(Vector3.Left, b);
            Assert.Equal(Vector3.Down, t);

            MyVertexPositionNormalColored p = Helper.Pt(new Vector3(3, 1, 9), n, b, t, 1, new Vector3(1, 0, 0), new Vector3(5, 2, 1));
            Assert.Equal(new Vector2(0.5f, 0.5f), p.TextureCoordinate);
            Assert.Equal(Vector3.Left, p.BiNormal);
            Assert.Equal(Vector3.Down, p.Tangent);
            // The given texture coordinate (2, 6) scaled by 0.5 gives (1, 3).
            Assert.Equal(new Vector2(1, 3), Helper.Pt(V1, n, b, t, 0.5f, new Vector2(2, 6)).TextureCoordinate);
        }

        [Fact]
        public void RegularPolygon_PutsCornersOnTheCircle()
        {
            Vector3 center = new Vector3(1, 2, 3);
            // A four-sided ring of radius 2 facing -Z starts at +Y, then goes to +X and -Y; the
            // normal is kept as given, without normalising.
            RegularPolygon poly = new RegularPolygon(4, center, 2, new Vector3(0, 0, -5));
            Assert.Equal(4, poly.Sides);
            Assert.Equal(new Vector3(0, 0, -5), poly.Normal);
            Near.Equal(center + new Vector3(0, 2, 0), poly.Points[0]);
            Near.Equal(center + new Vector3(2, 0, 0), poly.Points[1]);
            Near.Equal(center + new Vector3(0, -2, 0), poly.Points[2]);

            RegularPolygon tilted = new RegularPolygon(7, Vector3.Zero, 3, new Vector3(1, 0, -1));
            // Every corner is 3 from the centre and perpendicular to the normalised normal, so the
            // ring lies in the plane through the centre.
            Assert.All(tilted.Points, pt =>
            {
                Assert.Equal(3f, pt.Length(), 4);
                Assert.Equal(0f, Vector3.Dot(pt, Vector3.Normalize(new Vector3(1, 0, -1))), 4);
            });
            // A normal along Up still gives a ring in the horizontal plane.
            Assert.All(new RegularPolygon(6, center, 2, Vector3.Up).Points, pt =>
            {
                Assert.Equal(2f, Vector3.Distance(pt, center), 4);
                Assert.Equal(center.Y, pt.Y, 4);
            });

            Vector3[] shared = { Vector3.One };
            Polygon polygon = new Polygon(3, shared);
            shared[0] = Vector3.Zero;
            // Polygon keeps the passed array itself, so the later change to shared[0] shows in
            // Points[0]; Idx is the 3 passed, not the array's length of 1.
            Assert.Equal(3, polygon.Idx);
            Assert.Equal(Vector3.Zero, polygon.Points[0]);
        }

        [Fact]
        public void Tube_WallsFollowTheWayPoints()
        {
            List<TubeWayPoint> points = new List<TubeWayPoint>();
            for (int i = 0; i < 4; i++)
            {
                points.Add(new TubeWayPoint { Center = new Vector3(0, 0, -10 * i), Radius = 2 });
            }
            Tube tube = new Tube(points, 8, 4);
            // 7 rings: the first, 4 smoothed steps, then the last two; 6 bands of 8 quads.
            Assert.Equal(6 * 8 * 4, tube.VxWallsIdx);
            Assert.Equal(6 * 8 * 6, tube.VxIxWallsIdx);
            Assert.Equal((3 + 4 * 8 + 4 * 8) * 2, tube.VxIxLine);
            for (int i = 0; i < tube.VxWallsIdx; i++)
            {
                // The way points run straight down -Z, so each wall vertex sits 2 from the Z axis,
                // within z 0 to -30, with a normal that has no Z part.
                Vector3 p = tube.VxWalls[i].Position;
                Assert.Equal(2f, new Vector2(p.X, p.Y).Length(), 3);
                Assert.InRange(p.Z, -30.001f, 0.001f);
                Assert.Equal(0f, tube.VxWalls[i].Normal.Z, 3);
            }
            for (int i = 0; i < tube.VxIxWallsIdx; i++)
            {
                // Each used index points at a vertex that was written.
                Assert.InRange(tube.VxIxWalls[i], 0, tube.VxWallsIdx - 1);
            }
            // The line list starts with a magenta vertex, and the second vertex is the second way
            // point.
            Assert.Equal(Color.Magenta, tube.VxLines[0].Color);
            Assert.Equal(new Vector3(0, 0, -10), tube.VxLines[1].Position);

            // 20 way points, 10 steps and 16 sides: 173 rings, so 172 bands of 16 quads.
            points.Clear();
            for (int i = 0; i < 20; i++)
            {
                points.Add(new TubeWayPoint { Center = new Vector3(i % 2, 0, -10 * i), Radius = 2 });
            }
            // Both cases fit (way points − 3) × steps + 3 rings: (4 − 3) × 4 + 3 = 7 and (20 − 3)
            // × 10 + 3 = 173; x alternates between 0 and 1, so the path bends at each way point.
            Assert.Equal(172 * 16 * 4, new Tube(points, 16, 10).VxWallsIdx);
        }
    }
}
