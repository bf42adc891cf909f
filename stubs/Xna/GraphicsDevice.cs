// Stand-in for XNA's GraphicsDevice, GraphicsResource, Viewport, PresentationParameters, GraphicsAdapter and DisplayMode (Microsoft.Xna.Framework.Graphics): keeps sizes and states, draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum GraphicsProfile { Reach, HiDef }

    public enum PresentInterval { Default, One, Two, Immediate }

    [Flags]
    public enum ClearOptions { Target = 1, DepthBuffer = 2, Stencil = 4 }

    public enum PrimitiveType { TriangleList, TriangleStrip, LineList, LineStrip }

    public enum DepthFormat { None, Depth16, Depth24, Depth24Stencil8 }

    public enum SurfaceFormat
    {
        Color, Bgr565, Bgra5551, Bgra4444, Dxt1, Dxt3, Dxt5, NormalizedByte2, NormalizedByte4, Rgba1010102,
        Rg32, Rgba64, Alpha8, Single, Vector2, Vector4, HalfSingle, HalfVector2, HalfVector4, HdrBlendable
    }

    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    /// <summary>Base of everything made on a device; keeps its device, name and disposed flag.</summary>
    public abstract class GraphicsResource : IDisposable
    {
        protected GraphicsResource() { }

        public GraphicsDevice GraphicsDevice { get; internal set; }
        public string Name { get; set; }
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Dispose here only sets IsDisposed, unlike XNA, where disposing a resource also releases
        /// what it holds on the device and raises its Disposing event.
        /// </summary>
        public void Dispose() { IsDisposed = true; }
    }

    [Serializable]
    public struct Viewport
    {
        int x, y, width, height;
        float minDepth, maxDepth;

        public Viewport(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            minDepth = 0f;
            maxDepth = 1f;
        }

        public int X { get { return x; } set { x = value; } }
        public int Y { get { return y; } set { y = value; } }
        public int Width { get { return width; } set { width = value; } }
        public int Height { get { return height; } set { height = value; } }
        public float MinDepth { get { return minDepth; } set { minDepth = value; } }
        public float MaxDepth { get { return maxDepth; } set { maxDepth = value; } }

        public Rectangle Bounds
        {
            get { return new Rectangle(x, y, width, height); }
            set { x = value.X; y = value.Y; width = value.Width; height = value.Height; }
        }

        public float AspectRatio
        {
            get { return width != 0 && height != 0 ? (float)width / height : 0f; }
        }

        /// <summary>World position to screen position (Z is depth in MinDepth..MaxDepth).</summary>
        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Matrix m = world * view * projection;
            Vector3 v = Vector3.Transform(source, m);
            float w = source.X * m.M14 + source.Y * m.M24 + source.Z * m.M34 + m.M44;
            if (Math.Abs(w - 1f) > float.Epsilon) v /= w;
            return new Vector3(
                (v.X + 1f) * 0.5f * width + x,
                (-v.Y + 1f) * 0.5f * height + y,
                v.Z * (maxDepth - minDepth) + minDepth);
        }

        /// <summary>Screen position (Z is depth) back to world position.</summary>
        public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Matrix m = Matrix.Invert(world * view * projection);
            Vector3 s = new Vector3(
                (source.X - x) / width * 2f - 1f,
                -((source.Y - y) / height * 2f - 1f),
                (source.Z - minDepth) / (maxDepth - minDepth));
            Vector3 v = Vector3.Transform(s, m);
            float w = s.X * m.M14 + s.Y * m.M24 + s.Z * m.M34 + m.M44;
            if (Math.Abs(w - 1f) > float.Epsilon) v /= w;
            return v;
        }

        public override string ToString()
        {
            return string.Format("{{X:{0} Y:{1} Width:{2} Height:{3} MinDepth:{4} MaxDepth:{5}}}", x, y, width, height, minDepth, maxDepth);
        }
    }

    public class PresentationParameters
    {
        public PresentationParameters()
        {
            BackBufferWidth = GraphicsDeviceManager.DefaultBackBufferWidth;
            BackBufferHeight = GraphicsDeviceManager.DefaultBackBufferHeight;
            BackBufferFormat = SurfaceFormat.Color;
            PresentationInterval = PresentInterval.Default;
        }

        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public SurfaceFormat BackBufferFormat { get; set; }
        public IntPtr DeviceWindowHandle { get; set; }
        public bool IsFullScreen { get; set; }
        public int MultiSampleCount { get; set; }
        public PresentInterval PresentationInterval { get; set; }

        public PresentationParameters Clone() { return (PresentationParameters)MemberwiseClone(); }
    }

    public class DisplayMode
    {
        internal DisplayMode(int width, int height, SurfaceFormat format)
        {
            Width = width;
            Height = height;
            Format = format;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public SurfaceFormat Format { get; private set; }
        public float AspectRatio { get { return (float)Width / Height; } }

        public static bool operator ==(DisplayMode a, DisplayMode b)
        {
            if (ReferenceEquals(a, b)) return true;
            if ((object)a == null || (object)b == null) return false;
            return a.Width == b.Width && a.Height == b.Height && a.Format == b.Format;
        }

        public static bool operator !=(DisplayMode a, DisplayMode b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj as DisplayMode; }
        public override int GetHashCode() { return Width ^ (Height * 397) ^ (int)Format; }
        public override string ToString() { return string.Format("{{Width:{0} Height:{1} Format:{2}}}", Width, Height, Format); }
    }

    public class DisplayModeCollection : IEnumerable<DisplayMode>
    {
        readonly List<DisplayMode> modes;

        internal DisplayModeCollection(List<DisplayMode> modes) { this.modes = modes; }

        public IEnumerable<DisplayMode> this[SurfaceFormat format]
        {
            get { return modes.FindAll(m => m.Format == format); }
        }

        public IEnumerator<DisplayMode> GetEnumerator() { return modes.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return modes.GetEnumerator(); }
    }

    /// <summary>One adapter, with a fixed list of display modes; the current mode is 1920x1080.</summary>
    public sealed class GraphicsAdapter
    {
        /// <summary>
        /// The stub exposes one adapter built from a fixed list of modes, whereas XNA lists the
        /// adapters actually installed and reads their modes from the hardware.
        /// </summary>
        static readonly ReadOnlyCollection<GraphicsAdapter> adapters =
            new ReadOnlyCollection<GraphicsAdapter>(new[] { new GraphicsAdapter() });

        readonly DisplayModeCollection supportedDisplayModes;

        GraphicsAdapter()
        {
            List<DisplayMode> modes = new List<DisplayMode>();
            int[,] sizes = { { 640, 480 }, { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 1024 }, { 1600, 900 }, { 1920, 1080 } };
            for (int i = 0; i < sizes.GetLength(0); i++)
                modes.Add(new DisplayMode(sizes[i, 0], sizes[i, 1], SurfaceFormat.Color));
            supportedDisplayModes = new DisplayModeCollection(modes);
            CurrentDisplayMode = modes[modes.Count - 1];
        }

        public static ReadOnlyCollection<GraphicsAdapter> Adapters { get { return adapters; } }
        public static GraphicsAdapter DefaultAdapter { get { return adapters[0]; } }

        public DisplayMode CurrentDisplayMode { get; private set; }
        public DisplayModeCollection SupportedDisplayModes { get { return supportedDisplayModes; } }
        public string Description { get { return "Stand-in graphics adapter"; } }
        public string DeviceName { get { return @"\\.\DISPLAY1"; } }
        public int DeviceId { get { return 0; } }
        public int VendorId { get { return 0; } }
        public int SubSystemId { get { return 0; } }
        public int Revision { get { return 0; } }
        public bool IsDefaultAdapter { get { return this == adapters[0]; } }
        public IntPtr MonitorHandle { get { return IntPtr.Zero; } }
        public bool IsWideScreen { get { return CurrentDisplayMode.AspectRatio > 1.6f; } }

        /// <summary>
        /// This stub reports every profile as supported, including HiDef, while XNA checks the
        /// adapter's capabilities and can return false.
        /// </summary>
        public bool IsProfileSupported(GraphicsProfile graphicsProfile) { return true; }
    }

    public sealed class SamplerStateCollection
    {
        readonly SamplerState[] states = new SamplerState[16];

        internal SamplerStateCollection()
        {
            for (int i = 0; i < states.Length; i++) states[i] = SamplerState.LinearWrap;
        }

        public SamplerState this[int index]
        {
            get { return states[index]; }
            set { states[index] = value; }
        }
    }

    public sealed class TextureCollection
    {
        readonly Texture[] textures = new Texture[16];

        internal TextureCollection() { }

        public Texture this[int index]
        {
            get { return textures[index]; }
            set { textures[index] = value; }
        }
    }

    /// <summary>
    /// Keeps its presentation parameters, viewport, states and textures; the draw
    /// calls check their arguments and draw nothing.
    /// </summary>
    public class GraphicsDevice : IDisposable
    {
        PresentationParameters presentationParameters;

        public GraphicsDevice(GraphicsAdapter adapter, GraphicsProfile graphicsProfile, PresentationParameters presentationParameters)
        {
            if (adapter == null) throw new ArgumentNullException("adapter");
            if (presentationParameters == null) throw new ArgumentNullException("presentationParameters");
            Adapter = adapter;
            GraphicsProfile = graphicsProfile;
            this.presentationParameters = presentationParameters;
            Viewport = new Viewport(0, 0, presentationParameters.BackBufferWidth, presentationParameters.BackBufferHeight);
            BlendState = BlendState.Opaque;
            DepthStencilState = DepthStencilState.Default;
            RasterizerState = RasterizerState.CullCounterClockwise;
            SamplerStates = new SamplerStateCollection();
            Textures = new TextureCollection();
        }

        public GraphicsAdapter Adapter { get; private set; }
        public GraphicsProfile GraphicsProfile { get; private set; }
        public PresentationParameters PresentationParameters { get { return presentationParameters; } }
        public DisplayMode DisplayMode { get { return Adapter.CurrentDisplayMode; } }
        public Viewport Viewport { get; set; }
        public BlendState BlendState { get; set; }
        public DepthStencilState DepthStencilState { get; set; }
        public RasterizerState RasterizerState { get; set; }
        public SamplerStateCollection SamplerStates { get; private set; }
        public TextureCollection Textures { get; private set; }
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Both Clear overloads do nothing in this stub, whereas XNA fills the render target and,
        /// per the options, the depth and stencil buffers.
        /// </summary>
        public void Clear(Color color) { }
        public void Clear(ClearOptions options, Color color, float depth, int stencil) { }

        /// <summary>
        /// The stub only resets Viewport to the target's or back buffer's size, while XNA also
        /// binds the target so that later draws go into it.
        /// </summary>
        public void SetRenderTarget(RenderTarget2D renderTarget)
        {
            Viewport = renderTarget == null
                ? new Viewport(0, 0, presentationParameters.BackBufferWidth, presentationParameters.BackBufferHeight)
                : new Viewport(0, 0, renderTarget.Width, renderTarget.Height);
        }

        /// <summary>
        /// The DrawUserPrimitives and DrawUserIndexedPrimitives overloads only check their
        /// arguments and never draw, unlike XNA, which sends the vertices to the device.
        /// </summary>
        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct
        {
            CheckVertices(primitiveType, vertexData, vertexOffset, primitiveCount);
        }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount, VertexDeclaration vertexDeclaration) where T : struct
        {
            CheckVertices(primitiveType, vertexData, vertexOffset, primitiveCount);
        }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices, short[] indexData, int indexOffset, int primitiveCount) where T : struct
        {
            if (vertexData == null) throw new ArgumentNullException("vertexData");
            if (indexData == null) throw new ArgumentNullException("indexData");
            if (vertexOffset < 0 || vertexOffset + numVertices > vertexData.Length) throw new ArgumentOutOfRangeException("numVertices");
            if (indexOffset < 0 || indexOffset + IndexCount(primitiveType, primitiveCount) > indexData.Length) throw new ArgumentOutOfRangeException("primitiveCount");
        }

        static void CheckVertices<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount)
        {
            if (vertexData == null) throw new ArgumentNullException("vertexData");
            if (vertexOffset < 0 || vertexOffset + IndexCount(primitiveType, primitiveCount) > vertexData.Length) throw new ArgumentOutOfRangeException("primitiveCount");
        }

        static int IndexCount(PrimitiveType primitiveType, int primitiveCount)
        {
            switch (primitiveType)
            {
                case PrimitiveType.LineList: return primitiveCount * 2;
                case PrimitiveType.LineStrip: return primitiveCount + 1;
                case PrimitiveType.TriangleStrip: return primitiveCount + 2;
                default: return primitiveCount * 3;
            }
        }

        public void Reset(PresentationParameters presentationParameters)
        {
            this.presentationParameters = presentationParameters;
            Viewport = new Viewport(0, 0, presentationParameters.BackBufferWidth, presentationParameters.BackBufferHeight);
        }

        /// <summary>
        /// Dispose only sets IsDisposed, unlike XNA, which also releases the device.
        /// </summary>
        public void Dispose() { IsDisposed = true; }
    }
}
