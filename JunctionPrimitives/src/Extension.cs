/*
 * Adds extension methods for XNA geometry: size and center measures, growing and transforming
 * axis-aligned boxes, and intersection tests that forward to the Intersections class with the
 * argument order reversed. The box helpers build on one another, as Center uses Dimensions and the
 * box overload of Fit calls the point overload twice. ModelTagProperties reads a model's Tag as
 * that type.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Junction.Primitives
{
    public static class Extension
    {
        public static Vector3 Dimensions(this BoundingBox value)
        {
            return value.Max - value.Min;
        }

        public static float Width(this BoundingBox value)
        {
            return value.Max.X - value.Min.X;
        }

        public static float Height(this BoundingBox value)
        {
            return value.Max.Y - value.Min.Y;
        }

        public static float Depth(this BoundingBox value)
        {
            return value.Max.Z - value.Min.Z;
        }

        public static Vector3 Center(this BoundingBox value)
        {
            // Example: Min (0,0,0) and Max (2,4,6) give dimensions (2,4,6) and center (1,2,3).
            return value.Min + (value.Dimensions() / 2.0f);
        }

        public static Vector3 FrontCenter(this BoundingBox value)
        {
            // Halves only width and height and keeps Min.Z, so the same box gives (1,2,0), the
            // center of its Min.Z face.
            return value.Min + new Vector3(value.Width() / 2.0f, value.Height() / 2.0f, 0.0f);
        }

        public static BoundingBox Transform(this BoundingBox value, Matrix m)
        {
            BoundingBox bx = value;
            // Only the Max and Min corners are transformed, and the new box is built directly from
            // the two results.
            Vector3 vmax = Vector3.Transform(bx.Max, m);
            Vector3 vmin = Vector3.Transform(bx.Min, m);
            return new BoundingBox(vmin, vmax);
        }

        public static float MaxDimension(this BoundingBox bx)
        {
            Vector3 d = bx.Dimensions();
            return Math.Max(d.X, Math.Max(d.Y, d.Z));
        }

        public static BoundingBox Inflate(this BoundingBox bx, Vector3 v)
        {
            return new BoundingBox(bx.Min - v, bx.Max + v);
        }

        public static BoundingBox Fit(this BoundingBox bx, BoundingBox checkbx)
        {
            // Growing to the other box's Max corner and then its Min corner covers all of it,
            // since a box is spanned by those two points.
            BoundingBox ret = Fit(bx, checkbx.Max);
            ret = Fit(ret, checkbx.Min);
            return ret;
        }

        public static BoundingBox Fit(this BoundingBox bx, Vector3 v)
        {
            // A point inside the box or on its boundary leaves the box unchanged.
            if (bx.Contains(v) != ContainmentType.Disjoint)
            {
                return bx;
            }

            Vector3 a = bx.Max;
            Vector3 b = bx.Min;

            // Each axis is widened on its own: box (0,0,0)-(1,1,1) fitted to point (2,-1,0.5)
            // becomes (0,-1,0)-(2,1,1).
            if (v.X > a.X)
            {
                a.X = v.X;
            }

            if (v.Y > a.Y)
            {
                a.Y = v.Y;
            }

            if (v.Z > a.Z)
            {
                a.Z = v.Z;
            }

            if (v.X < b.X)
            {
                b.X = v.X;
            }

            if (v.Y < b.Y)
            {
                b.Y = v.Y;
            }

            if (v.Z < b.Z)
            {
                b.Z = v.Z;
            }
            return new BoundingBox(b, a);
        }


        public static bool Intersects(this BoundingSphere value, OOBB bx)
        {
            return Intersections.OOBB_Sphere(bx, value);
        }

        public static float? Intersects(this Ray value, OOBB bx)
        {
            return Intersections.OOBB_Ray(bx, value);
        }

        public static float? Intersects(this Ray value, BoundingCapsule bc)
        {
            return Intersections.Ray_Capsule(value, bc);
        }

        public static ModelTagProperties ModelTagProperties(this Model value)
        {
            // A Tag of any other type makes the cast throw InvalidCastException.
            return (ModelTagProperties)value.Tag;
        }

        public static bool Intersects(this Plane value, OOBB bx)
        {
            return Intersections.OOBB_Plane(bx , value);
        }

    }
}
