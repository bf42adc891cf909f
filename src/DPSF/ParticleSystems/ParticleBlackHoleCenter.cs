/*
 * Defines the settings for a black hole's centre and a billboard sprite system that spawns dark
 * sprites there. Each emitter the system creates becomes its current Emitter and has its options
 * registered under the emitter's ID. A start angle advancing at 2π rad per second gives each new
 * sprite a different starting rotation. Sprites then turn the other way, shrink from a size based
 * on the radius down to 1, move toward black and fade over three seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XEL;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace DPSF.ParticleSystems
{
    public class BlackHoleOptions : EmitterOptionsLastLocTemplate
    {
        private Color startColor = Color.Green;
        public Color StartColor { get { return startColor; } set { startColor = value; } }

        private Color endColor = Color.Cyan;
        public Color EndColor { get { return endColor; } set { endColor = value; } }

        private float radius = 80f;
        public float Radius { get { return radius; } set { radius = value; } }

        private float life = 1.0f;
        public float Life { get { return life; } set { life = value; } }

        public BlackHoleOptions()
        {
            Steadiness = 0.9f;
        }

        public override IEmitterOptions Copy()
        {
            BlackHoleOptions o = new BlackHoleOptions();

            o.StartColor = StartColor;
            o.EndColor = EndColor;
            o.Radius = Radius;
            o.Life = Life;

            o.LastLoc = LastLoc;
            o.Steadiness = Steadiness;

            return o;
        }
    }

    //  Class, extended from the base particle system class, 
    //  that defines the sprite particle system for a black hole's center
    [Serializable()]
    public partial class BlackHoleCenterPS : DPSFDefaultSprite3DBillboardParticleSystem<SpriteParticle, DefaultSpriteParticleVertex>, IDPSFParticleSystem, IMultipleEmitterPS, IReinitializablePS
    {
        #region "Class variables"

        /// <summary>
        /// Advanced in AfterUpdate and copied into each new particle's rotation.
        /// </summary>
        private float startAngle;
        private Vector3 prevLoc = Vector3.Zero;

        public float steadiness = 0.8f;

        #endregion
        private Dictionary<int, IEmitterOptions> _options = new Dictionary<int, IEmitterOptions>();

        /// <summary>
        /// Returns a new instance on every read.
        /// </summary>
        public static IEmitterOptions OptionsType { get { return new BlackHoleOptions(); } }
        /// <summary>
        /// Keyed by emitter ID; GetOptions in ParticleSystemExtensions locks this dictionary while
        /// reading it.
        /// </summary>
        public Dictionary<int, IEmitterOptions> Options { get { return _options; } set { _options = value; } }

        #region "Constructor"

        //  Class Constructor
        public BlackHoleCenterPS(Microsoft.Xna.Framework.Game cGame)
            : base(cGame) { }

        #endregion
        #region "Initialization Methods"

        protected override void InitializeRenderProperties()
        {
            base.InitializeRenderProperties();
            // Set after the base call so alpha blending replaces the base render default.
            base.RenderProperties.BlendState = BlendState.AlphaBlend;
        }

        public void Reinitialize()
        {
            // Re-runs the render setup, which applies the alpha blend state again.
            InitializeRenderProperties();
        }

        #endregion
        #region "Update, Draw, & Render Methods"

        protected override void AfterUpdate(float fElapsedTimeInSeconds)
        {
            //  Update the start angle
            this.startAngle += (MathHelper.Pi) * fElapsedTimeInSeconds * 2;
        }

        protected override void AfterDraw()
        {

        }
        #endregion
        #region "Destroy Particle System Methods"
        protected override void AfterDestroy()
        {
        }

        #endregion

        #region "Initialize AutoInitialize and associated methods"

        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {

            //  Start the initialization process
            base.InitializeSpriteParticleSystem(cGraphicsDevice, cContentManager, 1000, 2000, "Particle 5");

            this.Name = "ScalingSprite";

            // Installs the initializer and per-particle events after the base setup.
            LoadBoltEvents();
        }

        //  This function initializes the particle
        public void InitializeParticleTrail(SpriteParticle p)
        {
            BlackHoleOptions options = PHelp.SetUpParticle<BlackHoleOptions>(this, p);

            if (PHelp.EndOptionlessParticle(this, p, options))
                return;

            // Once a particle spawns, the current Emitter runs at 8 particles per second instead
            // of the 20 set in CreateEmitter.
            this.Emitter.ParticlesPerSecond = 8;

            p.Rotation = this.startAngle;
            // A negative rate turns the sprite against the direction in which startAngle advances.
            p.RotationalVelocity = -2;

            // With the default radius of 80 the start size is between 10 and 20.
            p.StartSize = options.Radius / XEL.Rand.Float(4.0f, 8.0f);
            p.EndSize = 1.0f;

            p.Lifetime = 3.00f;

            // Writes the chosen colours back into the shared options, so every particle rerolls
            // them and the stored values are overwritten.
            options.StartColor = XEL.Rand.Color(Color.Black, Color.Indigo.Average(Color.Black));
            options.EndColor = Color.Black;

            p.StartColor = options.StartColor;
            p.EndColor = options.EndColor;

            p.Visible = true;

            // Offsets the particle's current position by the emitter's position.
            p.Position = p.Position + Emitter.PositionData.Position;
        }

        /// <summary>
        /// Dark sprites at the centre turn against the start angle, shrink and darken.
        /// </summary>
        public void LoadBoltEvents()
        {
            this.ParticleInitializationFunction = InitializeParticleTrail;
            this.ParticleEvents.RemoveAllEvents();
            // The name binds to this class's KeepSteady, since C# prefers an instance method over
            // an extension method with the same name.
            this.ParticleEvents.AddEveryTimeEvent(KeepSteady);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);
        }

        public void KeepSteady(DPSFDefaultBaseParticle cParticle, float time)
        {
        }

        public Yargis.ParticleEffect CreateEffect(BlackHoleOptions options)
        {
            // Wraps a newly created emitter together with this system in one effect.
            return new Yargis.ParticleEffect(this, CreateEmitter(options));
        }

        public ParticleEmitter CreateEmitter(BlackHoleOptions options)
        {
            // The new emitter replaces the system's current Emitter, and its options are stored
            // under its ID; Dictionary.Add throws if that ID already has an entry.
            ParticleEmitter e = new ParticleEmitter();
            e.ParticlesPerSecond = 20;

            Emitter = e;

            Options.Add(e.ID, options);

            return e;
        }

        public ParticleEmitter CreateEmitter(IEmitterOptions options)
        {
            // The `as` cast yields null for options of any other type, and that null is what gets
            // registered.
            return CreateEmitter(options as BlackHoleOptions);
        }

        public Yargis.ParticleEffect CreateEffect(IEmitterOptions options)
        {
            return CreateEffect(options as BlackHoleOptions);
        }

        #endregion
    }
}
