/*
 * Models an oriented box as a center, three axis vectors and a half-extent per axis. Corners,
 * Min/Max and face planes all come from the center plus or minus each axis times its half-extent.
 * Transform moves the box by a matrix, SplitBox halves it along its largest half-extent, and the
 * intersection and containment checks defer to the Intersections helpers.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Junction.Primitives
{
    public struct OOBB
    {
        public Vector3 Right;
        public Vector3 Up;
        public Vector3 Forward;
        public Vector3 HalfDims;
        public Vector3 Center;

        /// <summary>
        /// Vector3.Backward is (0,0,1) in XNA, so the axes start as the identity basis with Forward
        /// along +Z.
        /// </summary>
        public OOBB(BoundingBox bbx)
        {
            Right = Vector3.Right;
            Up = Vector3.Up;
            Forward = Vector3.Backward;
            Center = bbx.Center();
            HalfDims = bbx.Dimensions()/2;
        }

        public OOBB(Vector3 Centre, Vector3 Right, Vector3 Up, Vector3 Forward, Vector3 halfdims)
        {
            this.Right = Right;
            this.Up = Up;
            this.Forward = Forward;
            Center = Centre;
            HalfDims = halfdims;
        }

        /// <summary>
        /// With center (0,0,0), HalfDims (1,2,3) and the identity basis this is (1,2,3) and Min is
        /// (-1,-2,-3); once the axes rotate, these are opposite corners rather than per-component
        /// extremes.
        /// </summary>
        public Vector3 Max
        {
            get { return Center + (HalfDims.X*Right + HalfDims.Y*Up + HalfDims.Z*Forward); }
        }

        public Vector3 Min
        {
            get { return Center - (HalfDims.X*Right + HalfDims.Y*Up + HalfDims.Z*Forward); }
        }

        /// <summary>
        /// v[0] to v[3] lie on the -Up face and v[4] to v[7] on the +Up face, in matching
        /// Right/Forward order, so v[0] equals Min and v[6] equals Max.
        /// </summary>
        public void Verticies(out Vector3[] v)
        {
            v = new Vector3[8];
            v[0] = Center - (HalfDims.X*Right + HalfDims.Y*Up + HalfDims.Z*Forward);
            v[1] = Center + (HalfDims.X*Right - HalfDims.Y*Up - HalfDims.Z*Forward);
            v[2] = Center + (HalfDims.X*Right - HalfDims.Y*Up + HalfDims.Z*Forward);
            v[3] = Center - (HalfDims.X*Right + HalfDims.Y*Up - HalfDims.Z*Forward);

            v[4] = Center - (HalfDims.X*Right - HalfDims.Y*Up + HalfDims.Z*Forward);
            v[5] = Center + (HalfDims.X*Right + HalfDims.Y*Up - HalfDims.Z*Forward);
            v[6] = Center + (HalfDims.X*Right + HalfDims.Y*Up + HalfDims.Z*Forward);
            v[7] = Center - (HalfDims.X*Right - HalfDims.Y*Up - HalfDims.Z*Forward);
        }

        /// <summary>
        /// Under XNA's Dot(normal, p) + d = 0, p[0] to p[2] are the faces on the negative side of
        /// each axis and p[3] to p[5] those on the positive side, with outward normals; for Center
        /// (2,0,0), Right +X and HalfDims.X 1, p[0] is x = 1 and p[3] is x = 3.
        /// </summary>
        public void Planes(out Plane[] p)
        {
            p = new Plane[6];

            p[0] = new Plane(-Right, Vector3.Dot(Right, Center) - HalfDims.X);
            p[1] = new Plane(-Up, Vector3.Dot(Up, Center) - HalfDims.Y);
            p[2] = new Plane(-Forward, Vector3.Dot(Forward, Center) - HalfDims.Z);

            p[3] = new Plane(Right, -Vector3.Dot(Right, Center) - HalfDims.X);
            p[4] = new Plane(Up, -Vector3.Dot(Up, Center) - HalfDims.Y);
            p[5] = new Plane(Forward, -Vector3.Dot(Forward, Center) - HalfDims.Z);
        }

        /// <summary>
        /// Create a transformed OOBB
        /// </summary>
        /// <param name="obb">OOBB to transform</param>
        /// <param name="m">Transformation Matrix</param>
        /// <param name="result">Transformed OOBB</param>
        public static void Transform(ref OOBB obb, ref Matrix m, out OOBB result)
        {
            Vector3 scale;
            Quaternion rotation;
            Vector3 translation;
            // Only the rotation is kept for the axes, and the scale in m resizes HalfDims.
            m.Decompose(out scale, out rotation, out translation);

            Vector3 C;
            // The center takes the full matrix, translation included, while the axes only get the
            // rotation and so keep their lengths; a scale of (2,2,2) doubles HalfDims.
            Vector3.Transform(ref obb.Center, ref m, out C);

            Vector3 R;
            Vector3.Transform(ref obb.Right, ref rotation, out R);

            Vector3 U;
            Vector3.Transform(ref obb.Up, ref rotation, out U);

            Vector3 F;
            Vector3.Transform(ref obb.Forward, ref rotation, out F);

            result.HalfDims = obb.HalfDims * scale;
            result.Center = C;
            result.Right = R;
            result.Up = U;
            result.Forward = F;
        }

        public bool Intersects(Plane p)
        {
            return Intersections.OOBB_Plane(this, p);
        }

        public bool Intersects(OOBB a)
        {
            return Intersections.OOBB_OOBB(this, a);
        }

        public ContainmentType Contains(Vector3 v)
        {
            // A point exactly on the surface gives zero distance and counts as Contains;
            // Intersects is never returned.
            return Intersections.SqDistPointOBB(v, this) > 0 ? ContainmentType.Disjoint : ContainmentType.Contains;
        }

        /// <summary>
        /// Returns the largest dimension in the OOBB
        /// </summary>
        /// <returns>largest dimension</returns>
        public float MaxDimension()
        {
            // Compares half-extents, so HalfDims (2,1,1) gives 2, not the full width 4.
            float largestdim = System.Math.Max(HalfDims.X, System.Math.Max(HalfDims.Y, HalfDims.Z));
            return largestdim;
        }

        /// <summary>
        /// Splits an OOBB orthogonally along the longest dimension
        /// </summary>
        /// <param name="bx">Bounding box to split</param>
        /// <param name="bx1">The first of two bounding boxes resulting from the split</param>
        /// <param name="bx2">The second of two bounding boxes resulting from the split</param>
        public static void SplitBox(ref OOBB bx, ref OOBB bx1, ref OOBB bx2)
        {
            Vector3 newhalfdims;
            Vector3 offset;
            float maxdim = bx.MaxDimension();
            // Ties go to X first, then Y, so a cube splits along its Right axis.
            if (bx.HalfDims.X == maxdim)
            {
                newhalfdims = new Vector3(bx.HalfDims.X/2, bx.HalfDims.Y, bx.HalfDims.Z);
                offset = new Vector3(0.5f, 0.0f, 0.0f);
            }
            else if (bx.HalfDims.Y == maxdim)
            {
                newhalfdims = new Vector3(bx.HalfDims.X, bx.HalfDims.Y/2, bx.HalfDims.Z);
                offset = new Vector3(0.0f, 0.5f, 0.0f);
            }
            else
            {
                newhalfdims = new Vector3(bx.HalfDims.X, bx.HalfDims.Y, bx.HalfDims.Z/2);
                offset = new Vector3(0.0f, 0.0f, 0.5f);
            }
            //form a rotation matrix from the forward and up axes
            Matrix R = Matrix.CreateWorld(Vector3.Zero, bx.Forward, bx.Up);
            // offset*HalfDims is half the chosen half-extent, e.g. HalfDims (4,1,1) gives (2,0,0);
            // both children keep the parent's axes, take the halved extent and sit that distance
            // on either side of the parent's center.
            Vector3 trans = Vector3.Transform((offset*bx.HalfDims), R);
            bx1 = new OOBB(bx.Center + trans, bx.Right, bx.Up, bx.Forward, newhalfdims);
            bx2 = new OOBB(bx.Center - trans, bx.Right, bx.Up, bx.Forward, newhalfdims);
        }
    }
}
