/*
 * A capsule as the segment from P0 to P1 widened by Radius; the intersection test is delegated to
 * Intersections.Capsule_Capsule.
 */
using Microsoft.Xna.Framework;

namespace Junction.Primitives
{
    public struct BoundingCapsule
    {
        public Vector3 P0;
        public Vector3 P1;
        public float Radius;

        /// <summary>
        /// Both endpoints sit at the sphere's center, so the capsule has a zero-length segment and
        /// covers the same space as the sphere.
        /// </summary>
        public BoundingCapsule(BoundingSphere bs)
        {
            P0 = bs.Center;
            P1 = P0;
            Radius = bs.Radius;
        }

        public bool Intersects(BoundingCapsule cap)
        {
            return Intersections.Capsule_Capsule(this,cap);
        }
    }
}
