// Stand-in for XNA's vertex declarations and the VertexPositionColor / VertexPositionTexture vertex types (Microsoft.Xna.Framework.Graphics): plain data.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum VertexElementFormat { Single, Vector2, Vector3, Vector4, Color, Byte4, Short2, Short4, NormalizedShort2, NormalizedShort4, HalfVector2, HalfVector4 }

    public enum VertexElementUsage { Position, Color, TextureCoordinate, Normal, Binormal, Tangent, BlendIndices, BlendWeight, Depth, Fog, PointSize, Sample, TessellateFactor }

    [Serializable]
    public struct VertexElement
    {
        public VertexElement(int offset, VertexElementFormat elementFormat, VertexElementUsage elementUsage, int usageIndex)
            : this()
        {
            Offset = offset;
            VertexElementFormat = elementFormat;
            VertexElementUsage = elementUsage;
            UsageIndex = usageIndex;
        }

        public int Offset { get; set; }
        public VertexElementFormat VertexElementFormat { get; set; }
        public VertexElementUsage VertexElementUsage { get; set; }
        public int UsageIndex { get; set; }
    }

    public class VertexDeclaration : GraphicsResource
    {
        readonly VertexElement[] elements;

        public VertexDeclaration(params VertexElement[] elements)
        {
            if (elements == null || elements.Length == 0) throw new ArgumentNullException("elements");
            this.elements = (VertexElement[])elements.Clone();
            int stride = 0;
            foreach (VertexElement e in elements) stride = Math.Max(stride, e.Offset + Size(e.VertexElementFormat));
            VertexStride = stride;
        }

        public VertexDeclaration(int vertexStride, params VertexElement[] elements)
        {
            if (elements == null || elements.Length == 0) throw new ArgumentNullException("elements");
            this.elements = (VertexElement[])elements.Clone();
            VertexStride = vertexStride;
        }

        public int VertexStride { get; private set; }

        public VertexElement[] GetVertexElements() { return (VertexElement[])elements.Clone(); }

        static int Size(VertexElementFormat format)
        {
            switch (format)
            {
                case VertexElementFormat.Vector2: return 8;
                case VertexElementFormat.Vector3: return 12;
                case VertexElementFormat.Vector4: return 16;
                case VertexElementFormat.Short4:
                case VertexElementFormat.NormalizedShort4:
                case VertexElementFormat.HalfVector4: return 8;
                default: return 4;
            }
        }
    }

    public interface IVertexType
    {
        VertexDeclaration VertexDeclaration { get; }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VertexPositionColor : IVertexType
    {
        public Vector3 Position;
        public Color Color;

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Color, VertexElementUsage.Color, 0));

        public VertexPositionColor(Vector3 position, Color color)
        {
            Position = position;
            Color = color;
        }

        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VertexPositionTexture : IVertexType
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0));

        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate)
        {
            Position = position;
            TextureCoordinate = textureCoordinate;
        }

        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }
    }
}
