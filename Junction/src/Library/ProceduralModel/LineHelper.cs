/*
 * Appends flat triangles at z = 0 into a vertex array the caller owns, for thick line segments and
 * axis-aligned rectangles. Every method writes from _Vx[_VxCnt] and advances the shared counter
 * past what it wrote, so calls pack shapes back to back and each run of three vertices is one
 * triangle. Nothing grows the array, so it must already have room: six vertices per straight
 * segment or rectangle, 6 * pts + 6 per round-capped segment. Shorter overloads forward to fuller
 * ones, and the textured variants add texture coordinates to the same corners.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Junction.Library.ProceduralModel
{
    static public class LineHelper
    {

        /// <summary>
        /// Returns a unit XY vector as (sin, cos), so angle 0 points along +Y. Steps are π / pts
        /// apart, so pt from 0 to pts sweeps exactly half a turn; pts must be positive.
        /// </summary>
        static private Vector3 PolygonAngle(float initialAngle, int pts, int pt)
        {
            float angle = initialAngle + (float)Math.PI / pts * pt;
            return new Vector3((float)Math.Sin(angle), (float)Math.Cos(angle), 0.0f);
        }


        /// <summary>
        /// Draws a 3D line in the game world using the given pen
        /// </summary>
        /// <param name="_Vx">The game's vertex collection</param>
        /// <param name="_VxCnt">The current vertex count</param>
        /// <param name="p0">First point of the line</param>
        /// <param name="p1">End point of the line</param>
        /// <param name="Color">Color of the pen to draw the line with</param>
        /// <param name="HalfThickness">Half the line's width</param>
        /// <param name="pts">The amount of points to join this line with</param>
        static public void Line(ref VertexPositionColor[] _Vx,
            ref short _VxCnt,
            Vector2 p0,
            Vector2 p1,
            Color Color,
            float HalfThickness,
            int pts)
        {
            Vector3 start = new Vector3(p0, 0.0f);
            Vector3 end = new Vector3(p1, 0.0f);

            // p0 must differ from p1, since a zero difference has no direction to normalize.
            Vector3 delta = Vector3.Normalize(end - start);

            // This angle makes rim point 0 equal (dy, -dx), perpendicular to the line, and point
            // pts the opposite side. For a line along +X, atan2(0, -1) = π, so the rim runs (0,
            // -1), (-1, 0), (0, 1): the start cap is a half disc bulging away from end.
            float initialAngle = (float)Math.Atan2(delta.Y, -delta.X);

            Vector3 offset0;
            Vector3 offset1;

            // Create a by connecting smaller pieces
            // Use polygon corner points to divide the start and
            // end Vectors.

            for (int i = 0; i < pts; i++)
            {
                offset0 = PolygonAngle(initialAngle, pts, i) * HalfThickness;
                offset1 = PolygonAngle(initialAngle, pts, i + 1) * HalfThickness;

                // Each step adds one fan wedge to each cap, the cap's center point with rim points
                // i and i + 1.
                _Vx[_VxCnt++] = new VertexPositionColor(start, Color);
                _Vx[_VxCnt++] = new VertexPositionColor(start + offset0, Color);
                _Vx[_VxCnt++] = new VertexPositionColor(start + offset1, Color);

                // Adding half a turn flips the end cap to bulge forward; for +X its rim runs (0,
                // 1), (1, 0), (0, -1).
                offset0 = PolygonAngle(initialAngle + MathHelper.Pi, pts, i) * HalfThickness;
                offset1 = PolygonAngle(initialAngle + MathHelper.Pi, pts, i + 1) * HalfThickness;

                _Vx[_VxCnt++] = new VertexPositionColor(end, Color);
                _Vx[_VxCnt++] = new VertexPositionColor(end + offset0, Color);
                _Vx[_VxCnt++] = new VertexPositionColor(end + offset1, Color);
            }

            // Connect the line

            offset0 = PolygonAngle(initialAngle, pts, 0) * HalfThickness;
            // offset2 equals offset1 and offset3 equals offset0, so the two triangles below fill
            // the rectangle between the two cap diameters.
            offset1 = PolygonAngle(initialAngle, pts, pts) * HalfThickness;
            Vector3 offset2 = PolygonAngle(initialAngle + MathHelper.Pi, pts, 0) * HalfThickness;
            Vector3 offset3 = PolygonAngle(initialAngle + MathHelper.Pi, pts, pts) * HalfThickness;

            // Polygon line up off

            _Vx[_VxCnt++] = new VertexPositionColor(start + offset0, Color);
            _Vx[_VxCnt++] = new VertexPositionColor(start + offset1, Color);
            _Vx[_VxCnt++] = new VertexPositionColor(end + offset0, Color);

            _Vx[_VxCnt++] = new VertexPositionColor(end + offset2, Color);
            _Vx[_VxCnt++] = new VertexPositionColor(end + offset3, Color);
            _Vx[_VxCnt++] = new VertexPositionColor(start + offset2, Color);

        }

        static public void Line(ref VertexPositionColor[] _Vx,
            ref short _VxCnt,
            Vector2 p0,
            Vector2 p1,
            Color Color,
            float HalfWidth)
        {
            // A float last argument cannot convert to int, so this resolves to the HalfWidth,
            // HalfHeight overload: a square-ended segment reaching HalfWidth past each end, not
            // the round-capped one.
            Line(ref _Vx, ref _VxCnt, p0, p1, Color, HalfWidth, HalfWidth);
        }

        static public void Line(ref VertexPositionColor[] _Vx,
            ref short _VxCnt,
            Vector2 p0,
            Vector2 p1,
            Color Color,
            float HalfWidth,
            float HalfHeight)
        {
            Vector3 start = new Vector3(p0, 0.0f);
            Vector3 end = new Vector3(p1, 0.0f);

            Vector3 delta = Vector3.Normalize(end - start);

            // Get offset

            Vector3 forw = Vector3.Cross(delta, Vector3.Forward) * HalfWidth;
            // forw, the direction crossed with Forward, is the in-plane perpendicular scaled to
            // HalfWidth; scaling the direction pushes the quad HalfHeight past each endpoint.
            delta *= HalfHeight;

            // For p0 = (0, 0), p1 = (10, 0), HalfWidth 1 and HalfHeight 2, forw = (0, 1) and delta
            // = (2, 0), giving corners (-2, -1), (-2, 1), (12, -1) and (12, 1).
            Vector3 o1 = -delta - forw;
            Vector3 o2 = -delta + forw;
            Vector3 o3 = delta - forw;
            Vector3 o4 = delta + forw;

            // Both triangles share the diagonal start + o2 to end + o3 and wind clockwise in XY
            // with +Y up.
            _Vx[_VxCnt++] = new VertexPositionColor(start + o1, Color);
            _Vx[_VxCnt++] = new VertexPositionColor(start + o2, Color);
            _Vx[_VxCnt++] = new VertexPositionColor(end + o3, Color);

            _Vx[_VxCnt++] = new VertexPositionColor(start + o2, Color);
            _Vx[_VxCnt++] = new VertexPositionColor(end + o4, Color);
            _Vx[_VxCnt++] = new VertexPositionColor(end + o3, Color);
        }

        static public void Line(ref VertexPositionColorTexture[] _Vx,
            ref short _VxCnt,
            Vector2 p0,
            Vector2 p1,
            Color Color,
            float HalfWidth,
            float HalfHeight,
            Vector2 TextureSourceMin,
            Vector2 TextureSourceMax)
        {
            Vector3 start = new Vector3(p0, 0.0f);
            Vector3 end = new Vector3(p1, 0.0f);

            Vector3 delta = Vector3.Normalize(end - start);

            // Get offset

            Vector3 forw = Vector3.Cross(delta, Vector3.Forward) * HalfWidth;
            delta *= HalfHeight;

            Vector3 o1 = -delta - forw;
            Vector3 o2 = -delta + forw;
            Vector3 o3 = delta - forw;
            Vector3 o4 = delta + forw;

            // Texture coordinates are corner * TextureSourceMax + TextureSourceMin per component,
            // so the region spans Min to Min + Max; Min (0.5, 0) with Max (0.5, 1) gives U from
            // 0.5 to 1. The start gets V = 1, the end V = 0.
            _Vx[_VxCnt++] = new VertexPositionColorTexture(start + o1,
                Color,
                new Vector2(1, 1) * TextureSourceMax + TextureSourceMin);
            _Vx[_VxCnt++] = new VertexPositionColorTexture(start + o2,
                Color,
                new Vector2(0, 1) * TextureSourceMax + TextureSourceMin);
            _Vx[_VxCnt++] = new VertexPositionColorTexture(end + o3,
                Color,
                new Vector2(1, 0) * TextureSourceMax + TextureSourceMin);

            _Vx[_VxCnt++] = new VertexPositionColorTexture(start + o2,
                Color,
                new Vector2(0, 1) * TextureSourceMax + TextureSourceMin);
            _Vx[_VxCnt++] = new VertexPositionColorTexture(end + o4,
                Color,
                new Vector2(0, 0) * TextureSourceMax + TextureSourceMin);
            _Vx[_VxCnt++] = new VertexPositionColorTexture(end + o3,
                Color,
                new Vector2(1, 0) * TextureSourceMax + TextureSourceMin);
        }

        static public void Square(ref VertexPositionColor[] _Vx,
            ref short _VxCnt,
            Vector2 Center,
            Color Color,
            float HalfWidth)
        {
            Rectangle(ref _Vx, ref _VxCnt, Center, Color, HalfWidth, HalfWidth);
        }

        static public void Rectangle(ref VertexPositionColor[] _Vx,
            ref short _VxCnt,
            Vector2 Center,
            Color Color,
            float HalfWidth,
            float HalfHeight)
        {
            Vector3 start = new Vector3(Center, 0.0f);
            Vector3 delta = Vector3.Up;

            // Get offset

            Vector3 forw = Vector3.Cross(delta, Vector3.Forward) * HalfWidth;
            // With delta fixed to Up, forw is (-HalfWidth, 0, 0), so the rectangle is axis
            // aligned, HalfHeight along Y, whereas in Line it runs along the segment.
            delta *= HalfHeight;

            // Center (5, 5), HalfWidth 2 and HalfHeight 1 put o1 at (7, 4), o2 at (3, 4), o3 at
            // (7, 6) and o4 at (3, 6).
            Vector3 o1 = -delta - forw;
            Vector3 o2 = -delta + forw;
            Vector3 o3 = delta - forw;
            Vector3 o4 = delta + forw;

            _Vx[_VxCnt++] = new VertexPositionColor(start + o1, Color);
            _Vx[_VxCnt++] = new VertexPositionColor(start + o2, Color);
            _Vx[_VxCnt++] = new VertexPositionColor(start + o3, Color);

            _Vx[_VxCnt++] = new VertexPositionColor(start + o2, Color);
            _Vx[_VxCnt++] = new VertexPositionColor(start + o4, Color);
            _Vx[_VxCnt++] = new VertexPositionColor(start + o3, Color);

        }

        static public void Rectangle(ref VertexPositionColorTexture[] _Vx,
            ref short _VxCnt,
            Vector2 Center,
            Color Color,
            float HalfWidth,
            float HalfHeight)
        {
            // Zero and One map the corners onto the whole texture, 0 to 1 on both axes.
            Rectangle(ref _Vx, ref _VxCnt, Center, Color, HalfWidth, HalfHeight, Vector2.Zero, Vector2.One);
        }

        static public void Rectangle(ref VertexPositionColorTexture[] _Vx,
            ref short _VxCnt,
            Vector2 Center,
            Color Color,
            float HalfWidth,
            float HalfHeight,
            Vector2 TextureSourceMin,
            Vector2 TextureSourceMax)
        {
            Vector3 start = new Vector3(Center, 0.0f);
            Vector3 delta = Vector3.Up;

            // Get offset

            Vector3 forw = Vector3.Cross(delta, Vector3.Forward) * HalfWidth;
            delta *= HalfHeight;

            Vector3 o1 = -delta - forw;
            Vector3 o2 = -delta + forw;
            Vector3 o3 = delta - forw;
            Vector3 o4 = delta + forw;

            // With +Y up, top-left o4 gets (0, 0) and bottom-right o1 gets (1, 1), so a texture
            // whose V grows downward appears upright.
            _Vx[_VxCnt++] = new VertexPositionColorTexture(start + o1,
                Color,
                new Vector2(1, 1) * TextureSourceMax + TextureSourceMin);
            _Vx[_VxCnt++] = new VertexPositionColorTexture(start + o2,
                Color,
                new Vector2(0, 1) * TextureSourceMax + TextureSourceMin);
            _Vx[_VxCnt++] = new VertexPositionColorTexture(start + o3,
                Color,
                new Vector2(1, 0) * TextureSourceMax + TextureSourceMin);

            _Vx[_VxCnt++] = new VertexPositionColorTexture(start + o2,
                Color,
                new Vector2(0, 1) * TextureSourceMax + TextureSourceMin);
            _Vx[_VxCnt++] = new VertexPositionColorTexture(start + o4,
                Color,
                new Vector2(0, 0) * TextureSourceMax + TextureSourceMin);
            _Vx[_VxCnt++] = new VertexPositionColorTexture(start + o3,
                Color,
                new Vector2(1, 0) * TextureSourceMax + TextureSourceMin);

        }

    }
}
