/*
 * Rings for a plasma ball from PlasmaBallOptions: Initialize hands LoadEvents to PerformAutoInit
 * with the "ring" texture, each ring gets a random facing and spin, sizes relative to Radius and a
 * colour pair, and AfterUpdate runs the base update before UpdateMultipleLastLocations.
 */
using System;
using Microsoft.Xna.Framework;
using XEL;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Rings around a plasma ball: each ring is a quad at the ball's centre with a random tilt that
    /// keeps turning, growing to the ball's size and fading; the rings follow their emitter.
    /// </summary>
    [Serializable]
    public class SpinningRingsPS : METexQuadPS<PlasmaBallOptions>
    {
        public SpinningRingsPS(Game game)
            : base(game)
        {
        }

        protected override void AfterUpdate(float fElapsedTimeInSeconds)
        {
            base.AfterUpdate(fElapsedTimeInSeconds);
            this.UpdateMultipleLastLocations();
        }

        protected override void Initialize()
        {
            PerformAutoInit("SpinningRingsPS", "ring", LoadEvents);
        }

        public void LoadEvents()
        {
            this.ParticleInitializationFunction = InitializeRing;
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(this.KeepSteady);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);
        }

        public void InitializeRing(TexQuadParticle p)
        {
            PlasmaBallOptions ops = this.SetUpParticle<PlasmaBallOptions>(p);
            if (this.EndOptionlessParticle(p, ops))
                return;

            p.Lifetime = Rand.Float(0.5f, 1.2f);
            p.Position = Vector3.Zero;

            // Facing and spin axis are drawn independently, and the spin is scaled by a random
            // factor of 1 to 3.
            p.Normal = Rand.Float3Normal();
            p.RotationalVelocity = Rand.Float3Normal() * Rand.Float(1f, 3f);

            p.StartSize = p.Size = ops.Radius * Rand.Float(1.2f, 2f);
            // Start and end ranges overlap: with Radius 50 a ring starts at 60 to 100 and ends at
            // 90 to 120, so most rings grow, but one drawn near the top start and bottom end can
            // shrink slightly.
            p.EndSize = ops.Radius * Rand.Float(1.8f, 2.4f);

            p.StartColor = p.Color = Rand.Color(ops.MinColor, ops.MaxColor);
            p.EndColor = Rand.Color(ops.MinColor, ops.MaxColor);

            this.FinishInitializingEmitterFollowingParticle(p);
        }

        public override ParticleEmitter CreateEmitter(PlasmaBallOptions options)
        {
            ParticleEmitter e = base.CreateEmitter(options);
            // Only 6 rings per second, fixed regardless of the options.
            e.ParticlesPerSecond = 6;
            return e;
        }
    }
}
