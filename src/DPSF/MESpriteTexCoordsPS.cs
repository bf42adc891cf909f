using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using Yargis;
using XEL;

namespace DPSF
{
    /// <summary>
    /// Simple m-e sprite-based particle system with texture coordinates, built using the DPSF framework and drawn with additive blending.
    /// </summary>
    public abstract class MESpriteTexCoordsPS<OptionType> : DPSFDefaultSprite3DBillboardTextureCoordinates<SpriteTexCoordsParticle, DefaultSpriteParticleVertex>, IDPSFParticleSystem, IMultipleEmitterPS, IReinitializablePS
        where OptionType : IEmitterOptions, new()
    {
        /// <summary>
        /// Contains the options used when adding new emitters to the system. The key is the emitter's ID, and the value is the associated options.
        /// </summary>
        public Dictionary<int, IEmitterOptions> Options { get; set; } = new Dictionary<int, IEmitterOptions>();

        /// <summary>
        /// Creates a default spritetexcoords particle system for use.
        /// </summary>
        protected MESpriteTexCoordsPS(Microsoft.Xna.Framework.Game cGame)
            : base(cGame)
        {
        }

        /// <summary>
        /// Additive blending replaces the base blend state.
        /// </summary>
        protected override void InitializeRenderProperties()
        {
            base.InitializeRenderProperties();
            this.RenderProperties.BlendState = BlendState.Additive;
        }

        /// <summary>
        /// Reapplies render properties, such as additive blending, after the graphics state has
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
        /// events.
        /// </summary>
        protected virtual void Initialize()
        {
            PerformAutoInit(
                "SpriteTexCoordsParticle", "magickparticle2D", 1000, 20000, null);
        }

        /// <summary>
        /// Loads from the Xel device and content rather than the arguments to AutoInitialize. The
        /// texture path gets the prefix "Particles/2D/".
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
        /// Initialize runs after the base, so its settings are the ones that stay in effect.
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
        /// Returns a new instance per call for reference-type options.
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
            // Throws InvalidCastException if the options are not OptionType.
            return CreateEffect((OptionType)options);
        }
    }
}
