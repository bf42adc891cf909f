using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Particle system that places particles in rings on a sphere.
    /// One or many emitters can be used, and each emitter
    /// has its own options (colors, radius, number of rings,
    /// and rate that particles appear).
    /// 
    /// Call Update each frame and Render to render them.
    /// </summary>
    [Serializable]
    public partial class SwirlBallPS : DPSFDefaultSprite3DBillboardParticleSystem<
        SwirlBallParticle, DefaultSpriteParticleVertex>
        , IDPSFParticleSystem, IMultipleEmitterPS, IReinitializablePS
    {
        public SwirlBallPS(Game cGame) : base(cGame) { }

        public static IEmitterOptions OptionsType
        {
            get
            {
                return new SwirlBallOptions();
            }
        }

        Dictionary<int, IEmitterOptions> _options = new Dictionary<int, IEmitterOptions>();
        public Dictionary<int, IEmitterOptions> Options 
        {
            get { return _options; } 
            set { _options = value; } 
        }

        protected override void AfterUpdate(float fElapsedTimeInSeconds)
        {
            // Each emitter's options are looked up by its ID, so every emitter must have been
            // registered through CreateEmitter; a missing ID throws KeyNotFoundException, and a
            // cast to anything other than SwirlBallOptions gives null.
            for (int i = 0; i < Emitters.Count; i++)
            {
                (Options[Emitters.IDs[i]] as SwirlBallOptions).UpdateAngles(fElapsedTimeInSeconds);
            }
        }

        // Initialize this Particle System (Create the Particles, etc.) automatically
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            this.InitializeSpriteParticleSystem(cGraphicsDevice, cContentManager, 1000, 50000, "Spark2");
            InitializeParticleProperties();
        }

        public void Reinitialize()
        {
            this.InitializeRenderProperties();
        }

        /// <summary>
        /// Particles ride along their ring on the sphere around their emitter, shrinking and
        /// fading.
        /// </summary>
        public void InitializeParticleProperties()
        {
            this.ParticleInitializationFunction = InitializeParticleBall;
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(MoveParticleAlongSphere);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);
        }

        public void InitializeParticleBall(SwirlBallParticle p)
        {
            // When the current emitter has no options, the particle is finished here and none of
            // the ring fields below are set.
            var op = PHelp.SetUpParticle<SwirlBallOptions>(this, p);
            if (PHelp.EndOptionlessParticle(this, p, op)) return;

            // A lifetime of 0.4 to 0.9 seconds keeps the rings short and constantly refreshed.
            p.Lifetime = XEL.Rand.Float(0.4f, 0.9f);
            // The start size is 40% to 80% of the sphere radius, so a radius of 10 gives sprites
            // of 4 to 8 that shrink to 1.
            p.StartSize = op.Radius * XEL.Rand.Float(0.4f, 0.8f); p.EndSize = 1f;

            p.Num = op.Num;
            var angle = op.AngleBetweenParticles;
            var cRing = op.CRing;
            // Pitch and Yaw are indexed by the current ring, so both arrays need at least NumRings
            // entries.
            p.Pitch = op.Pitch[cRing];
            p.Yaw = op.Yaw[cRing];

            // Pos keeps the offset on the sphere relative to the emitter, so later moves can
            // rebuild the world position from it.
            p.Pos = DPSFHelper.PointOnSphere(p.Yaw, p.Pitch, op.Radius);
            p.Position = p.Pos + Emitter.PositionData.Position; // Local to world coordinates
            // Each RGB channel is shifted by its own random amount in [-ColorVariance,
            // ColorVariance], giving a single ring slightly uneven tints.
            p.Color = XEL.ColorHelp.Add(
                op.RingColor[cRing],
                XEL.Rand.Float(-op.ColorVariance, op.ColorVariance),
                XEL.Rand.Float(-op.ColorVariance, op.ColorVariance),
                XEL.Rand.Float(-op.ColorVariance, op.ColorVariance)
                );

            p.RingNum = cRing;

            // Successive particles cycle through the rings, for example 0, 1, 2, 0 with three
            // rings, so every ring gets an equal share.
            op.CRing += 1;
            if (op.CRing >= op.NumRings) op.CRing = 0; 
        }

        /// <summary>
        /// This function gets called after a particle's position is updated with its velocity
        /// </summary>
        protected void UpdateParticlePositionAccordingToEmitter(SwirlBallParticle cParticle, float fElapsedTimeInSeconds)
        {
            // Transform the particle offset
            cParticle.Position = Vector3.Transform(cParticle.Pos, Emitter.OrientationData.Orientation);

            // Translate the particle with emitter position
            cParticle.Position += Emitter.PositionData.Position;
        }

        protected void MoveParticleAlongSphere(SwirlBallParticle p, float time)
        {
            // The `as` cast yields null for options of any other type, and the null check below
            // only tests p.Options itself.
            var op = p.Options as SwirlBallOptions;

            // If this particle doesn't have options, 
            // then it has no t, yaw, pitch, etc.
            if (p.Options == null) 
            {
                return;
            }

            // Yaw and pitch both advance by the elapsed seconds, so a particle moves one radian
            // per second on each angle.
            p.Yaw += time; 
            p.Pitch += time;

            p.Pos = DPSFHelper.PointOnSphere(p.Yaw, p.Pitch, op.Radius);
            // This uses the particle's own emitter position, so a ball follows its emitter even
            // when several emitters share this system.
            p.Position = p.Pos + p.Emitter.PositionData.Position; // Local to world coordinates
        }

        #region One particle for each ring, quads
        public Yargis.ParticleEffect CreateEffect(SwirlBallOptions options)
        {
            return new Yargis.ParticleEffect(this, CreateEmitter(options));
        }

        public ParticleEmitter CreateEmitter(SwirlBallOptions options)
        {
            var emitter = new ParticleEmitter();

            emitter.ParticlesPerSecond = options.ParticlesPerSecond;
            // The new emitter becomes the current Emitter as well as being registered, so later
            // emission and updates apply to it.
            Emitter = emitter;
            // Dictionary.Add throws if an emitter with the same ID has already been registered.
            Options.Add(emitter.ID, options);
            return emitter;
        }

        public ParticleEmitter CreateEmitter(IEmitterOptions options)
        {
            return this.CreateEmitter(options as SwirlBallOptions);
        }

        public Yargis.ParticleEffect CreateEffect(IEmitterOptions options)
        {
            return this.CreateEffect(options as SwirlBallOptions);
        }
        #endregion
    }

    /// <summary>
    /// Holds start/end radius, yaw and pitch for a swirl particle, together with a Mode value.
    /// </summary>
    public class SwirlParticle : DefaultSprite3DBillboardParticle
    {
        public float StartRadius, EndRadius;
        public float StartYaw, EndYaw;
        public float StartPitch, EndPitch;
        public int Mode;
    }
}
