/*
 * Emits a trail of ring-shaped textured quads behind a moving emitter. RingTrailPS hooks into DPSF
 * through PerformAutoInit, which receives LoadEvents. LoadEvents installs InitializeRing as the
 * per-particle setup, together with the per-frame events that move, size, colour and fade each
 * ring. InitializeRing reads the RingTrailPSOptions for the particle's emitter and derives ring
 * size, drift speed and lifetime from its Radius, Length and Duration. AfterUpdate runs the
 * last-location update after each base update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;
using CoreClasses;

namespace DPSF.ParticleSystems
{
    [Serializable]
    public class RingTrailPS : METexQuadPS<RingTrailPSOptions>
    {
        public RingTrailPS(Game game) : base(game) { }

        protected override void AfterUpdate(float fElapsedTimeInSeconds)
        {
            base.AfterUpdate(fElapsedTimeInSeconds);
            ParticleSystemExtensions.UpdateMultipleLastLocations(this);
        }

        protected override void Initialize()
        {
            PerformAutoInit("RingTrailPS", "ring", LoadEvents);
        }
        /// <summary>
        /// Size peaks at 20% of life: over the first fifth it eases from EndSize up to StartSize,
        /// then over the remaining 80% back down. Progress 0.1 gives t = 0.5, halfway up; progress
        /// 0.6 gives t = (0.6 - 0.2) / 0.8 = 0.5, halfway down. Both branches give StartSize at
        /// 0.2, so the size has no jump.
        /// </summary>
        public void UpdateRingSize(TexQuadParticle particle, float time)
        {
            float progress = particle.NormalizedElapsedTime;
            if (progress < 0.2f)
            {
                particle.Size = MathHelper.SmoothStep(particle.EndSize, particle.StartSize, progress / 0.2f);
            }
            else
            {
                particle.Size = MathHelper.SmoothStep(particle.StartSize, particle.EndSize, (progress - 0.2f) / (0.8f));
            }
            
        }
        public void InitializeRing(TexQuadParticle particle)
        {
            RingTrailPSOptions op = this.SetUpParticle<RingTrailPSOptions>(particle);
            // Returns early when EndOptionlessParticle reports true, leaving the remaining fields
            // unset.
            if (this.EndOptionlessParticle(particle, op)) return;

            // The upper bound is itself random, so StartSize / Radius lies between 0.25 and 1.3;
            // Radius 80 and a draw of 0.5 give 40.
            particle.StartSize = op.Radius * XEL.Rand.Float(0.25f, XEL.Rand.Float(0.3f, 1.3f));
            particle.EndSize = 1;
            particle.Normal = Vector3.Normalize(op.Normal + XEL.Rand.Float3Normal() * 0.1f);
            // Offsets the start along the ring's axis by up to a quarter of Radius, ±20 for Radius
            // 80.
            particle.Position = op.Radius * XEL.Rand.Float(-0.25f, 0.25f) * (-op.Normal);

            // Four times the relative ring size, from 1 to 5.2; StartSize 40 with Radius 80 gives
            // 2. Larger rings therefore move more slowly and live longer.
            float expansion = 4 *particle.StartSize / op.Radius;
            // With Radius 80, Length 10 and an expansion of 2, the ring moves at 400 along
            // -Normal, back along the trail.
            particle.Velocity = op.Radius * op.Length * (1 / expansion) * (-op.Normal);

            // Duration 2 and an expansion of 2 give a lifetime between 1.6 and 5.2.
            particle.Lifetime = op.Duration * expansion * XEL.Rand.Float(0.4f, 1.3f);
            particle.StartColor = XEL.Rand.Color(op.StartColor, op.EndColor);
            particle.EndColor = XEL.Rand.Color(op.StartColor, op.EndColor);
            this.FinishInitializingEmitterFollowingParticle(particle);
        }

        /// <summary>
        /// Rings move back along the trail while following the emitter, grow then shrink, change
        /// colour and fade.
        /// </summary>
        public void LoadEvents()
        {
            this.ParticleInitializationFunction = InitializeRing;
            // Events are cleared first, so calling LoadEvents again does not register each one
            // twice.
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionUsingVelocity);
            this.ParticleEvents.AddEveryTimeEvent(this.KeepSteady);
            this.ParticleEvents.AddEveryTimeEvent(UpdateRingSize);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            // The fade is the only event added with an execution order, 100.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);
        }

        public override ParticleEmitter CreateEmitter(RingTrailPSOptions options)
        {
            ParticleEmitter emitter = base.CreateEmitter(options);
            // Replaces the rate set by the base emitter with 16 rings per second.
            emitter.ParticlesPerSecond = 16;
            return emitter;
        }
    }

    public class RingTrailPSOptions : EmitterOptionsLastLocTemplate
    {
        Color _startColor, _endColor;
        float _radius, _duration, _length;
        Vector3 _normal;
        
        /// <summary>
        /// Defaults give green-to-cyan rings of radius 80 facing +X.
        /// </summary>
        public RingTrailPSOptions()
        {
            StartColor = Color.Green;
            EndColor = Color.Cyan;
            Radius = 80;
            Duration = 2; //How long to actually be on screen
            Normal = Vector3.Right;
            Length = 10;
            Steadiness = 0.95f;
        }

        /// <summary>
        /// Copies the inherited LastLoc and Steadiness as well as this class's own fields. All of
        /// these are value types, so the copy shares no state with the source.
        /// </summary>
        public RingTrailPSOptions(RingTrailPSOptions toCopy)
            : base(toCopy)
        {
            LastLoc = toCopy.LastLoc;
            Steadiness = toCopy.Steadiness;
            StartColor = toCopy.StartColor;
            EndColor = toCopy.EndColor;
            Radius = toCopy.Radius;
            Duration = toCopy.Duration;
            Normal = toCopy.Normal;
            Length = toCopy.Length;
        }

        public Color StartColor
        {
            get { return _startColor; }
            set { _startColor = value; }
        }
        public Color EndColor
        {
            get { return _endColor; }
            set { _endColor = value; }
        }

        public float Radius
        {
            get { return _radius; }
            set { _radius = value; }
        }
        public float Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        public float Length
        {
            get { return _length; }
            set { _length = value; }
        }

        public Vector3 Normal
        {
            get { return _normal; }
            set { _normal = value; }
        }


        /// <summary>
        /// Uses the copy constructor, so the result is a RingTrailPSOptions carrying every field
        /// set there.
        /// </summary>
        public override IEmitterOptions Copy()
        {
            return new RingTrailPSOptions(this);
        }
    }
}
