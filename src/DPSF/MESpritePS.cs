using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using Yargis;
using XEL;

namespace DPSF
{
    /// <summary>
    /// Simple m-e sprite-based particle system built using the DPSF framework, drawn with additive blending.
    /// </summary>
    public abstract class MESpritePS<OptionType> : DPSFDefaultSprite3DBillboardParticleSystem<SpriteParticle, DefaultSpriteParticleVertex>, IDPSFParticleSystem, IMultipleEmitterPS, IReinitializablePS
        where OptionType : IEmitterOptions, new()
    {
        /// <summary>
        /// Contains the options used when adding new emitters to the system. The key is the emitter's ID, and the value is the associated options.
        /// </summary>
        public Dictionary<int, IEmitterOptions> Options { get; set; } = new Dictionary<int, IEmitterOptions>();

        /// <summary>
        /// Creates a default mesprite particle system for use.
        /// </summary>
        protected MESpritePS(Microsoft.Xna.Framework.Game cGame)
            : base(cGame)
        {
        }

        /// <summary>
        /// Additive blending is applied after the base defaults, so it replaces whatever blend
        /// state the base sets.
        /// </summary>
        protected override void InitializeRenderProperties()
        {
            base.InitializeRenderProperties();
            this.RenderProperties.BlendState = BlendState.Additive;
        }

        /// <summary>
        /// Reapplies render properties, including additive blending, after the graphics state has
        /// been rebuilt.
        /// </summary>
        public virtual void Reinitialize()
        {
            InitializeRenderProperties();
        }

        /// <summary>
        /// Create an emitter for this, with its relevant options.
        /// </summary>
        public virtual ParticleEmitter CreateEmitter(OptionType options)
        {
            // Builds the emitter through the shared helper so emitter setup stays the same across
            // system types.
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
        /// Defaults: 1000 particles preallocated, at most 20000, texture "magickparticle2D", no
        /// events. Override this to change them.
        /// </summary>
        protected virtual void Initialize()
        {
            PerformAutoInit(
                "SpriteParticle", "magickparticle2D", 1000, 20000, null);
        }

        /// <summary>
        /// Uses the Xel device and content rather than the ones passed to AutoInitialize. The
        /// texture name is put under "Particles/2D/", so "spark" loads "Particles/2D/spark".
        /// </summary>
        protected virtual void PerformAutoInit(string psName, string texture, int iNumberOfParticlesToAllocateMemoryFor, int iMaxNumberOfParticlesToAllow, Action loadEventsFuntion)
        {
            this.Name = psName;
            this.InitializeSpriteParticleSystem(Xel.Graphics.Device, Xel.Assets.Content, iNumberOfParticlesToAllocateMemoryFor, iMaxNumberOfParticlesToAllow, "Particles/2D/" + texture);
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
        /// The base runs first; Initialize then reinitializes the system with its own settings.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            base.AutoInitialize(cGraphicsDevice, cContentManager, cSpriteBatch);
            Initialize();
        }

        /// <summary>
        /// The type of options this system uses.
        /// </summary>
        public static IEmitterOptions OptionsType
        {
            get
            {
                OptionType ret;
                // A value-type OptionType returns its default; a reference type gets a new
                // instance.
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
        /// Returns fresh options each call for reference types, so callers can change them without
        /// affecting other emitters.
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
    }
}
