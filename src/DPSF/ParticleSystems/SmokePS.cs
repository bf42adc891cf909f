/*
 * Smoke puffs from several emitters, each with its own SmokePSOptions: Initialize hands LoadEvents
 * to PerformAutoInit, LoadEvents installs InitializeSmoke and the per-update events,
 * InitializeSmoke draws each puff's start values from its emitter's options, and CreateEmitter
 * takes the emission rate from the same options. SmokePSOptions holds those values with editor
 * descriptions and copies itself for a new emitter.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using XEL;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Smoke puffs left behind by each emitter: they drift with a random velocity, grow, turn and
    /// fade out where they were emitted.
    /// </summary>
    [Serializable]
    public class SmokePS : MESpritePS<SmokePSOptions>
    {
        public SmokePS(Game cGame)
            : base(cGame)
        {
        }

        protected override void Initialize()
        {
            PerformAutoInit("SmokePS", TextureManager.CloudSpriteName, 500, 10000, LoadEvents);
        }

        public void LoadEvents()
        {
            this.ParticleInitializationFunction = InitializeSmoke;
            // Clearing first means a second call to LoadEvents does not register every update
            // twice.
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionUsingVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut, 100);
        }

        public void InitializeSmoke(SpriteParticle p)
        {
            SmokePSOptions ops = PHelp.SetUpParticle<SmokePSOptions>(this, p);
            // When EndOptionlessParticle returns true the puff gets none of the values below.
            if (PHelp.EndOptionlessParticle(this, p, ops))
                return;

            p.Lifetime = Rand.Float(ops.LifetimeMin, ops.LifetimeMax);
            p.Position = Vector3.Zero;
            // Each axis is drawn on its own from VelocityMin..VelocityMax, so the drift direction
            // is random rather than fixed.
            p.Velocity = new Vector3(
                Rand.Float(ops.VelocityMin.X, ops.VelocityMax.X),
                Rand.Float(ops.VelocityMin.Y, ops.VelocityMax.Y),
                Rand.Float(ops.VelocityMin.Z, ops.VelocityMax.Z));
            p.Rotation = Rand.Angle();
            // Spin lies between -0.5 and 0.5, so puffs turn slowly in either direction.
            p.RotationalVelocity = Rand.Angle(-0.5f, 0.5f);

            // Puffs start at their drawn size and double while they fade.
            p.StartSize = p.Size = Rand.Float(ops.SizeMin, ops.SizeMax);
            p.EndSize = p.StartSize * 2;

            p.StartColor = p.Color = ops.Color;
            // Multiplying a Color by 0.5 halves every channel, alpha included, so the default gray
            // ends darker and about half as opaque as it starts.
            p.EndColor = ops.Color * 0.5f;

            PHelp.FinishInitializingEmitterOffsetParticle(this, p);
        }

        public override ParticleEmitter CreateEmitter(SmokePSOptions options)
        {
            ParticleEmitter e = base.CreateEmitter(options);
            // The int option becomes the emitter's rate, 50 per second with the defaults.
            e.ParticlesPerSecond = options.ParticlesPerSecond;
            return e;
        }
    }

    /// <summary>
    /// Options of one smoke emitter: rate, lifetime, drift velocity, puff size and colour.
    /// </summary>
    public class SmokePSOptions : EmitterOptionsLastLocTemplate
    {
        public SmokePSOptions()
        {
            Color = Color.Gray;
            LifetimeMin = 1;
            LifetimeMax = 2;
            // A single-value Vector3 sets all three axes, so the default drift box spans -5..5 on
            // X, Y and Z.
            VelocityMin = new Vector3(-5);
            VelocityMax = new Vector3(5);
            SizeMin = 10;
            SizeMax = 20;
            ParticlesPerSecond = 50;
        }

        [Description("Colour of the smoke.")]
        public Color Color { get; set; }

        [Description("Shortest life of a puff, in seconds.")]
        public float LifetimeMin { get; set; }

        [Description("Longest life of a puff, in seconds.")]
        public float LifetimeMax { get; set; }

        [Description("Smallest drift velocity of a puff.")]
        public Vector3 VelocityMin { get; set; }

        [Description("Largest drift velocity of a puff.")]
        public Vector3 VelocityMax { get; set; }

        [Description("Smallest start size of a puff.")]
        public float SizeMin { get; set; }

        [Description("Largest start size of a puff.")]
        public float SizeMax { get; set; }

        [Description("Number of puffs emitted per second.")]
        public int ParticlesPerSecond { get; set; }

        /// <summary>
        /// Copies every option plus the inherited LastLoc and Steadiness, so a new emitter starts
        /// like this one; Color and Vector3 are value types, so the two share nothing.
        /// </summary>
        public override IEmitterOptions Copy()
        {
            SmokePSOptions options = new SmokePSOptions();
            options.Color = this.Color;
            options.LifetimeMin = this.LifetimeMin;
            options.LifetimeMax = this.LifetimeMax;
            options.VelocityMin = this.VelocityMin;
            options.VelocityMax = this.VelocityMax;
            options.SizeMin = this.SizeMin;
            options.SizeMax = this.SizeMax;
            options.ParticlesPerSecond = this.ParticlesPerSecond;
            options.LastLoc = this.LastLoc;
            options.Steadiness = this.Steadiness;
            return options;
        }
    }
}
