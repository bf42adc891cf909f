using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using Yargis;
using XEL;

namespace DPSF
{
    /// <summary>
    /// Simple m-e textured-quad particle system with texture coordinates, built using the DPSF framework and drawn with additive blending and no culling.
    /// </summary>
    public abstract partial class METexQuadTexCoordsPS<OptionType> : DPSFDefaultTexturedQuadTextureCoordinatesParticleSystem<TexQuadTexCoordsParticle, DefaultTexturedQuadParticleVertex>, IDPSFParticleSystem, IMultipleEmitterPS
        where OptionType : IEmitterOptions, new()
    {
        /// <summary>
        /// Contains the options used when adding new emitters to the system. The key is the emitter's ID, and the value is the associated options.
        /// </summary>
        public Dictionary<int, IEmitterOptions> Options { get; set; } = new Dictionary<int, IEmitterOptions>();

        /// <summary>
        /// Creates a default texturedquadtexcoords particle system for use.
        /// </summary>
        protected METexQuadTexCoordsPS(Microsoft.Xna.Framework.Game cGame)
            : base(cGame)
        {
        }

        /// <summary>
        /// Additive blending and no culling, so quads show from both sides. The cull mode is set on
        /// a copy of the rasterizer state in RenderProperties, so the shared state is left as it is.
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
        /// Uses the Xel device and content; the texture name is put under "Particles/2D/", and the
        /// events function, if any, runs last.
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
        /// Passes 1000 preallocated and 20000 maximum to the five-argument PerformAutoInit.
        /// </summary>
        protected virtual void PerformAutoInit(string psName, string texture, Action loadEventsFuntion)
        {
            PerformAutoInit(psName, texture, 1000, 20000, loadEventsFuntion);
        }

        /// <summary>
        /// Initialize runs after the base, so its settings are the ones that stay in effect.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            base.AutoInitialize(cGraphicsDevice, cContentManager, cSpriteBatch);
            Initialize();
        }
    }
}
