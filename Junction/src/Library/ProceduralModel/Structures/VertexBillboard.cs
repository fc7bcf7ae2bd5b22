/*
 * Defines a billboard vertex with a position, a texture coordinate and a four-float extra channel,
 * along with the vertex declaration the graphics device uses to read it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Junction.Library.ProceduralModel.Structures {
    public struct VertexBillboard : IVertexType {
        public static readonly VertexDeclaration VertexDeclaration;
        public Vector3 Position;
        public Vector2 TexCoord;
        public Vector4 AdditionalInfo; // float1: right?(1:-1)

        public VertexBillboard(Vector3 Position, Vector2 TexCoord, Vector4 AdditionalInfo) {
            this.Position = Position;
            this.TexCoord = TexCoord;
            this.AdditionalInfo = AdditionalInfo;
        }

        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }

        static VertexBillboard() {
            // The offsets follow the field order and sizes: Position takes bytes 0-11, TexCoord
            // takes 12-19, and AdditionalInfo starts at 20 as a second texture-coordinate channel,
            // giving a 36-byte vertex. Changing a field means changing these offsets.
            VertexDeclaration = new VertexDeclaration(new VertexElement[] {
                    new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0 ),
                    new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate,0),
                    new VertexElement(20, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate,1 )
                });
        }
    }
}
