/*
 * Defines a vertex layout of position, texture coordinate, normal, tangent and binormal for XNA
 * vertex buffers, exposing one shared VertexDeclaration through IVertexType.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Junction.Library.ProceduralModel.Structures
{
    public struct MyVertexPositionNormalColored : IVertexType
    {

        /// <summary>
        /// Field order must match the declaration's offsets, so moving or resizing a field means
        /// updating the VertexDeclaration too. The last element ends at byte 56, the size of these
        /// five fields packed in order.
        /// </summary>
        public Vector3 Position;
        public Vector2 TextureCoordinate;
        public Vector3 Normal;
        public Vector3 Tangent;
        public Vector3 BiNormal;

        /// <summary>
        /// Offsets are cumulative byte sizes: 12 for a Vector3 and 8 for a Vector2, in field order.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(new VertexElement[] { 
                new VertexElement( 0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
                new VertexElement(20, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
                new VertexElement(32, VertexElementFormat.Vector3, VertexElementUsage.Tangent, 0),
                new VertexElement(44, VertexElementFormat.Vector3, VertexElementUsage.Binormal, 0)
            } 
            );
        /// <summary>
        /// This explicit implementation hands every instance the single static declaration instead
        /// of building a new one.
        /// </summary>
        VertexDeclaration IVertexType.VertexDeclaration { 
            get { 
                return MyVertexPositionNormalColored.VertexDeclaration; 
            } 
        }

    }
    
}
