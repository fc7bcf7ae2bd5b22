/*
 * Holds a triangle as three vertices and offers transforms by quaternion or matrix, a supporting
 * plane, a centroid and overlap tests against spheres, axis-aligned boxes and oriented boxes. The
 * sphere and axis-aligned box tests hand the three vertices straight to the Intersections helpers.
 * The oriented-box test first moves the triangle into the box's own frame and then reuses the
 * axis-aligned test.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Junction.Primitives
{
	public struct Triangle
	{
		public Vector3 P0;
		public Vector3 P1;
		public Vector3 P2;
		//
		// Constructors
		//
		public Triangle(Vector3 p0, Vector3 p1, Vector3 p2)
		{
			P0 = p0; P1 = p1; P2 = p2;
		}
		/// <summary>
		/// Only the first three entries are read, so extra points in a longer array are ignored and
		/// a shorter array throws.
		/// </summary>
		public Triangle(Vector3[] pts)
		{
			P0 = pts[0];
			P1 = pts[1];
			P2 = pts[2];
		}
        //
        // Statics
        //
        public static Triangle Transform(Triangle Triangle, ref Quaternion q)
        {
            // The result starts zeroed and each vertex is written through out; the input struct
            // arrives by value, so the caller's triangle is left unchanged.
            Triangle ret = new Triangle();
            Vector3.Transform(ref Triangle.P0, ref q, out ret.P0);
            Vector3.Transform(ref Triangle.P1, ref q, out ret.P1);
            Vector3.Transform(ref Triangle.P2, ref q, out ret.P2);

            return ret;
        }
        public static Triangle Transform(Triangle Triangle, ref Matrix m)
        {
            Triangle ret = new Triangle();
            Vector3.Transform(ref Triangle.P0, ref m, out ret.P0);
            Vector3.Transform(ref Triangle.P1, ref m, out ret.P1);
            Vector3.Transform(ref Triangle.P2, ref m, out ret.P2);

            return ret;
        }
		//
		// General
		//
        public Plane Plane()
        {
            // The vertex order decides which way the plane's normal faces, so swapping any two
            // vertices flips it.
            Plane p = new Plane(P0, P1, P2);
            return p;
        }
        public bool Intersects(BoundingSphere s)
        {
            return Intersections.Sphere_Triangle(s, P0, P1, P2);
        }
        public bool Intersects(BoundingBox bx)
        {
            return Intersections.BoundingBox_Triangle(bx, P0, P1, P2);
        }
        public bool Intersects(OOBB bx)
        {
            // The triangle is taken into the box's own frame, where the box is axis-aligned about
            // the origin, so the box's rotation counts.
            Matrix world = new Matrix(bx.Right.X, bx.Right.Y, bx.Right.Z, 0, bx.Up.X, bx.Up.Y, bx.Up.Z, 0,
                bx.Forward.X, bx.Forward.Y, bx.Forward.Z, 0, bx.Center.X, bx.Center.Y, bx.Center.Z, 1);
            Triangle t = Transform(this, Matrix.Invert(world));
            // The box spans from minus to plus HalfDims about the origin, which matches the frame
            // the triangle was just moved into.
            BoundingBox bx2 = new BoundingBox(-bx.HalfDims, bx.HalfDims);
            return Intersections.BoundingBox_Triangle(bx2, t.P0, t.P1, t.P2);
        }
        public bool Within(BoundingSphere s)
        {
            // True when any single vertex lies in or on the sphere; an edge that passes through
            // the sphere with all vertices outside gives false.
            return (s.Contains(P0) != ContainmentType.Disjoint) || 
                   (s.Contains(P1) != ContainmentType.Disjoint) || 
                   (s.Contains(P2) != ContainmentType.Disjoint);
        }

		public static Triangle Transform(Triangle t, Quaternion q)
		{
			Triangle ret = new Triangle(
													Vector3.Transform(t.P0, q),
													Vector3.Transform(t.P1, q),
													Vector3.Transform(t.P2, q)
													);
			return ret;
		}

		/// <summary>
		/// Gives the same result as the ref overload above, through by-value calls.
		/// </summary>
		public static Triangle Transform(Triangle t, Matrix m)
		{
			Triangle ret = new Triangle(
													Vector3.Transform(t.P0, m),
													Vector3.Transform(t.P1, m),
													Vector3.Transform(t.P2, m)
													);
			return ret;
		}
        public Vector3 Centroid()
        {
            // For example, (0,0,0), (3,0,0) and (0,3,0) give (1,1,0).
            return (P0 + P1 + P2) / 3.0f;
        }
	}
}
