// Stand-in for XNA's VertexDeclaration and the VertexPositionColor / VertexPositionTexture vertex types (Microsoft.Xna.Framework.Graphics): plain data.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Describes a vertex layout; the stand-in keeps only its size in bytes.</summary>
    public class VertexDeclaration : GraphicsResource
    {
        /// <summary>
        /// XNA's constructor is public and also takes the elements; this one keeps only the stride.
        /// </summary>
        internal VertexDeclaration(int vertexStride) { VertexStride = vertexStride; }

        public int VertexStride { get; private set; }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(16);

        public VertexPositionColor(Vector3 position, Color color)
        {
            Position = position;
            Color = color;
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VertexPositionTexture
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(20);

        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate)
        {
            Position = position;
            TextureCoordinate = textureCoordinate;
        }
    }
}
