// Stand-in for XNA's render state objects BlendState, DepthStencilState, RasterizerState, SamplerState and their enums (Microsoft.Xna.Framework.Graphics): plain values.
namespace Microsoft.Xna.Framework.Graphics
{
    public enum Blend
    {
        One, Zero, SourceColor, InverseSourceColor, SourceAlpha, InverseSourceAlpha, DestinationColor,
        InverseDestinationColor, DestinationAlpha, InverseDestinationAlpha, BlendFactor, InverseBlendFactor, SourceAlphaSaturation
    }

    public enum BlendFunction { Add, Subtract, ReverseSubtract, Min, Max }

    public enum CullMode { None, CullClockwiseFace, CullCounterClockwiseFace }

    public enum FillMode { Solid, WireFrame }

    public enum CompareFunction { Always, Never, Less, LessEqual, Equal, GreaterEqual, Greater, NotEqual }

    public enum TextureFilter { Linear, Point, Anisotropic, LinearMipPoint, PointMipLinear, MinLinearMagPointMipLinear, MinLinearMagPointMipPoint, MinPointMagLinearMipLinear, MinPointMagLinearMipPoint }

    public enum TextureAddressMode { Wrap, Clamp, Mirror }

    public class BlendState : GraphicsResource
    {
        public static readonly BlendState Additive = new BlendState("BlendState.Additive", Blend.SourceAlpha, Blend.One);
        public static readonly BlendState AlphaBlend = new BlendState("BlendState.AlphaBlend", Blend.One, Blend.InverseSourceAlpha);
        public static readonly BlendState NonPremultiplied = new BlendState("BlendState.NonPremultiplied", Blend.SourceAlpha, Blend.InverseSourceAlpha);
        public static readonly BlendState Opaque = new BlendState("BlendState.Opaque", Blend.One, Blend.Zero);

        public BlendState()
        {
            ColorSourceBlend = Blend.One;
            AlphaSourceBlend = Blend.One;
            ColorDestinationBlend = Blend.Zero;
            AlphaDestinationBlend = Blend.Zero;
            ColorBlendFunction = BlendFunction.Add;
            AlphaBlendFunction = BlendFunction.Add;
            BlendFactor = Color.White;
        }

        BlendState(string name, Blend source, Blend destination) : this()
        {
            Name = name;
            ColorSourceBlend = source;
            AlphaSourceBlend = source;
            ColorDestinationBlend = destination;
            AlphaDestinationBlend = destination;
        }

        public Blend ColorSourceBlend { get; set; }
        public Blend ColorDestinationBlend { get; set; }
        public BlendFunction ColorBlendFunction { get; set; }
        public Blend AlphaSourceBlend { get; set; }
        public Blend AlphaDestinationBlend { get; set; }
        public BlendFunction AlphaBlendFunction { get; set; }
        public Color BlendFactor { get; set; }
    }

    public class DepthStencilState : GraphicsResource
    {
        public static readonly DepthStencilState Default = new DepthStencilState("DepthStencilState.Default", true, true);
        public static readonly DepthStencilState DepthRead = new DepthStencilState("DepthStencilState.DepthRead", true, false);
        public static readonly DepthStencilState None = new DepthStencilState("DepthStencilState.None", false, false);

        public DepthStencilState()
        {
            DepthBufferEnable = true;
            DepthBufferWriteEnable = true;
            DepthBufferFunction = CompareFunction.LessEqual;
        }

        DepthStencilState(string name, bool enable, bool write) : this()
        {
            Name = name;
            DepthBufferEnable = enable;
            DepthBufferWriteEnable = write;
        }

        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
        public CompareFunction DepthBufferFunction { get; set; }
        public bool StencilEnable { get; set; }
    }

    public class RasterizerState : GraphicsResource
    {
        public static readonly RasterizerState CullClockwise = new RasterizerState("RasterizerState.CullClockwise", CullMode.CullClockwiseFace);
        public static readonly RasterizerState CullCounterClockwise = new RasterizerState("RasterizerState.CullCounterClockwise", CullMode.CullCounterClockwiseFace);
        public static readonly RasterizerState CullNone = new RasterizerState("RasterizerState.CullNone", CullMode.None);

        public RasterizerState()
        {
            CullMode = CullMode.CullCounterClockwiseFace;
            FillMode = FillMode.Solid;
            MultiSampleAntiAlias = true;
        }

        RasterizerState(string name, CullMode cullMode) : this()
        {
            Name = name;
            CullMode = cullMode;
        }

        public CullMode CullMode { get; set; }
        public FillMode FillMode { get; set; }
        public bool MultiSampleAntiAlias { get; set; }
        public bool ScissorTestEnable { get; set; }
        public float DepthBias { get; set; }
        public float SlopeScaleDepthBias { get; set; }
    }

    public class SamplerState : GraphicsResource
    {
        public static readonly SamplerState LinearClamp = new SamplerState("SamplerState.LinearClamp", TextureFilter.Linear, TextureAddressMode.Clamp);
        public static readonly SamplerState LinearWrap = new SamplerState("SamplerState.LinearWrap", TextureFilter.Linear, TextureAddressMode.Wrap);
        public static readonly SamplerState PointClamp = new SamplerState("SamplerState.PointClamp", TextureFilter.Point, TextureAddressMode.Clamp);
        public static readonly SamplerState PointWrap = new SamplerState("SamplerState.PointWrap", TextureFilter.Point, TextureAddressMode.Wrap);
        public static readonly SamplerState AnisotropicClamp = new SamplerState("SamplerState.AnisotropicClamp", TextureFilter.Anisotropic, TextureAddressMode.Clamp);
        public static readonly SamplerState AnisotropicWrap = new SamplerState("SamplerState.AnisotropicWrap", TextureFilter.Anisotropic, TextureAddressMode.Wrap);

        public SamplerState()
        {
            Filter = TextureFilter.Linear;
            MaxAnisotropy = 4;
        }

        SamplerState(string name, TextureFilter filter, TextureAddressMode address) : this()
        {
            Name = name;
            Filter = filter;
            AddressU = address;
            AddressV = address;
            AddressW = address;
        }

        public TextureFilter Filter { get; set; }
        public TextureAddressMode AddressU { get; set; }
        public TextureAddressMode AddressV { get; set; }
        public TextureAddressMode AddressW { get; set; }
        public int MaxAnisotropy { get; set; }
    }
}
