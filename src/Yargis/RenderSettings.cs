/*
 * Holds a blend, depth-stencil and rasterizer choice as enums and applies them to an XNA
 * GraphicsDevice. Four shared presets cover sprites, quads, primitives and models. The
 * constructors and the static ToEnum overloads turn XNA state objects into enum values, and
 * FromEnum turns them back. Update is the only place that writes the chosen states to a device.
 * Any state that has no matching enum value falls back to a fixed default in both directions.
 */
using Microsoft.Xna.Framework.Graphics;
using System.ComponentModel;

namespace Yargis
{
    #region RenderSettings
    [Newtonsoft.Json.JsonNoToString]
    public class RenderSettings
    {
        /// <summary>
        /// These presets are single shared instances with settable properties, so a change made
        /// through one is seen by every caller that uses it; take Copy first to get a separate
        /// instance.
        /// </summary>
        public static readonly RenderSettings Sprite = new RenderSettings(BlendState.AlphaBlend,
            DepthStencilState.None, null);
        public static readonly RenderSettings Quad = new RenderSettings(BlendState.AlphaBlend,
            DepthStencilState.DepthRead, RasterizerState.CullNone);
        public static readonly RenderSettings Primitive = new RenderSettings(BlendState.AlphaBlend,
            DepthStencilState.Default, RasterizerState.CullNone);
        public static readonly RenderSettings Model = new RenderSettings(BlendState.Opaque,
            DepthStencilState.Default, RasterizerState.CullClockwise);
            
        /// <summary>
        /// Only enum values are stored; the XNA state objects are built from them each time Update
        /// runs.
        /// </summary>
        private BlendStateEnum blend;
        private DepthStencilEnum depth;
        private RasterizerStateEnum raster;

        /// <summary>
        /// Leaves all three fields at their enum defaults.
        /// </summary>
        public RenderSettings()
        {
        }
        /// <summary>
        /// Stores the values as given, with no conversion or range check.
        /// </summary>
        public RenderSettings(BlendStateEnum bs, DepthStencilEnum dss, RasterizerStateEnum rs)
        {
            this.Blend = bs;
            this.Depth = dss;
            this.Raster = rs;
        }

        /// <summary>
        /// Each state goes through ToEnum, so anything unmatched becomes the fallback value. For
        /// example, Sprite passes a null rasterizer state, which matches neither case in ToEnum and
        /// so becomes RasterizerStateEnum.Default.
        /// </summary>
        public RenderSettings(BlendState bs, DepthStencilState dss, RasterizerState rs)
        {
            this.Blend = ToEnum(bs);
            this.Depth = ToEnum(dss);
            this.Raster = ToEnum(rs);
        }
        public BlendStateEnum Blend
        {
            get
            {
                return blend;
            }
            set
            {
                this.blend = value;
            }
        }
        // depth stencil get/set
        public DepthStencilEnum Depth
        {
            get
            {
                return depth;
            }
            set
            {
                depth = value;
            }
        }

        public RasterizerStateEnum Raster
        {
            get
            {
                return raster;
            }
            set
            {
                this.raster = value;
            }
        }

        [Browsable(false)]
        public RenderSettings Copy
        {
            get
            {
                return new RenderSettings(this.Blend, this.Depth, this.Raster);
            }
        }
        // update graphics device with stored state.
        public void Update(GraphicsDevice device)
        {
            device.BlendState = FromEnum(this.Blend);
            device.DepthStencilState = FromEnum(this.Depth);
            device.RasterizerState = FromEnum(this.Raster);
        }



        /// <summary>
        /// Matches by comparing against the three built-in states; any other blend state, or null,
        /// maps to Alpha.
        /// </summary>
        public static BlendStateEnum ToEnum(BlendState set) {
            if (set == BlendState.AlphaBlend)
                return BlendStateEnum.Alpha;
            else if (set == BlendState.Additive)
                return BlendStateEnum.Additive;
            else if (set == BlendState.Opaque)
                return BlendStateEnum.Opaque;
            else
                return BlendStateEnum.Alpha;
        }
        /// <summary>
        /// Any depth-stencil state other than the three built-in ones, or null, maps to None.
        /// </summary>
        public static DepthStencilEnum ToEnum(DepthStencilState set) {
            if (set == DepthStencilState.None)
                return DepthStencilEnum.None;
            else if (set == DepthStencilState.Default)
                return DepthStencilEnum.Default;
            else if (set == DepthStencilState.DepthRead)
                return DepthStencilEnum.DepthRead;
            else
                return DepthStencilEnum.None;
        }
        /// <summary>
        /// CullNone maps to NoCull; every state not matched as CullNone yields Default. For
        /// example, the CullClockwise passed for the Model preset ends up as Default.
        /// </summary>
        public static RasterizerStateEnum ToEnum(RasterizerState set)
        {
            if (set == new RasterizerState())
                return RasterizerStateEnum.Default;
            else if (set == RasterizerState.CullNone)
                return RasterizerStateEnum.NoCull;
            else
                return RasterizerStateEnum.Default;
        }
        /// <summary>
        /// An enum value outside the listed cases falls back to AlphaBlend, which mirrors the
        /// ToEnum fallback.
        /// </summary>
        public static BlendState FromEnum(BlendStateEnum set)
        {
            switch (set)
            {
                case BlendStateEnum.Alpha:
                    return BlendState.AlphaBlend;
                case BlendStateEnum.Additive:
                    return BlendState.Additive;
                case BlendStateEnum.Opaque:
                    return BlendState.Opaque;
                default:
                    return BlendState.AlphaBlend;
            }
        }
        /// <summary>
        /// An unlisted value falls back to DepthStencilState.None.
        /// </summary>
        public static DepthStencilState FromEnum(DepthStencilEnum set)
        {
            switch (set)
            {
                case DepthStencilEnum.None:
                    return DepthStencilState.None;
                case DepthStencilEnum.Default:
                    return DepthStencilState.Default;
                case DepthStencilEnum.DepthRead:
                    return DepthStencilState.DepthRead;
                default:
                    return DepthStencilState.None;
            }
        }
        /// <summary>
        /// Default and any unlisted value both return a newly constructed RasterizerState; only
        /// NoCull returns the shared CullNone instance.
        /// </summary>
        public static RasterizerState FromEnum(RasterizerStateEnum set) {
            switch (set) {
                case RasterizerStateEnum.Default:
                    return new RasterizerState();
                case RasterizerStateEnum.NoCull:
                    return RasterizerState.CullNone;
                default:
                    return new RasterizerState();
            }
        }
    }
    #endregion
}
