using System;
using Microsoft.Xna.Framework;

namespace Junction.ProceduralModel
{
    /// <summary>
    /// Regular polygon
    /// </summary>
    public class RegularPolygon
    {

        /// <summary>
        /// Regular polygon
        /// </summary>
        /// <param name="sides">The amount of sides in the polygon</param>
        /// <param name="center">Center of the polygon</param>
        /// <param name="radius">Average point distance to the center</param>
        /// <param name="normal">Normal of the plane the polygon lies on</param>
        public RegularPolygon(int sides, Vector3 center, float radius, Vector3 normal)
        {
            // The stored normal is the value as passed, before the local copy is normalized below.
            _sides = sides;
            _normal = normal;
            points = new Vector3[sides];

            normal.Normalize();

            // The world matrix maps local -Z onto the normal and moves the origin to the center,
            // so the local XY plane becomes the plane the polygon lies on. A normal along Up takes
            // Forward as its up vector, since one parallel to the normal gives no plane.
            Matrix rotx = Matrix.CreateWorld(center, normal, Math.Abs(normal.Y) > 0.999f ? Vector3.Forward : Vector3.Up);

            for (int i = 0; i < sides; i++)
            {
                // The corners are spaced evenly around a full turn; with 4 sides the angles are 0,
                // 90, 180 and 270 degrees.
                float amt = (float)i / sides * 2.0f * (float)Math.PI;

                float x = (float)Math.Sin(amt);
                float y = (float)Math.Cos(amt);
                Vector3 result = new Vector3(x, y, 0);
                result *= radius;

                // Each corner is built at distance radius in the local XY plane before being
                // placed in world space.
                result = Vector3.Transform(result, rotx);
                points[i] = result;
            }
        }

        Vector3[] points;
        /// <summary>
        /// World-space points that make up the polygon
        /// </summary>
        public Vector3[] Points
        {
            get { return points; }
        }
        private int _sides;
        /// <summary>
        /// The amount of sides of the polygon
        /// </summary>
        public int Sides
        {
            get { return _sides; }
        }
        private Vector3 _normal;
        /// <summary>
        /// The normal of the plane the polygon lies on
        /// </summary>
        public Vector3 Normal
        {
            get { return _normal; }
        }

    }
}
