/*
 * Builds a tube of radius 2 through four way points that run down negative Z and rise slightly,
 * loads each wall triangle into a collision sphere tree, then casts one ray sideways at it and
 * prints the counts and the nearest hit. Data goes from the way points into Tube's vertex and
 * index arrays, then three indices at a time into the tree. The tree is then queried with
 * IntersectsNearest, which reports its result through ref arguments.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Junction.Primitives;
using Junction.ProceduralModel;
using Junction.Utils;

namespace Junction.Example
{
    /// <summary>
    /// Builds a tube through four way points, puts its wall triangles in a sphere tree and casts a
    /// ray at it. Needs no graphics or sound device.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            List<TubeWayPoint> wayPoints = new List<TubeWayPoint>
            {
                new TubeWayPoint { Center = new Vector3(0, 0, 0), Radius = 2 },
                new TubeWayPoint { Center = new Vector3(0, 0, -10), Radius = 2 },
                new TubeWayPoint { Center = new Vector3(0, 2, -20), Radius = 2 },
                new TubeWayPoint { Center = new Vector3(0, 2, -30), Radius = 2 }
            };
            Tube tube = new Tube(wayPoints, 8, 4);

            CollisionBVHSphere tree = new CollisionBVHSphere("tube", new BoundingSphere(new Vector3(0, 1, -15), 20), 0, 6, 0.5f);
            // Walks the wall index list three entries at a time and stops at VxIxWallsIdx, so each
            // triangle is three consecutive indices into VxWalls.
            for (int i = 0; i < tube.VxIxWallsIdx; i += 3)
            {
                tree.AddTriangle(new Triangle(tube.VxWalls[tube.VxIxWalls[i]].Position,
                    tube.VxWalls[tube.VxIxWalls[i + 1]].Position,
                    tube.VxWalls[tube.VxIxWalls[i + 2]].Position));
            }

            // Starts outside the tube at x = 10 at centre height and heads along -X, through the
            // stretch between the first two way points.
            Ray ray = new Ray(new Vector3(10, 0, -5), Vector3.Left);
            Matrix world = Matrix.Identity;
            float? distance = null;
            BoundingSphere hit = new BoundingSphere();
            CollisionBVHSphere.IntersectsNearest(ref ray, ref tree, ref world, ref distance, ref hit);

            Console.WriteLine("Tube: " + Format.AsString((int)tube.VxWallsIdx) + " wall vertices, " + Format.AsString(tree.Triangles) + " triangles, " + Format.AsString(tree.LeafCount()) + " leaves");
            // distance stays null when nothing is hit, and hit is only read after it has a value.
            if (distance.HasValue)
                Console.WriteLine("Hit at distance " + Format.AsString(distance.Value) + ", sphere centre " + Format.AsString(hit.Center));
            else
                Console.WriteLine("No hit");
        }
    }
}
