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

    public class BlendState : GraphicsResource
    {
        /// <summary>
        /// These shared states stay writable here, so setting a property on one changes it for
        /// every caller that uses it, whereas XNA throws InvalidOperationException when a property
        /// of a predefined state object is set.
        /// </summary>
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
            AlphaBlendFunction = BlendFunction.Add;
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
        public Blend AlphaSourceBlend { get; set; }
        public Blend AlphaDestinationBlend { get; set; }
        public BlendFunction AlphaBlendFunction { get; set; }
    }

    public class DepthStencilState : GraphicsResource
    {
        /// <summary>
        /// As with BlendState, these predefined states accept property changes, which XNA does not
        /// allow.
        /// </summary>
        public static readonly DepthStencilState Default = new DepthStencilState("DepthStencilState.Default", true, true);
        public static readonly DepthStencilState DepthRead = new DepthStencilState("DepthStencilState.DepthRead", true, false);
        public static readonly DepthStencilState None = new DepthStencilState("DepthStencilState.None", false, false);

        public DepthStencilState()
        {
            DepthBufferEnable = true;
            DepthBufferWriteEnable = true;
        }

        DepthStencilState(string name, bool enable, bool write) : this()
        {
            Name = name;
            DepthBufferEnable = enable;
            DepthBufferWriteEnable = write;
        }

        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
    }

    public class RasterizerState : GraphicsResource
    {
        /// <summary>
        /// These, too, can be modified here but not in XNA.
        /// </summary>
        public static readonly RasterizerState CullClockwise = new RasterizerState("RasterizerState.CullClockwise", CullMode.CullClockwiseFace);
        public static readonly RasterizerState CullCounterClockwise = new RasterizerState("RasterizerState.CullCounterClockwise", CullMode.CullCounterClockwiseFace);
        public static readonly RasterizerState CullNone = new RasterizerState("RasterizerState.CullNone", CullMode.None);

        public RasterizerState()
        {
            CullMode = CullMode.CullCounterClockwiseFace;
        }

        RasterizerState(string name, CullMode cullMode) : this()
        {
            Name = name;
            CullMode = cullMode;
        }

        public CullMode CullMode { get; set; }
    }

    /// <summary>Sampler states are told apart by name only: the stand-in samples nothing.</summary>
    public class SamplerState : GraphicsResource
    {
        public static readonly SamplerState LinearClamp = new SamplerState { Name = "SamplerState.LinearClamp" };
        public static readonly SamplerState LinearWrap = new SamplerState { Name = "SamplerState.LinearWrap" };
    }
}
