using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Junction.Primitives
{
    /// <summary>
    /// Intersection routines between a wide variety of primitives in both 2D and 3D.
    /// </summary>
    public static class Intersections
    {
        /// <summary>
        /// Intersects a ray against all bounding spheres in a model (i.e. the ship).
        /// </summary>
        /// <param name="m1">The model.</param>
        /// <param name="w1">The model world matrix.</param>
        /// <param name="ray">The ray to check.</param>
        /// <returns>Distance from the ray start to the intersection point, in world coordinates, or null if no intersection has occurred.</returns>
        public static float? Ray_ModelMeshSpheres(Model m1, Matrix w1, Ray ray)
        {
            // Returns on the first mesh whose transformed sphere is hit. This follows mesh order,
            // not the nearest hit.
            foreach (var mesh in m1.Meshes)
            {
                BoundingSphere m1BS = mesh.BoundingSphere.Transform(w1);
                // A ray that starts inside the sphere gets a distance of 0 from Ray.Intersects.
                float? rayInt = ray.Intersects(m1BS);
                if (rayInt.HasValue)
                    return rayInt;
            }

            return null;
        }

        public static bool ModelSphere_Plane(Model m1, Matrix w1, Plane p)
        {
            // Requires m1.Tag to be a ModelTagProperties. Any other tag throws
            // InvalidCastException.
            var m1BS = ((ModelTagProperties)m1.Tag).BoundingSphere.Transform(w1);
            // Only a straddling sphere counts. A sphere entirely in front of or behind the plane
            // returns false.
            return m1BS.Intersects(p) == PlaneIntersectionType.Intersecting;
        }
        
        public static bool ModelOOBB_ModelOOOB(Model m1, Matrix w1, Model m2, Matrix w2)
        {
            // Both tags must be ModelTagProperties. The tag's axis-aligned model-space box is
            // turned into an OOBB and then moved by each world matrix.
            var m1BB = new OOBB(((ModelTagProperties)m1.Tag).BoundingBox);
            var m2BB = new OOBB(((ModelTagProperties)m2.Tag).BoundingBox);
            OOBB m1BBTransformed;
            OOBB.Transform(ref m1BB, ref w1, out m1BBTransformed);
            OOBB m2BBTransformed;
            OOBB.Transform(ref m2BB, ref w2, out m2BBTransformed);
            return m1BBTransformed.Intersects(m2BBTransformed);
        }

        /// <summary>
        /// This method checks a model's bounding sphere against another model's bounding sphere for overlap. 
        /// </summary>
        /// <param name="m1">The first model, only its bounding sphere is used here.</param>
        /// <param name="w1">The first model's world matrix.</param>
        /// <param name="m2">The second model, only its bounding sphere is used here.</param>
        /// <param name="w2">The second model's world matrix.</param>
        /// <returns>Bool indicating whether overlap occurred.</returns>
        public static bool ModelSphere_ModelSphere(Model m1, Matrix w1,
                                 Model m2, Matrix w2)
        {
            var m1BSL = ((ModelTagProperties)m1.Tag).BoundingSphere;
            BoundingSphere m1BS = m1BSL.Transform(w1);
            BoundingSphere m2BS = ((ModelTagProperties)m2.Tag).BoundingSphere.Transform(w2);

            return m1BS.Intersects(m2BS);
        }

        /// <summary>
        /// Tests if 2 lines cross.
        /// </summary>
        /// <param name="p1">First point of first line.</param>
        /// <param name="p2">Second point of first line.</param>
        /// <param name="p3">First point of second line.</param>
        /// <param name="p4">Second point of second line.</param>
        /// <returns>True if lines cross, otherwise false.</returns>
        public static bool LinesCross(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
        {
            float x1 = p1.X;
            float x2 = p2.X;
            float x3 = p3.X;
            float x4 = p4.X;
            float y1 = p1.Y;
            float y2 = p2.Y;
            float y3 = p3.Y;
            float y4 = p4.Y;

            return LinesCross(x1, y1, x2, y2, x3, y3, x4, y4);
        }

        /// <summary>
        /// Test if 2 lines cross.
        /// </summary>
        /// <param name="x1">X component of p1.</param>
        /// <param name="y1">Y component of p1.</param>
        /// <param name="x2">X component of p2.</param>
        /// <param name="y2">Y component of p2.</param>
        /// <param name="x3">X component of p3.</param>
        /// <param name="y3">Y component of p3.</param>
        /// <param name="x4">X component of p4.</param>
        /// <param name="y4">Y component of p4.</param>
        /// <returns>True if lines cross, otherwise false.</returns>
        public static bool LinesCross(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
        {
            bool result = false;

            // d is the cross product of the two direction vectors. d == 0 means the lines are
            // parallel or collinear; they cross only when collinear with overlapping segments.
            float d = (y4 - y3) * (x2 - x1) - (x4 - x3) * (y2 - y1);
            if (d == 0f)
            {
                float c = (x3 - x1) * (y2 - y1) - (y3 - y1) * (x2 - x1);
                float t3 = (x3 - x1) * (x2 - x1) + (y3 - y1) * (y2 - y1);
                float t4 = (x4 - x1) * (x2 - x1) + (y4 - y1) * (y2 - y1);
                float l = (x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1);
                result = c == 0f && Math.Max(t3, t4) >= 0 && Math.Min(t3, t4) <= l;
            }
            else
            {
                float n1 = ((x4 - x3) * (y1 - y3) - (y4 - y3) * (x1 - x3)) / d;
                float n2 = ((x2 - x1) * (y1 - y3) - (y2 - y1) * (x1 - x3)) / d;
                // Both parameters must lie on their segments for the segments to cross.
                if (n1 >= 0 && n1 <= 1 && n2 >= 0 && n2 <= 1)
                    result = true;
            }

            return result;
        }

        /// <summary>
        /// Does a point intersect a sphere?
        /// </summary>
        /// <param name="v">Point to test.</param>
        /// <param name="s">Sphere to test.</param>
        /// <returns>True if intersection occurs, else false.</returns>
        public static bool PointIntersectsSphere(Vector3 v, BoundingSphere s)
        {
            return Vector3.DistanceSquared(s.Center, v) <= s.Radius * s.Radius;
        }

        /// <summary>
        /// Does a line segment intersect a sphere?
        /// </summary>
        /// <param name="P0">First point of line segment.</param>
        /// <param name="P1">Second point of line segment.</param>
        /// <param name="s">Sphere to test.</param>
        /// <returns>Intersection point, or null if none.</returns>
        public static Vector3? LineSegment_Sphere(Vector3 P0, Vector3 P1, BoundingSphere s)
        {
            // The segment proceeds when one of its endpoints is inside the sphere, or when it
            // passes through the sphere with both ends outside.
            if (PointIntersectsSphere(P0, s) || PointIntersectsSphere(P1, s) ||
                SqDistPointSegment(P0, P1, s.Center) <= s.Radius * s.Radius)
            {
                Vector3 d = P1 - P0;
                float length = d.Length();
                // A zero-length segment, where P0 equals P1, normalizes to NaN components.
                Ray ray = new Ray(P0, Vector3.Normalize(d));

                return LineSegment_Sphere(ray, length, s);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Does a ray, of finite length, intersect a sphere?
        /// </summary>
        /// <param name="ray">Ray to cast.</param>
        /// <param name="len">Length of ray.</param>
        /// <param name="s">Sphere to test.</param>
        /// <returns>Intersection point, or null if none.</returns>
        public static Vector3? LineSegment_Sphere(Ray ray, float len, BoundingSphere s)
        {
            // A hit beyond len lies past the segment's end and is no hit.
            float? rayInt = ray.Intersects(s);

            if (rayInt.HasValue && rayInt.Value <= len)
            {
                Vector3 iPt = ray.Position + rayInt.Value * ray.Direction;
                return iPt;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Does a line segment, of finite length, intersect a triangle?
        /// </summary>
        /// <param name="P0">First point of line segment.</param>
        /// <param name="P1">Second point of line segment.</param>
        /// <param name="t">Triangle to test.</param>
        /// <returns>Intersection point, null if none.</returns>
        public static Vector3? LineSegment_Triangle(Vector3 P0, Vector3 P1, Triangle t)
        {
            return LineSegment_Triangle(P0, P1, t.P0, t.P1, t.P2);
        }
        /// <summary>
        /// Does a ray, of finite length, intersect a triangle?
        /// </summary>
        /// <param name="ray">Ray to cast.</param>
        /// <param name="len">Length of ray.</param>
        /// <param name="t">Triangle to test.</param>
        /// <returns>Intersection point, or null if none.</returns>
        public static Vector3? LineSegment_Triangle(Ray ray, float len, Triangle t)
        {
            return LineSegment_Triangle(ray, len, t.P0, t.P1, t.P2);
        }
        /// <summary>
        /// Does a ray, of finite length, intersect a triangle?
        /// </summary>
        /// <param name="ray">Ray to cast.</param>
        /// <param name="len">Length of ray.</param>
        /// <param name="triP0">First point of triangle.</param>
        /// <param name="triP1">Second point of triangle.</param>
        /// <param name="triP2">Third point of triangle.</param>
        /// <returns>Intersection point, or null if none.</returns>
        public static Vector3? LineSegment_Triangle(Ray ray, float len, Vector3 triP0, Vector3 triP1, Vector3 triP2)
        {
            Plane testPlane = new Plane(triP0, triP1, triP2);
            float? rayInt = ray.Intersects(testPlane);
            if (rayInt.HasValue)
            {
                Vector3 iPt = ray.Position + rayInt.Value * ray.Direction;
                // A hit beyond len means the plane lies past the segment's end. The start of the
                // segment is already bounded because Ray.Intersects returns no hits behind the
                // origin.
                if (len < rayInt.Value)
                    return null;

                if (PointInsideTriangle(triP0, triP1, triP2, iPt))
                    return iPt;
                return null;
            }
            return null;
        }
        /// <summary>
        /// Does a line segment intersect a triangle?
        /// </summary>
        /// <param name="P0">First point of line segment.</param>
        /// <param name="P1">Second point of line segment.</param>
        /// <param name="triP0">First point of triangle.</param>
        /// <param name="triP1">Second point of triangle.</param>
        /// <param name="triP2">Third point of triangle.</param>
        /// <returns>Intersection point, or null if none.</returns>
        private static Vector3? LineSegment_Triangle(Vector3 P0, Vector3 P1,
                                    Vector3 triP0, Vector3 triP1, Vector3 triP2)
        {
            Vector3 d = P1 - P0;
            float length = d.Length();
            Ray ray = new Ray(P0, Vector3.Normalize(d));
            return LineSegment_Triangle(ray, length, triP0, triP1, triP2);
        }

        /// <summary>
        /// Gets the bounding box of a triangle.
        /// </summary>
        /// <param name="T">The triangle.</param>
        /// <returns>The bounding box.</returns>
        public static BoundingBox BoundingBoxFromTriangle(Triangle T)
        {
            return BoundingBoxFromTriangle(T.P0, T.P1, T.P2);
        }
        ///<returns>The bounding box.</returns>
        ///<summary>
        ///Gets the bounding box of a triangle.
        ///</summary>
        ///<param name="P0">Point 1.</param>
        ///<param name="P1">Point 2.</param>
        ///<param name="P2">Point 3.</param>
        public static BoundingBox BoundingBoxFromTriangle(Vector3 P0, Vector3 P1, Vector3 P2)
        {
            Vector3 min = Vector3.Min(Vector3.Min(P0, P1), P2);
            Vector3 max = Vector3.Max(Vector3.Max(P0, P1), P2);

            return new BoundingBox(min, max);
        }

        /// <summary>
        /// Does one triangle intersect another triangle?
        /// </summary>
        /// <param name="T0">First triangle.</param>
        /// <param name="T1">Second triangle.</param>
        /// <returns>Point of intersection, or null if none.</returns>
        public static Vector3? Triangle_Triangle(Triangle T0, Triangle T1)
        {
            return Triangle_Triangle(T0.P0, T0.P1, T0.P2, T1.P0, T1.P1, T1.P2);
        }

        private static float? RayPlaneIntersection(Ray ray, Plane plane)
        {
            float? intersection = ray.Intersects(plane);
            return intersection;
        }

        /// <summary>
        /// Does one triangle intersect another triangle?  Method comes from Real Time
        /// Collision Detection.
        /// </summary>
        /// <param name="T0P0">First point of first triangle.</param>
        /// <param name="T0P1">Second point of first triangle.</param>
        /// <param name="T0P2">Third point of first triangle.</param>
        /// <param name="T1P0">First point of second triangle.</param>
        /// <param name="T1P1">Second point of second triangle.</param>
        /// <param name="T1P2">Third point of second triangle.</param>
        /// <param name="Swapped">True when the roles are already swapped.</param>
        /// <returns>Point of intersection, or null if none.</returns>
        public static Vector3? Triangle_Triangle(Vector3 T0P0, Vector3 T0P1, Vector3 T0P2,
                                                 Vector3 T1P0, Vector3 T1P1, Vector3 T1P2, bool Swapped = false)
        {
            Plane P = new Plane(T1P0, T1P1, T1P2);
            // Early out: if all three vertices of T0 lie strictly on one side of T1's plane, the
            // triangles cannot touch. Vertices lying on the plane keep the test going.
            if (RejectTriangleCollision(P, T1P0, T0P0, T0P1, T0P2))
                return null;

            float edge1 = Vector3.Distance(T0P0, T0P1);
            
            Ray R = new Ray(T0P0, Vector3.Normalize(T0P1 - T0P0));
            float? intersection = RayPlaneIntersection(R, P);
            // Each edge of T0 is cast against the other triangle's plane. Using a strict < rejects
            // a hit exactly at the far vertex, which the next edge starts from.
            if (intersection.HasValue && intersection.Value < edge1)
            {
                Vector3 pt = R.Position + intersection.Value * R.Direction;
                if (PointInsideTriangle(T1P0, T1P1, T1P2, pt))
                    return pt;
            }
                
            // The second edge cast starts at T0P0 toward T0P2, the third at T0P1 toward T0P2.
            float edge2 = Vector3.Distance(T0P0, T0P2);
            R = new Ray(T0P0, Vector3.Normalize(T0P2 - T0P0));
            intersection = RayPlaneIntersection(R, P);
            if (intersection.HasValue && intersection.Value < edge2)
            {
                Vector3 pt = R.Position + intersection.Value * R.Direction;
                if (PointInsideTriangle(T1P0, T1P1, T1P2, pt))
                    return pt;
            }

            float edge3 = Vector3.Distance(T0P1, T0P2);
            R = new Ray(T0P1, Vector3.Normalize(T0P2 - T0P1));
            intersection = RayPlaneIntersection(R, P);
            if (intersection.HasValue && intersection.Value < edge3)
            {
                Vector3 pt = R.Position + intersection.Value * R.Direction;
                if (PointInsideTriangle(T1P0, T1P1, T1P2, pt))
                    return pt;
            }

            // When only the second triangle's edges pierce the first, the roles are swapped once.
            return Swapped ? null : Triangle_Triangle(T1P0, T1P1, T1P2, T0P0, T0P1, T0P2, true);
        }

        /// <summary>
        /// Tests if a ray intersects a triangle.
        /// </summary>
        /// <param name="ray">Ray to test.  Direction must be normalized.</param>
        /// <param name="t">Triangle to test.</param>
        /// <returns>Intersection point, or null if none.</returns>
        public static Vector3? Ray_TriangleV(Ray ray, Triangle t)
        {
            Plane testPlane = new Plane(t.P0, t.P1, t.P2);
            float? rayInt = ray.Intersects(testPlane);
            if (rayInt.HasValue)
            {
                Vector3 iPt = ray.Position + rayInt.Value * ray.Direction;

                if (PointInsideTriangle(t,iPt))
                    return iPt;
                return null;
            }
            return null;
        }

        /// <summary>
        /// Tests if a ray intersects a triangle.
        /// </summary>
        /// <param name="ray">Ray to test.  Direction must be normalized.</param>
        /// <param name="t">Triangle to test.</param>
        /// <returns>Distance to intersection if occured, otherwise null.</returns>
        public static float? Ray_Triangle(Ray ray, Triangle t)
        {
            Plane testPlane = new Plane(t.P0, t.P1, t.P2);
            float? rayInt = ray.Intersects(testPlane);
            if (rayInt.HasValue)
            {
                Vector3 iPt = ray.Position + rayInt.Value * ray.Direction;

                if (PointInsideTriangle(t, iPt))
                    return rayInt;
                return null;
            }
            return null;
        }

        private static void RayIntersectsTriangle(ref Ray ray,
                                                      ref Vector3 vertex1, ref Vector3 vertex2,
                                                      ref Vector3 vertex3, out float? result)
        {
            Vector3 edge1;
            Vector3.Subtract(ref vertex2, ref vertex1, out edge1);
            Vector3 edge2;
            Vector3.Subtract(ref vertex3, ref vertex1, out edge2);
            Vector3 directionCrossEdge2;
            Vector3.Cross(ref ray.Direction, ref edge2, out directionCrossEdge2);
            float determinant;
            Vector3.Dot(ref edge1, ref directionCrossEdge2, out determinant);
            // Determinants within float.Epsilon of zero mean the ray lies parallel to the
            // triangle's plane, and they are rejected before the 1/determinant division.
            if ((determinant > -float.Epsilon) && (determinant < float.Epsilon))
            {
                result = null;
                return;
            }
            float inverseDeterminant = 1f / determinant;
            Vector3 distanceVector;
            Vector3.Subtract(ref ray.Position, ref vertex1, out distanceVector);
            float triangleU;
            Vector3.Dot(ref distanceVector, ref directionCrossEdge2, out triangleU);
            triangleU *= inverseDeterminant;
            // triangleU and triangleV are barycentric coordinates. The hit lies inside only when
            // both are >= 0 and their sum is <= 1.
            if ((triangleU < 0f) || (triangleU > 1f))
            {
                result = null;
                return;
            }
            Vector3 distanceCrossEdge1;
            Vector3.Cross(ref distanceVector, ref edge1, out distanceCrossEdge1);
            float triangleV;
            Vector3.Dot(ref ray.Direction, ref distanceCrossEdge1, out triangleV);
            triangleV *= inverseDeterminant;
            if ((triangleV < 0f) || ((triangleU + triangleV) > 1f))
            {
                result = null;
                return;
            }
            float rayDistance;
            Vector3.Dot(ref edge2, ref distanceCrossEdge1, out rayDistance);
            rayDistance *= inverseDeterminant;
            // A negative distance means the triangle is behind the ray's origin.
            if (rayDistance < 0f)
            {
                result = null;
                return;
            }
            result = rayDistance;
            return;
        }

        
        public static bool SameSide(Vector3 p1, Vector3 p2, Vector3 a, Vector3 b)
        {
            Vector3 cp1 = Vector3.Cross(b - a, p1 - a);
            Vector3 cp2 = Vector3.Cross(b - a, p2 - a);
            // Returns true when p1 and p2 lie on the same side of line ab. A zero cross product,
            // with a point on the line, counts as the same side.
            if (Vector3.Dot(cp1, cp2) >= 0)
                return true;
            else
                return false;
        }
        public static bool PointInTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            if (SameSide(p, a, b, c) && SameSide(p, b, a, c)
                && SameSide(p, c, a, b))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Checks if a point is inside a triangle.  Checks both 
        /// clockwise and counterclockwise triangles.
        /// </summary>
        /// <param name="t">Triangle to test.</param>
        /// <param name="point">Point to test.</param>
        /// <returns>True if intersection occures, otherwise false.</returns>
        public static bool PointInsideTriangle(Triangle t, Vector3 point)
        {
            return PointInsideTriangle(t.P0, t.P1, t.P2, point);
        }
        /// <summary>
        /// Checks if a point is inside a triangle.  Checks both 
        /// clockwise and counterclockwise triangles.
        /// </summary>
        /// <param name="p0">Vertex of triangle.</param>
        /// <param name="p1">Vertex of triangle.</param>
        /// <param name="p2">Vertex of triangle.</param>
        /// <param name="point">Point to test.</param>
        /// <returns>True if intersection occurs, otherwise false.</returns>
        public static bool PointInsideTriangle(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 point)
        {
            bool result = false;
            // A NaN point can come from normalizing a zero-length segment upstream. Only X is
            // checked, so it is rejected before the cross products.
            if (float.IsNaN(point.X))
                return false;
            Vector3 x0 = point - p0;
            Vector3 e0 = p1 - p0;
            Vector3 c0 = Vector3.Cross(x0, e0);
            
            Vector3 x1 = point - p1;
            Vector3 e1 = p2 - p1;
            Vector3 c1 = Vector3.Cross(x1, e1);

            Vector3 x2 = point - p2;
            Vector3 e2 = p0 - p2;
            Vector3 c2 = Vector3.Cross(x2, e2);

            // The point is inside when all three edge cross products point the same way, which
            // works for either winding. CompareSigns uses a strict > 0, so points exactly on an
            // edge or vertex fail.
            if (CompareSigns(c0, c1) &&
                CompareSigns(c0, c2))
                result = true;
            else
                result = false;
            return result;
        }

        private static bool CompareSigns(Vector3 first, Vector3 second)
        {
            if (Vector3.Dot(first, second) > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Quickly tests for a rejection between two triangles.  This method
        /// tests whether all points of one triangle lie strictly on the same
        /// side of the other triangle's plane.
        /// </summary>
        /// <param name="p">A plane from one of the triangles.</param>
        /// <param name="pointOnPlane">A point on the plane.</param>
        /// <param name="p0">First point of the other triangle.</param>
        /// <param name="p1">Second point of the other triangle.</param>
        /// <param name="p2">Third point of the other triangle.</param>
        /// <returns>True if no possible collision, else false.</returns>
        private static bool RejectTriangleCollision(Plane p, Vector3 pointOnPlane, Vector3 p0, Vector3 p1, Vector3 p2)
        {
            float distance1 = p.DotNormal(p0 - pointOnPlane);
            float distance2 = p.DotNormal(p1 - pointOnPlane);
            float distance3 = p.DotNormal(p2 - pointOnPlane);

            if (distance1 > 0.0f && distance2 > 0.0f && distance3 > 0.0f)
                return true;

            if (distance1 < 0.0f && distance2 < 0.0f && distance3 < 0.0f)
                return true;

            return false;
        }

        /// <summary>
        /// Checks if a sphere will collide with a triangle.  Borrowed from
        /// Real-Time Collision Detection.
        /// </summary>
        /// <param name="s">Sphere to test.</param>
        /// <param name="a">First point in triangle.</param>
        /// <param name="b">Second point in triangle.</param>
        /// <param name="c">Third point in triangle.</param>
        /// <returns>True if collision occures.</returns>
        public static bool Sphere_Triangle(BoundingSphere s, Vector3 a, Vector3 b, Vector3 c)
        {    
            Vector3 TClosestPoint = ClosestPtPointTriangle(s.Center, a, b, c);
            Vector3 v = TClosestPoint - s.Center;
            // The squared distance is compared with the squared radius, which avoids a square
            // root. Touching counts as a hit.
            return Vector3.Dot(v,v) <= s.Radius * s.Radius;
        }

        /// <summary>
        /// Checks the closest point on a triangle to a given point.  Borrowed from 
        /// Real-Time Collision Detection.
        /// </summary>
        /// <param name="p">Point to test distance against.</param>
        /// <param name="a">First point in triangle.</param>
        /// <param name="b">Second point in triangle.</param>
        /// <param name="c">Third point in triangle.</param>
        /// <returns>The point on the triangle closest to p.</returns>
        public static Vector3 ClosestPtPointTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 ab = (b - a);
            Vector3 ac = (c - a);
            Vector3 ap = (p - a);

            float d1 = Vector3.Dot(ab, ap);
            float d2 = Vector3.Dot(ac, ap);
            // Voronoi region of vertex a: p projects behind both edges leaving a. The checks go in
            // order: the vertex regions a, b and c, then the edge regions ab, ac and bc. Later
            // tests rely on the earlier ones having failed.
            if (d1 <= 0.0f && d2 <= 0.0f)
                return a;

            Vector3 bp = (p - b);
            float d3 = Vector3.Dot(ab, bp);
            float d4 = Vector3.Dot(ac, bp);
            if (d3 >= 0.0f && d4 <= d3)
                return b;

            float vc = d1 * d4 - d3 * d2;
            if (vc <= 0.0f && d1 >= 0.0f && d3 <= 0.0f)
            {
                // Edge ab region. v is the fraction along ab. For d1=3 and d3=-1, v = 3/4, giving
                // a + 0.75*ab.
                float v = d1 / (d1 - d3);
                return a + v * ab;
            }

            Vector3 cp = (p - c);
            float d5 = Vector3.Dot(ab, cp);
            float d6 = Vector3.Dot(ac, cp);
            if (d6 >= 0.0f && d5 <= d6)
                return c;

            float vb = d5 * d2 - d1 * d6;
            if (vb <= 0.0f && d2 >= 0.0f && d6 <= 0.0f)
            {
                float v = d2 / (d2 - d6);
                return a + v * ac;
            }

            float va = d3 * d6 - d5 * d4;
            if (va <= 0.0f && (d4 - d3) >= 0.0f && (d5 - d6) >= 0.0f)
            {
                // Edge bc region. The parameter is measured from b toward c.
                float v = (d4 - d3) / (d4 - d3 + (d5 - d6));
                return b + v * (c - b);
            }

            // p projects inside the face. The barycentric weights come from va, vb and vc. A
            // degenerate triangle where va+vb+vc is 0 divides by zero.
            float denom = 1.0f / (va + vb + vc);
            float vF = vb * denom;
            float w = vc * denom;
            return a + ab * vF + ac * w;
        }

        /// <summary>
        /// Generates a tight bounding AABB about a triangle.
        /// </summary>
        /// <param name="min">First, then tighter bounds will be accumulated here.</param>
        /// <param name="max">First, then tighter bounds will be accumulated here.</param>
        /// <param name="t">Triangle to wrap.</param>
        public static void TightBoundingBoxCoords(ref Vector3 min, ref Vector3 max, Triangle t)
        {
            TightBoundingBoxCoords(ref min, ref max, t.P0);
            TightBoundingBoxCoords(ref min, ref max, t.P1);
            TightBoundingBoxCoords(ref min, ref max, t.P2);
        }
        /// <summary>
        /// Generates tight bounding AABB about another AABB and a point.
        /// </summary>
        /// <param name="min">First, then tighter bounds will be accumulated here.</param>
        /// <param name="max">First, then tighter bounds will be accumulated here.</param>
        /// <param name="pt">Point to wrap.</param>
        public static void TightBoundingBoxCoords(ref Vector3 min, ref Vector3 max, Vector3 pt)
        { 
            min.X = MathHelper.Min(min.X,pt.X);
            min.Y = MathHelper.Min(min.Y,pt.Y);
            min.Z = MathHelper.Min(min.Z,pt.Z);

            max.X = MathHelper.Max(max.X,pt.X);
            max.Y = MathHelper.Max(max.Y,pt.Y);
            max.Z = MathHelper.Max(max.Z,pt.Z);

        }

        /// <summary>
        /// Creates a world matrix at origin O rotating to face origin P, with an UP facing towards origin U.
        /// </summary>
        /// <param name="O">Origin of the facing matrix.</param>
        /// <param name="P">Object to face.</param>
        /// <param name="U">Orientation of the final object.</param>
        /// <returns>The rotation matrix.</returns>
        public static Matrix RotateToFace(Vector3 O, Vector3 P, Vector3 U)
        {
            // f points from P back to O, so the third basis row, r, points away from the target.
            // No translation is written, so despite O the matrix places nothing at the origin.
            var f = O - P;
            var s = Vector3.Cross(U, f); // x axis
            s.Normalize();

            var r = Vector3.Cross(s, U); // z axis
            r.Normalize();
            // u is rebuilt from r and s, so the rows are orthonormal even when U is not
            // perpendicular to the facing direction.
            var u = Vector3.Cross(r, s); // y axis
            Matrix result = new Matrix(s.X, s.Y, s.Z, 0,
            u.X, u.Y, u.Z, 0,
            r.X, r.Y, r.Z, 0,
            0, 0, 0, 1);

            return result;

        }

        /// <summary>
        /// Checks for intersection between an OOBB and a plane.
        /// </summary>
        /// <param name="b">OOBB to test.</param>
        /// <param name="p">Plane to test.</param>
        /// <returns>True on collision.</returns>
        public static bool OOBB_Plane(OOBB b, Plane p)
        {
            // r is the box's projected radius onto the plane normal: each half-extent times how
            // much its axis aligns with the normal. This assumes Right, Up and Forward are unit
            // length.
            float r = b.HalfDims.X * Math.Abs(Vector3.Dot(p.Normal, b.Right)) +
                b.HalfDims.Y * Math.Abs(Vector3.Dot(p.Normal, b.Up)) +
                b.HalfDims.Z * Math.Abs(Vector3.Dot(p.Normal, b.Forward));

            // s is the signed distance from the center to the plane, in XNA's convention where the
            // plane holds the points with Normal·X + D = 0.
            float s = Vector3.Dot(p.Normal, b.Center) + p.D;
            return Math.Abs(s) <= r;
        }
        /// <summary>
        /// Checks for ray intersection with an OOBB.  Code courtesy of 
        /// http://gamedev.stackexchange.com/a/18459 and adapted.
        /// </summary>
        /// <param name="b">OOBB.</param>
        /// <param name="ray">Ray to test.</param>
        /// <returns>Distance to intersection, or null if none.</returns>
        public static float? OOBB_Ray(OOBB b, Ray ray)
        {
            
            // translate ray to the OOBB center.
            // rotate both center to origin
            
            // new world matrix made at the center of the box with its appropriate
            // orientation
            var worldMat = Matrix.CreateWorld(Vector3.Zero, b.Forward, b.Up);
            // The box frame is built from Forward and Up. For an orthonormal frame the inverse is
            // the transpose, which moves the ray into box-local axes.
            var worldMatInverse = Matrix.Invert(worldMat);
            // get object center
            Vector3 obbCenter = -b.Center;
            // The ray is translated so the box center is the origin before rotating. Direction is
            // transformed as a point, which is valid here only because worldMat carries no
            // translation.
            ray.Position = Vector3.Transform(ray.Position + obbCenter, worldMatInverse);
            ray.Direction = Vector3.Transform(ray.Direction, worldMatInverse);
            
            // check extents
            // assume model is at the origin and along world axes
            Vector3 minBounds = -b.HalfDims; // bounds of the OOBB in their localized space
            Vector3 maxBounds = b.HalfDims;

            const float epsilon = .000001f;

            // tNear starts at 0, so hits behind the ray origin are clipped. A ray starting inside
            // the box returns 0.
            float tNear = 0.0f; // set to -FLT_MAX to get first hit on line
            float tFar = float.MaxValue;
            // x axis line
            if (Math.Abs(ray.Direction.X) < epsilon)
            { // parallel to slab
                if (ray.Position.X < minBounds.X
                   || ray.Position.X > maxBounds.X)
                {
                    return null;
                }
            }
            else
            {
                float ood = 1.0f / ray.Direction.X;
                float t1 = (minBounds.X - ray.Position.X) * ood;
                float t2 = (maxBounds.X - ray.Position.X) * ood;

                // A negative direction component gives t1 > t2. They are swapped so t1 is always
                // the entry and t2 the exit.
                if (t1 > t2)
                {
                    float temp = t1;
                    t1 = t2;
                    t2 = temp;
                }
                tNear = MathHelper.Max(t1, tNear);
                tFar = MathHelper.Min(t2, tFar);
                // When the entry of one slab comes after the exit of another, the slab intervals
                // do not overlap and there is no hit.
                if (tNear > tFar)
                {
                    return null;
                }
            }

            // y axis line
            if (Math.Abs(ray.Direction.Y) < epsilon)
            {
                if (ray.Position.Y < minBounds.Y
                   || ray.Position.Y > maxBounds.Y)
                {
                    return null;
                }
            }
            else
            {
                float ood = 1.0f / ray.Direction.Y;
                float t1 = (minBounds.Y - ray.Position.Y) * ood;
                float t2 = (maxBounds.Y - ray.Position.Y) * ood;

                if (t1 > t2)
                {
                    float temp = t1;
                    t1 = t2;
                    t2 = temp;
                }
                tNear = MathHelper.Max(t1, tNear);
                tFar = MathHelper.Min(t2, tFar);
                if (tNear > tFar)
                {
                    return null;
                }
            }

            // z axis line
            if (Math.Abs(ray.Direction.Z) < epsilon)
            {
                if (ray.Position.Z < minBounds.Z
                   || ray.Position.Z > maxBounds.Z)
                {
                    return null;
                }
            }
            else
            {
                float ood = 1.0f / ray.Direction.Z;
                float t1 = (minBounds.Z - ray.Position.Z) * ood;
                float t2 = (maxBounds.Z - ray.Position.Z) * ood;

                if (t1 > t2)
                {
                    float temp = t1;
                    t1 = t2;
                    t2 = temp;
                }
                tNear = MathHelper.Max(t1, tNear);
                tFar = MathHelper.Min(t2, tFar);
                if (tNear > tFar)
                {
                    return null;
                }
            }

            // the point is intersected at this value
            return tNear;
        }

        /// <summary>
        /// Checks if two OOBBs intersection, using a version of the Separating Axis Theorem test.  
        /// Code converted from C++ in Real Time Collision Detection.
        /// </summary>
        /// <param name="a">First OOBB.</param>
        /// <param name="b">Second OOBB.</param>
        /// <returns>True if the OOBBs collide.</returns>
        public static bool OOBB_OOBB(OOBB a, OOBB b)
        {
            float ra, rb;
            // Compute rotation matrix expressing b in a's coordinate frame
            float r00 = Vector3.Dot(a.Right, b.Right);
            float r01 = Vector3.Dot(a.Right, b.Up);
            float r02 = Vector3.Dot(a.Right, b.Forward);
            float r10 = Vector3.Dot(a.Up, b.Right);
            float r11 = Vector3.Dot(a.Up, b.Up);
            float r12 = Vector3.Dot(a.Up, b.Forward);
            float r20 = Vector3.Dot(a.Forward, b.Right);
            float r21 = Vector3.Dot(a.Forward, b.Up);
            float r22 = Vector3.Dot(a.Forward, b.Forward);

            // Compute translation vector
            Vector3 t = b.Center - a.Center;
            // "Bring the translation into a's coordinate frame
            t = new Vector3(Vector3.Dot(t, a.Right), Vector3.Dot(t, a.Up), Vector3.Dot(t, a.Forward));

            // Compute common subexpressions.  Add in an epsilon term to
            // counteract arithmetic errors when two edges are parallel and
            // their cross product is (near) null
            const float EPSILON = 1e-6f;

            // The magnitudes of the components form the axes' radii of each OOBB.
            // their dot product represents the length of a given axis
            var ar00 = Math.Abs(r00) + EPSILON;
            var ar01 = Math.Abs(r01) + EPSILON;
            var ar02 = Math.Abs(r02) + EPSILON;
            var ar10 = Math.Abs(r10) + EPSILON;
            var ar11 = Math.Abs(r11) + EPSILON;
            var ar12 = Math.Abs(r12) + EPSILON;
            var ar20 = Math.Abs(r20) + EPSILON;
            var ar21 = Math.Abs(r21) + EPSILON;
            var ar22 = Math.Abs(r22) + EPSILON;

            // Test axes L = A0, L = A1, L = A2
            // a's halfdims in its x,y,z axes
            ra = a.HalfDims.X;
            rb = b.HalfDims.X * ar00 + b.HalfDims.Y * ar01 + b.HalfDims.Z * ar02;
            // This is the separating-axis test on a's face axes: the projected distance between
            // centers is compared with the sum of the projected radii. Any single separating axis
            // proves there is no overlap.
            if (Math.Abs(t.X) > ra + rb) return false;

            ra = a.HalfDims.Y;
            rb = b.HalfDims.X * ar10 + b.HalfDims.Y * ar11 + b.HalfDims.Z * ar12;
            if (Math.Abs(t.Y) > ra + rb) return false;

            ra = a.HalfDims.Z;
            rb = b.HalfDims.X * ar20 + b.HalfDims.Y * ar21 + b.HalfDims.Z * ar22;
            if (Math.Abs(t.Z) > ra + rb) return false;

            // Test axes L = B0, L = B1, L = B2
            ra = a.HalfDims.X * ar00 + a.HalfDims.Y * ar10 + a.HalfDims.Z * ar20;
            rb = b.HalfDims.X;
            if (Math.Abs(t.X * r00 + t.Y * r10 + t.Z * r20) > ra + rb) return false;

            ra = a.HalfDims.X * ar01 + a.HalfDims.Y * ar11 + a.HalfDims.Z * ar21;
            rb = b.HalfDims.Y;
            if (Math.Abs(t.X * r01 + t.Y * r11 + t.Z * r21) > ra + rb) return false;

            ra = a.HalfDims.X * ar02 + a.HalfDims.Y * ar12 + a.HalfDims.Z * ar22;
            rb = b.HalfDims.Z;
            if (Math.Abs(t.X * r02 + t.Y * r12 + t.Z * r22) > ra + rb) return false;

            // Test axis L = A0 x B0
            ra = a.HalfDims.Y * ar20 + a.HalfDims.Z * ar10;
            rb = b.HalfDims.Y * ar02 + b.HalfDims.Z * ar01;
            // Edge-edge cross-product axes. These nine tests catch separations that face axes
            // miss, for example two boxes rotated against each other edge to edge.
            if (Math.Abs(t.Z * r10 - t.Y * r20) > ra + rb) return false;

            // Test axis L = A0 x B1
            ra = a.HalfDims.Y * ar21 + a.HalfDims.Z * ar11;
            rb = b.HalfDims.X * ar02 + b.HalfDims.Z * ar00;
            if (Math.Abs(t.Z * r11 - t.Y * r21) > ra + rb) return false;

            // Test axis L = A0 x B2
            ra = a.HalfDims.Y * ar22 + a.HalfDims.Z * ar12;
            rb = b.HalfDims.X * ar01 + b.HalfDims.Y * ar00;
            if (Math.Abs(t.Z * r12 - t.Y * r22) > ra + rb) return false;

            // Test axis L = A1 x B0
            ra = a.HalfDims.X * ar20 + a.HalfDims.Z * ar00;
            rb = b.HalfDims.Y * ar12 + b.HalfDims.Z * ar11;
            if (Math.Abs(t.X * r20 - t.Z * r00) > ra + rb) return false;

            // Test axis L = A1 x B1
            ra = a.HalfDims.X * ar21 + a.HalfDims.Z * ar01;
            rb = b.HalfDims.X * ar12 + b.HalfDims.Z * ar10;
            if (Math.Abs(t.X * r21 - t.Z * r01) > ra + rb) return false;

            // Test axis L = A1 x B2
            ra = a.HalfDims.X * ar22 + a.HalfDims.Z * ar02;
            rb = b.HalfDims.X * ar11 + b.HalfDims.Y * ar10;
            if (Math.Abs(t.X * r22 - t.Z * r02) > ra + rb) return false;

            // Test axis L = A2 x B0
            ra = a.HalfDims.X * ar10 + a.HalfDims.Y * ar00;
            rb = b.HalfDims.Y * ar22 + b.HalfDims.Z * ar21;
            if (Math.Abs(t.Y * r00 - t.X * r10) > ra + rb) return false;

            // Test axis L = A2 x B1
            ra = a.HalfDims.X * ar11 + a.HalfDims.Y * ar01;
            rb = b.HalfDims.X * ar22 + b.HalfDims.Z * ar20;
            if (Math.Abs(t.Y * r01 - t.X * r11) > ra + rb) return false;

            // Test axis L = A2 x B2
            ra = a.HalfDims.X * ar12 + a.HalfDims.Y * ar02;
            rb = b.HalfDims.X * ar21 + b.HalfDims.Y * ar20;
            if (Math.Abs(t.Y * r02 - t.X * r12) > ra + rb) return false;

            // no separating axis found, OBBs must be intersecting.
            return true;
        }

        /// <summary>
        /// Computes the closest point q on a OOBB to a point p. From Real Time Collision 
        /// Detection.
        /// </summary>
        /// <param name="p">Point to find the closest one for.</param>
        /// <param name="b">OOBB.</param>
        /// <param name="q">Point in OOBB closest to P.</param>
        public static void ClosestPtPointOBB(Vector3 p, OOBB b, ref Vector3 q)
        {
            Vector3 d = p - b.Center;
            // start at the center of the OOBB
            q = b.Center;
            // projects d onto axes u, then clamps result d' to the min and max range in u.
            // for each coordinate axis, if the distance coordinate is past the bounding 
            // box, clamp the value to the box.  Then divide it + translate based on
            // the current coordinate axes at the center point.
            // for the first dot product, store these results in the coordinate axes
            var component = Vector3.Dot(d, b.Right);
            // Clamping each local coordinate to ±HalfDims puts q on or inside the box. A point
            // inside the box returns itself.
            component = MathHelper.Clamp(component, -b.HalfDims.X, b.HalfDims.X);
            
            q += component * b.Right;
            component = Vector3.Dot(d, b.Up);
            component = MathHelper.Clamp(component, -b.HalfDims.Y, b.HalfDims.Y);

            q += component * b.Up;
            component = Vector3.Dot(d, b.Forward);
            component = MathHelper.Clamp(component, -b.HalfDims.Z, b.HalfDims.Z);

            q += component * b.Forward;
        }

        /// <summary>
        /// Computes the square distance between a point P and an OOBB B. From Real Time Collision 
        /// Detection.
        /// </summary>
        /// <param name="p">Point to measure from.</param>
        /// <param name="b">OOBB.</param>
        /// <returns>Square distance between p and the OOBB.</returns>
        public static float SqDistPointOBB(Vector3 p, OOBB b)
        {
            Vector3 d = p - b.Center;
            float distance = 0.0f;
            float clampDistance = 0.0f; // clamped distance

            // project the box extents onto an axis
            var component = Vector3.Dot(d, b.Right);
            // Only the excess beyond a face adds distance. For example, a component of 5 with a
            // half extent of 3 adds (5-3)^2 = 4. A point inside the box gives 0.
            if (component < -b.HalfDims.X)
                clampDistance = component + b.HalfDims.X;
            else if (component > b.HalfDims.X)
                clampDistance = component - b.HalfDims.X;
            distance += clampDistance * clampDistance;

            clampDistance = 0.0f;
            component = Vector3.Dot(d, b.Up);
            if (component < -b.HalfDims.Y)
                clampDistance = component + b.HalfDims.Y;
            else if (component > b.HalfDims.Y)
                clampDistance = component - b.HalfDims.Y;
            distance += clampDistance * clampDistance;
            
            
            clampDistance = 0.0f;
            component = Vector3.Dot(d, b.Forward);
            if (component < -b.HalfDims.Z)
                clampDistance = component + b.HalfDims.Z;
            else if (component > b.HalfDims.Z)
                clampDistance = component - b.HalfDims.Z;
            distance += clampDistance * clampDistance;
            
            
            return distance;
        }

        /// <summary>
        /// Checks whether an OOBB and a sphere intersect.  From Real Time Collision 
        /// Detection.
        /// </summary>
        /// <param name="bx">OOBB.</param>
        /// <param name="s">Sphere.</param>
        /// <returns>True if collision occurs.</returns>
        public static bool OOBB_Sphere(OOBB bx, BoundingSphere s)
        {
            float distanceSq = SqDistPointOBB(s.Center, bx);
            // Touching counts: a squared distance equal to the squared radius returns true.
            return distanceSq <= s.Radius * s.Radius;
        }

        public static bool BoundingBox_Triangle(BoundingBox bx, Vector3 a, Vector3 b, Vector3 c)
        {
            // A triangle point closest to the box center that lies inside the box settles it.
            var TClosestPoint = ClosestPtPointTriangle(Extension.Center(bx), a, b, c);
            if (bx.Contains(TClosestPoint) == ContainmentType.Contains)
                return true;
            // Otherwise the separating-axis test from Real Time Collision Detection: the box's
            // axes, the triangle's normal and each box axis crossed with each triangle edge. The
            // two overlap unless one axis separates their projections.
            Vector3 center = Extension.Center(bx), e = bx.Max - center;
            Vector3[] v = { a - center, b - center, c - center };
            Vector3[] f = { v[1] - v[0], v[2] - v[1], v[0] - v[2] };
            Vector3[] u = { Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ };
            List<Vector3> axes = new List<Vector3>(u) { Vector3.Cross(f[0], f[1]) };
            foreach (Vector3 boxAxis in u)
                foreach (Vector3 edge in f)
                    axes.Add(Vector3.Cross(boxAxis, edge));
            foreach (Vector3 axis in axes)
            {
                float p0 = Vector3.Dot(v[0], axis), p1 = Vector3.Dot(v[1], axis), p2 = Vector3.Dot(v[2], axis);
                float r = e.X * Math.Abs(axis.X) + e.Y * Math.Abs(axis.Y) + e.Z * Math.Abs(axis.Z);
                if (Math.Max(p0, Math.Max(p1, p2)) < -r || Math.Min(p0, Math.Min(p1, p2)) > r)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Check if a point is in a convex polygon in 2D space.
        /// </summary>
        /// <param name="p">Point to test.</param>
        /// <param name="v">Vertices of the convex polygon.</param>
        /// <returns>True if the point is inside the polygon.</returns>
        public static bool PointInConvexPolygon(Vector2 p, Vector2[] v)
        {
            // This is a binary search over the fan of triangles (v[0], v[mid], v[mid+1]). It
            // assumes the polygon is convex with at least three vertices and a consistent winding
            // that matches TriangleIsCCW. An empty array throws on v[0].
            int min = 0, max = v.Length;
            do
            {
                int mid = (min + max) / 2;
                if (TriangleIsCCW(v[0], v[mid], p))
                    min = mid;
                else
                    max = mid;
            } while (min + 1 < max);
            // If the search stopped at the first or last fan edge, p lies outside the wedge
            // spanned from v[0], so it is rejected without the final edge test.
            if (min == 0 || max == v.Length)
                return false;
            return TriangleIsCCW(v[min], v[max], p);
        }

        /// <summary>
        /// Checks to see if the triangle P0, P1, P2 are in clockwise or
        /// counterclockwise rotation.
        /// </summary>
        /// <param name="P0">Triangle point 0.</param>
        /// <param name="P1">Triangle point 1.</param>
        /// <param name="P2">Triangle point 2.</param>
        /// <returns>True if point CCW, false otherwise.</returns>
        public static bool TriangleIsCCW(Vector2 P0, Vector2 P1, Vector2 P2)
        {
            // This is the z component of the 2D cross product. It is negative, not positive, that
            // counts as CCW here, so PointInConvexPolygon inherits this sign convention. Collinear
            // points return false.
            return (P1.X - P0.X) * (P2.Y - P0.Y) - (P2.X - P0.X) * (P1.Y - P0.Y) < 0;
        }

        /// <summary>
        /// Tests for collisions between a sphere and a capsule. Code converted to C#
        /// from the C++ original in Real Time Collision Detection.
        /// </summary>
        /// <param name="s">Sphere to collide.</param>
        /// <param name="capsule">Capsule to collide.</param>
        /// <returns>True if collision occured between sphere and capsule.</returns>
        public static bool Sphere_Capsule(BoundingSphere s, BoundingCapsule capsule)
        {
            float dist2 = SqDistPointSegment(capsule.P0, capsule.P1, s.Center);
            // rr is the sum of the radii. It is squared on the next line, so no square root is
            // taken.
            float rr = s.Radius + capsule.Radius; //// Test magnitudes instead of distances to determine potential collision
            return dist2 <= (rr * rr);
        }

        /// <summary>
        /// Returns the square distance between a point and a line segment.  Code converted to C#
        /// from the C++ original in Real Time Collision Detection.
        /// </summary>
        /// <param name="a">First point of line segment.</param>
        /// <param name="b">Second point of line segment.</param>
        /// <param name="c">Point in space.</param>
        /// <returns>Square distance between c and the line segment (a,b).</returns>
        public static float SqDistPointSegment(Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 ab = b - a;
            Vector3 ac = c - a;
            Vector3 bc = c - b;
            float e = Vector3.Dot(ac, ab);
            // e <= 0 means c projects before a, so the nearest point is a. This also catches a
            // degenerate segment where a equals b, before f is used as a divisor.
            if (e <= 0.0f)
                return Vector3.Dot(ac, ac);
            float f = Vector3.Dot(ab, ab);
            if (e >= f)
                return Vector3.Dot(bc, bc);
            
            // This is Pythagoras: |ac|^2 minus the squared projection length (e*e/f). For
            // a=(0,0,0), b=(2,0,0), c=(1,1,0): 2 - 2*2/4 = 1.
            return Vector3.Dot(ac, ac) - e * e / f;
        }

        /// <summary>
        /// Checks whether a ray intersects a capsule. Code converted to C#
        /// from the C++ original in Real Time Collision Detection.
        /// </summary>
        /// <param name="Ray">Ray to check.</param>
        /// <param name="capsule2">Capsule to check.</param>
        /// <returns>Segment parameter of the closest approach on a collision, otherwise null.</returns>
        public static float? Ray_Capsule(Ray Ray, BoundingCapsule capsule2)
        {
            float s; float t; // segment parameters
            Vector3 c1; Vector3 c2; // intersection points
            // The ray is turned into a segment whose far end is Direction * 1e12. Its squared
            // length must stay finite, so the segment math does not overflow to NaN.
            float a = ClosestPtSegmentSegment(Ray.Position,
                Ray.Position + Ray.Direction * 1e12f, capsule2.P0,
                capsule2.P1, out s, out t, out c1, out c2);
            float r = 0.0f + capsule2.Radius;
            // The value returned is s, the parameter along that huge segment, not a world
            // distance. For example, s = 0.5 means halfway to Direction * 1e12.
            if (a <= r * r)
                return s;
            
            return null;
        }

        /// <summary>
        /// Checks whether two capsule segments intersect. Code converted to C#
        /// from the C++ original in Real Time Collision Detection.
        /// </summary>
        /// <param name="capsule1">The first capsule.</param>
        /// <param name="capsule2">The second capsule.</param>
        /// <returns>True if they intersect.</returns>
        public static bool Capsule_Capsule(BoundingCapsule capsule1, BoundingCapsule capsule2)
        {
            float s; float t; // segment parameters
            Vector3 c1; Vector3 c2; // intersection points
            float a = ClosestPtSegmentSegment(capsule1.P0, capsule1.P1, capsule2.P0,
                capsule2.P1, out s, out t, out c1, out c2);
            // The capsules overlap when their core segments come closer than the sum of the radii.
            // The comparison is on squared distance.
            float r = capsule1.Radius + capsule2.Radius;
            return a <= r * r;
        }

        /// <summary>
        /// Computes the closest point between two specified line segments. Code converted to C#
        /// from the C++ original in Real Time Collision Detection.
        /// </summary>
        /// <param name="p1">First point of the first segment.</param>
        /// <param name="q1">Second point of the first segment.</param>
        /// <param name="p2">First point of the second segment.</param>
        /// <param name="q2">Second point of the second segment.</param>
        /// <param name="s">Parameter of the closest point on the first segment.</param>
        /// <param name="t">Parameter of the closest point on the second segment.</param>
        /// <param name="c1">Closest point on the first segment.</param>
        /// <param name="c2">Closest point on the second segment.</param>
        /// <returns>Square distance between c1 and c2.</returns>
        public static float ClosestPtSegmentSegment(Vector3 p1, Vector3 q1,
                                                Vector3 p2, Vector3 q2,
                                                out float s, out float t,
                                                out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1;
            Vector3 d2 = q2 - p2;
            Vector3 r = p1 - p2;

            float a = Vector3.Dot(d1,d1);
            float e = Vector3.Dot(d2,d2);
            float f = Vector3.Dot(d2,r);

            //// check for degenerate cases
            if (a <= 0.0f + float.Epsilon && e <= 0.0f + float.Epsilon)
            {
                s = t = 0.0f;
                c1 = p1;
                c2 = p2;
                return Vector3.Dot(c1 - c2, c1 - c2);
            }
            if (a <= 0.0f + float.Epsilon)
            {
                s = 0.0f;
                // The first segment is a point here, so only the second segment's parameter is
                // solved. t = f / e projects p1 onto the second segment, then is clamped to [0,
                // 1].
                t = f / e;
                t = MathHelper.Clamp(t, 0.0f, 1.0f);
            }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= 0.0f + float.Epsilon)
                {
                    t = 0.0f;
                    s = MathHelper.Clamp(-c / a, 0.0f, 1.0f);
                }
                else
                {
                    float b = Vector3.Dot(d1,d2);
                    // denom is |d1|^2 |d2|^2 - (d1·d2)^2, which is zero when the segments are
                    // parallel. In that case s is fixed at 0 and t is solved from it.
                    float denom = a * e - b * b;

                    if (denom != 0.0f)
                        s = MathHelper.Clamp(((b * f - c * e) / denom), 0.0f, 1.0f);
                    else
                        s = 0.0f;
                    // t is computed from the clamped s. If t falls outside [0, 1], it is clamped
                    // and s is recomputed for that endpoint, so both parameters end up in range.
                    t = (b * s + f) / e;

                    if (t < 0.0f)
                    {
                        t = 0.0f;
                        s = MathHelper.Clamp(-c / a, 0.0f, 1.0f);
                    }
                    else if (t > 1.0f)
                    {
                        t = 1.0f;
                        s = MathHelper.Clamp((b - c) / a, 0.0f, 1.0f);
                    }
                }
            }
            c1 = p1 + d1 * s;
            c2 = p2 + d2 * t;
            return Vector3.Dot(c1 - c2, c1 - c2);
        }
    }
}
