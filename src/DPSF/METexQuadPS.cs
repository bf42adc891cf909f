using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using Yargis;
using XEL;

namespace DPSF
{
    /// <summary>
    /// Simple textured-quad particle system built using the DPSF framework, drawn with additive blending and no culling.
    /// </summary>
    public abstract class METexQuadPS<OptionType> : DPSFDefaultTexturedQuadParticleSystem<TexQuadParticle, DefaultTexturedQuadParticleVertex>, IDPSFParticleSystem, IMultipleEmitterPS
        where OptionType : IEmitterOptions, new()
    {
        /// <summary>
        /// Contains the options used when adding new emitters to the system. The key is the emitter's ID, and the value is the associated options.
        /// </summary>
        public Dictionary<int, IEmitterOptions> Options { get; set; } = new Dictionary<int, IEmitterOptions>();

        /// <summary>
        /// Creates a default textured-quad particle system for use.
        /// </summary>
        protected METexQuadPS(Microsoft.Xna.Framework.Game cGame)
            : base(cGame)
        {
        }

        /// <summary>
        /// Culling is turned off so quads show from both sides. The rasterizer state is cloned and
        /// then changed, so the shared state object it came from keeps its cull mode.
        /// </summary>
        protected override void InitializeRenderProperties()
        {
            base.InitializeRenderProperties();
            this.RenderProperties.BlendState = BlendState.Additive;
            RasterizerState r = DPSFHelper.CloneRasterizerState(this.RenderProperties.RasterizerState);
            r.CullMode = CullMode.None;
            this.RenderProperties.RasterizerState = r;
        }

        /// <summary>
        /// Rebuilds blend and rasterizer state after the graphics state has been rebuilt.
        /// </summary>
        public void Reinitialize()
        {
            InitializeRenderProperties();
        }

        /// <summary>
        /// Create an emitter for this, with its relevant options.
        /// </summary>
        public virtual ParticleEmitter CreateEmitter(OptionType options)
        {
            // Uses the shared helper to set up the emitter.
            return PHelp.DefaultSetUpEmitter(this, options);
        }

        /// <summary>
        /// Create a new effect for this system from type.
        /// </summary>
        public virtual ParticleEffect CreateEffect(OptionType options)
        {
            return new ParticleEffect(this, CreateEmitter(options));
        }

        /// <summary>
        /// The type of options this system uses.
        /// </summary>
        public static IEmitterOptions OptionsType
        {
            get
            {
                OptionType ret;
                // A value type returns its default; a reference type gets a new instance.
                if (default(OptionType) != null)
                {
                    ret = default(OptionType);
                }
                else
                {
                    ret = new OptionType();
                }
                return ret;
            }
        }
        /// <summary>
        /// Gives each caller its own options instance when OptionType is a reference type.
        /// </summary>
        public IEmitterOptions GetNewOptions()
        {
            OptionType ret;
            if (default(OptionType) != null)
            {
                ret = default(OptionType);
            }
            else
            {
                ret = new OptionType();
            }
            return ret;
        }

        /// <summary>
        /// Create an emitter for this, with its relevant options.
        /// </summary>
        public virtual ParticleEmitter CreateEmitter(IEmitterOptions options)
        {
            // Throws InvalidCastException if the options are not OptionType.
            return CreateEmitter((OptionType)options);
        }

        public virtual ParticleEffect CreateEffect(IEmitterOptions options)
        {
            return CreateEffect((OptionType)options);
        }

        /// <summary>
        /// You may wish to override this in order to modify an autoinit.
        /// </summary>
        protected virtual void Initialize()
        {
            // Defaults: 1000 particles preallocated, at most 20000, texture "magickparticle2D", no
            // events.
            PerformAutoInit(
                "TexQuadParticle", "magickparticle2D", 1000, 20000, null);
        }

        /// <summary>
        /// UpdateVertexProperties is passed as the vertex update function. The device and content
        /// come from Xel, and the texture path gets the prefix "Particles/2D/".
        /// </summary>
        protected virtual void PerformAutoInit(string psName, string texture, int iNumberOfParticlesToAllocateMemoryFor, int iMaxNumberOfParticlesToAllow, Action loadEventsFuntion)
        {
            this.Name = psName;
            this.InitializeTexturedQuadParticleSystem(Xel.Graphics.Device, Xel.Assets.Content, iNumberOfParticlesToAllocateMemoryFor,
                iMaxNumberOfParticlesToAllow, UpdateVertexProperties, "Particles/2D/" + texture);
            if (loadEventsFuntion != null)
                loadEventsFuntion();
        }

        /// <summary>
        /// Same as the full overload with 1000 preallocated particles and a maximum of 20000.
        /// </summary>
        protected virtual void PerformAutoInit(string psName, string texture, Action loadEventsFuntion)
        {
            PerformAutoInit(psName, texture, 1000, 20000, loadEventsFuntion);
        }

        /// <summary>
        /// The base initializes first, then Initialize applies this system's own settings.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            base.AutoInitialize(cGraphicsDevice, cContentManager, cSpriteBatch);
            Initialize();
        }
    }
}
