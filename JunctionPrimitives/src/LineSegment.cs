/*
 * Pairs two endpoints, P0 and P1, as a value type with public fields.
 */
using Microsoft.Xna.Framework;

namespace Junction.Primitives
{
    public struct LineSegment
    {
        public Vector3 P0;
        public Vector3 P1;

        public LineSegment(Vector3 p0, Vector3 p1)
        {
            P0 = p0;
            P1 = p1;
        }
    }
}
