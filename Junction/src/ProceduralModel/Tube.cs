/*
 * Builds a tube mesh along a list of way points. A ring of points is placed at each way point,
 * facing the direction of travel, and extra rings are interpolated between them with Catmull-Rom
 * splines. Each pair of consecutive rings is then stitched into wall quads. Alongside the mesh it
 * fills a line list for debugging: magenta for the centre line, red for each way point ring and
 * lime for the path traced by each ring corner. All output lives in fixed-size public arrays whose
 * fill positions are kept in the index fields.
 */
using System;
using System.Collections.Generic;
using Junction.Library.ProceduralModel.Structures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Junction.ProceduralModel {
    public class TubeWayPoint {
        public Vector3 Center;
        public float Radius;
    }

    public class Tube {
        public MyVertexPositionNormalColored[] VxWalls;
        /// <summary>
        /// These are the next free positions in VxWalls and VxIxWalls; both are passed by reference
        /// to Helper.Square2.
        /// </summary>
        public short VxWallsIdx = 0;
        public short[] VxIxWalls;
        public short VxIxWallsIdx = 0;

        public VertexPositionColor[] VxLines;
        public short[] VxIxLines;
        /// <summary>
        /// Counts both vertices and indices in the line arrays, since AddLine writes each vertex's
        /// own position as its index.
        /// </summary>
        public short VxIxLine = 0;
        public int POLY_SIDES;

        public Tube(List<TubeWayPoint> CenterWayPoints, int POLY_SIDES, int steps) {
            this.POLY_SIDES = POLY_SIDES;
            VxIxLine = 0;


            // Fixed capacities. Indices are short, so the walls hold as many vertices as they can
            // address.
            VxWalls = new MyVertexPositionNormalColored[short.MaxValue + 1];
            VxWallsIdx = 0;
            VxIxWalls = new short[100000];
            VxIxWallsIdx = 0;

            VxLines = new VertexPositionColor[100000];
            VxIxLines = new short[100000];

            int WAYPOINT_MAX = CenterWayPoints.Count;


            List<RegularPolygon> Polys = new List<RegularPolygon>();
            List<Polygon> Polygons = new List<Polygon>();

            // Line along the centre of the tube
            for (int i = 1; i < WAYPOINT_MAX; i++) {
                AddLine(CenterWayPoints[i - 1].Center, CenterWayPoints[i].Center, Color.Magenta);
            }

            // Add a polygon at each way point, oriented along the direction of travel
            for (int i = 0; i < WAYPOINT_MAX; i++) {
                Vector3 normal;
                // End rings face Vector3.Forward, while inner rings face the bisector of the
                // incoming and outgoing directions. For example, a turn from (1,0,0) to (0,1,0)
                // gives about (0.707,0.707,0).
                if (i == 0 || i == CenterWayPoints.Count - 1) {
                    normal = Vector3.Forward;
                } else {
                    Vector3 pPWay = CenterWayPoints[i].Center - CenterWayPoints[i - 1].Center;
                    Vector3 pWayN = CenterWayPoints[i + 1].Center - CenterWayPoints[i].Center;
                    pPWay = Vector3.Normalize(pPWay);
                    pWayN = Vector3.Normalize(pWayN);
                    normal = pPWay + pWayN;
                    normal = Vector3.Normalize(normal);
                }
                AddPoly(ref Polys, CenterWayPoints[i].Center, CenterWayPoints[i].Radius, normal);
            }

            // At least one way point is needed, since the first ring is read directly.
            Polygon LastPolygon = new Polygon(0, Polys[0].Points);
            Polygons.Add(LastPolygon);
            // Each interpolation uses the rings on either side of the segment, so i runs from 1 to
            // N-3, and three or fewer way points get no interpolated rings. Step j=0 reproduces
            // ring i itself. With 5 way points and 4 steps this adds 8 rings, for 11 rings in all.
            for (int i = 1; i < WAYPOINT_MAX - 2; i++) {
                for (int j = 0; j < steps; j++) {
                    Polygon CatmullRomPoly = new Polygon(j, new Vector3[POLY_SIDES]);
                    for (int k = 0; k < POLY_SIDES; k++) {
                        Vector3 v = Vector3.CatmullRom(
                                             Polys[i - 1].Points[k],
                                             Polys[i].Points[k],
                                             Polys[i + 1].Points[k],
                                             Polys[i + 2].Points[k], (float)j / steps);
                        CatmullRomPoly.Points[k] = v;
                        AddLine(LastPolygon.Points[k], v, Color.Lime);
                    }
                    LastPolygon = CatmullRomPoly;
                    Polygons.Add(CatmullRomPoly);
                }
            }

            // The last two rings are added unsmoothed; with two way points the first is already in.
            if (WAYPOINT_MAX > 2) Polygons.Add(new Polygon(0, Polys[WAYPOINT_MAX - 2].Points));
            Polygons.Add(new Polygon(0, Polys[WAYPOINT_MAX - 1].Points));


            for (int i = 1; i < Polygons.Count; i++) {
                for (int j = 0; j < Polygons[i].Points.Length; j++) {

                    // Index 0 pairs with the last point so that the wall closes around the ring.
                    int PrevIdx = (j == 0 ? Polygons[i].Points.Length - 1 : j - 1);
                    int ThisIdx = j;

                    Vector3 v1 = Polygons[i].Points[PrevIdx];
                    Vector3 v2 = Polygons[i].Points[ThisIdx];
                    Vector3 v3 = Polygons[i - 1].Points[PrevIdx];

                    Vector3 v4 = Polygons[i - 1].Points[ThisIdx];

                    // Interpolated rings store their step in Idx and unsmoothed rings store 0. So
                    // with 4 steps, a ring at step 1 gives a first coordinate of 3, and an
                    // unsmoothed ring gives 4.
                    Vector2 texcoord1 = new Vector2((steps - Polygons[i].Idx), j);
                    Vector2 texcoord2 = new Vector2(steps, POLY_SIDES);

                    Helper.Square2(ref VxWalls, ref VxIxWalls, ref VxWallsIdx, ref VxIxWallsIdx, v1, v2, v3, v4, texcoord1, texcoord2);

                }
            }
        }
        private void AddPoly(ref List<RegularPolygon> Polys, Vector3 center, float radius, Vector3 normal) {
            RegularPolygon newRpoly = new RegularPolygon(POLY_SIDES, center, radius, normal);
            Polys.Add(newRpoly);
            for (int i = 0; i < newRpoly.Sides; i++) {
                Vector3 v1 = (i == 0 ? newRpoly.Points[newRpoly.Sides - 1] : newRpoly.Points[i - 1]);
                Vector3 v2 = newRpoly.Points[i];
                AddLine(v1, v2, Color.Red);
            }
        }
        private void AddLine(Vector3 v1, Vector3 v2, Color c) {
            VxLines[VxIxLine] = new VertexPositionColor(v1, c);
            VxLines[VxIxLine + 1] = new VertexPositionColor(v2, c);
            VxIxLines[VxIxLine] = VxIxLine;
            VxIxLines[VxIxLine + 1] = (short)(VxIxLine + 1);
            VxIxLine++;
            VxIxLine++;
        }

    }
}
