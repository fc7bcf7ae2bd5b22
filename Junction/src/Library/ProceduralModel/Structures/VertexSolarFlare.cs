using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Junction.Library.ProceduralModel.Structures {

    /// <summary>
    /// Used in FlareSystem.
    /// </summary>
    public struct VertexSolarFlare : IVertexType {
        /// <summary>
        /// Treat this as a singleton for the application, to avoid redundant swaps.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration;

        /// <summary>
        /// Position in 3 Dimensions
        /// </summary>
        public Vector3 Position;

        /// <summary>
        /// UVUV
        /// U = Lum0 - Flare Type (lum 0 or 1)
        /// V = Lum1
        /// U = Lum2
        /// W = Lum3
        /// </summary>
        public Vector4 TexCoord;

        /// <summary>
        /// 1. (0-2) Radius Start
        /// 2. (0-2) Radius End
        /// 3. (0-8) Seed
        /// 4. (0-1) Range from 1 to 0.75.
        /// </summary>
        public Vector4 AdditionalInfo;
        /// <summary>
        /// 1. Red
        /// 2. Green
        /// 3. Blue
        /// 4. Duration.
        /// </summary>
        public Vector4 Color;

        /// <summary>
        /// Field meanings follow the summaries above. Color's W holds the duration, not alpha.
        /// </summary>
        public VertexSolarFlare(Vector3 Position, Vector4 TexCoord, Vector4 AdditionalInfo, Vector4 Color) {
            this.Position = Position;
            this.TexCoord = TexCoord;
            this.AdditionalInfo = AdditionalInfo;
            this.Color = Color;
        }

        /// <summary>
        /// Returns the shared static declaration so that every flare uses the same instance.
        /// </summary>
        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }


        static VertexSolarFlare() {
            // Offsets are byte sizes: Position takes 12 bytes and each Vector4 takes 16, placing
            // TexCoord at 12, AdditionalInfo at 28 and Color at 44, for a 60-byte stride.
            // AdditionalInfo maps to TEXCOORD1. Field order must match.
            VertexDeclaration = new VertexDeclaration(new VertexElement[] {
                    new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0 ),
                    new VertexElement(12, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate,0),
                    new VertexElement(28, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate,1 ),
                    new VertexElement(44, VertexElementFormat.Vector4, VertexElementUsage.Color,0)
                });
        }
    }
}
