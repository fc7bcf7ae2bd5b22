/*
 * Builds the vertices and indices of textured quads for procedurally generated meshes. The caller
 * owns the vertex and index arrays and their write counters; each quad writes four vertices and
 * six short indices and advances both counters. CalculateNormals derives a flat frame from the
 * first three corners, and Pt packs the results into vertices with scaled texture coordinates.
 */
using Microsoft.Xna.Framework;
using Junction;
using Junction.Library.ProceduralModel.Structures;
using System;


namespace Junction.ProceduralModel
{
    public static class Helper
    {
        public static void Square(ref MyVertexPositionNormalColored[] Vx, ref short[] VxIx, ref short VxIdx, ref short VxIxIdx, Vector3 vw1, Vector3 vw2, Vector3 vw3, Vector3 vw4, float TextureWallFactor)
        {
            Vector3 Normal;
            Vector3 BiNormal;
            Vector3 Tangent;
            // All four corners share one flat normal taken from the first three, so the quad must
            // be planar to shade correctly.
            CalculateNormals(vw1, vw2, vw3, out Normal, out BiNormal, out Tangent);

            Vx[VxIdx++] = Pt(vw1, Normal, BiNormal, Tangent, TextureWallFactor, new Vector2(0, 0));
            Vx[VxIdx++] = Pt(vw2, Normal, BiNormal, Tangent, TextureWallFactor, new Vector2(0, 1));
            Vx[VxIdx++] = Pt(vw3, Normal, BiNormal, Tangent, TextureWallFactor, new Vector2(1, 0));
            Vx[VxIdx++] = Pt(vw4, Normal, BiNormal, Tangent, TextureWallFactor, new Vector2(1, 1));

            // After the four writes, VxIdx points past vw4, so -4..-1 are vw1..vw4: the triangles
            // are (vw2,vw1,vw3) and (vw2,vw3,vw4). Indices are shorts, so vertices past 32767
            // can't be referenced.
            VxIx[VxIxIdx++] = (short)((VxIdx) - 3);
            VxIx[VxIxIdx++] = (short)((VxIdx) - 4);
            VxIx[VxIxIdx++] = (short)((VxIdx) - 2);
            VxIx[VxIxIdx++] = (short)((VxIdx) - 3);
            VxIx[VxIxIdx++] = (short)((VxIdx) - 2);
            VxIx[VxIxIdx++] = (short)((VxIdx) - 1);

        }

        public static void Square2(ref MyVertexPositionNormalColored[] Vx, ref short[] VxIx, ref short VxIdx, ref short VxIxIdx, Vector3 vw1, Vector3 vw2, Vector3 vw3, Vector3 vw4,Vector2 txtpos, Vector2 txtdims)
        {
            Vector3 Normal;
            Vector3 BiNormal;
            Vector3 Tangent;
            CalculateNormals(vw1, vw2, vw3, out Normal, out BiNormal, out Tangent);
            // txtdims is the grid size of the atlas in cells and txtpos the cell index. Example:
            // dims (4,4) and pos (1,2) give ps (0.25,0.5) and cell size (0.25,0.25), so the UVs
            // span (0.25,0.5) to (0.5,0.75).
            Vector2 ps = txtpos / txtdims;
            Vector2 single = Vector2.One / txtdims;
            Vx[VxIdx++] = Pt(vw1, Normal, BiNormal, Tangent, 1, ps + new Vector2(0, 0) * single);
            Vx[VxIdx++] = Pt(vw2, Normal, BiNormal, Tangent, 1, ps + new Vector2(0, 1) * single);
            Vx[VxIdx++] = Pt(vw3, Normal, BiNormal, Tangent, 1, ps + new Vector2(1, 0) * single);
            Vx[VxIdx++] = Pt(vw4, Normal, BiNormal, Tangent, 1, ps + new Vector2(1, 1) * single);

            VxIx[VxIxIdx++] = (short)((VxIdx) - 3);
            VxIx[VxIxIdx++] = (short)((VxIdx) - 4);
            VxIx[VxIxIdx++] = (short)((VxIdx) - 2);
            VxIx[VxIxIdx++] = (short)((VxIdx) - 3);
            VxIx[VxIxIdx++] = (short)((VxIdx) - 2);
            VxIx[VxIxIdx++] = (short)((VxIdx) - 1);

        }
        public static void CalculateNormals(Vector3 v1, Vector3 v2, Vector3 v3,
         out Vector3 Normal, out Vector3 BiNormal, out Vector3 Tangent)
        {
            Vector3 VectorU = v1 - v2;
            Vector3 VectorV = v1 - v3;

            // Normal is cross(v1-v3, v1-v2), so its direction depends on the winding of the first
            // three corners; the binormal runs along v1-v3 and the tangent along v1-v2.
            Normal = Vector3.Cross(VectorV, VectorU);
            BiNormal = v1 - v3;
            Tangent = v1 - v2;

            Normal.Normalize();
            BiNormal.Normalize();
            Tangent.Normalize();
        }

        public static MyVertexPositionNormalColored Pt(Vector3 pos, Vector3 Normal, Vector3 BiNormal, Vector3 Tangent, float TextureFactor, Vector3 Tx00, Vector3 Tx11)
        {
            // Maps pos into the box from Tx00 to Tx11 by dividing component by component and
            // keeping only X and Y, so a box that is flat in Z still works. Example: Tx00 (0,0,0),
            // Tx11 (10,20,0) and pos (5,5,0) give (0.5,0.25).
            Vector3 Diff = Tx11 - Tx00;
            Vector3 PosDiff = pos - Tx00;
            Vector3 Coord = PosDiff / Diff;
            Vector2 Coord2 = new Vector2(Coord.X, Coord.Y);
            return Pt(pos, Normal, BiNormal, Tangent, TextureFactor, Coord2);
        }

        public static MyVertexPositionNormalColored Pt(Vector3 pos, Vector3 Normal, Vector3 BiNormal, Vector3 Tangent, float TextureFactor, Vector2 TextureCoordinate)
        {
            // TextureFactor scales the UVs, so values above 1 make the coordinates run past the
            // texture edge.
            return new MyVertexPositionNormalColored { Position = pos, BiNormal = BiNormal, Normal = Normal, Tangent = Tangent, TextureCoordinate = TextureFactor * TextureCoordinate };
        }

    }
}
