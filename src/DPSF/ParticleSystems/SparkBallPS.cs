/*
 * Sparks for a plasma ball, read from the same PlasmaBallOptions as the other ball systems: each
 * spark starts near the ball's surface in a random direction, flies outward, shrinks and fades
 * within 0.4 s, and AfterUpdate calls UpdateMultipleLastLocations on every update.
 */
using System;
using Microsoft.Xna.Framework;
using XEL;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Short bright sparks that flash on the surface of a plasma ball and shoot outward; the sparks
    /// follow their emitter as it moves.
    /// </summary>
    [Serializable]
    public class SparkBallPS : MESpritePS<PlasmaBallOptions>
    {
        public SparkBallPS(Game cGame)
            : base(cGame)
        {
        }

        protected override void AfterUpdate(float fElapsedTimeInSeconds)
        {
            this.UpdateMultipleLastLocations();
        }

        protected override void Initialize()
        {
            PerformAutoInit("SparkBallPS", "magickparticle2D", LoadEvents);
        }

        public void LoadEvents()
        {
            this.ParticleInitializationFunction = InitializeSpark;
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(this.MoveParticle);
            this.ParticleEvents.AddEveryTimeEvent(this.KeepSteady);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);
        }

        public void InitializeSpark(SpriteParticle p)
        {
            PlasmaBallOptions ops = PHelp.SetUpParticle<PlasmaBallOptions>(this, p);
            if (PHelp.EndOptionlessParticle(this, p, ops))
                return;

            p.Lifetime = Rand.Float(0.1f, 0.4f);

            // Born on the ball's surface, thrown outward at up to one radius per second.
            Vector3 normal = Rand.Float3Normal();
            // Distance and speed both scale with Radius: with Radius 50 a spark starts 40 to 50
            // units from the centre and moves at 10 to 50 units per second along the same
            // direction.
            p.Position = normal * ops.Radius * Rand.Float(0.8f, 1f);
            p.Velocity = normal * ops.Radius * Rand.Float(0.2f, 1f);

            p.Rotation = Rand.Angle();
            p.StartSize = p.Size = ops.Radius * Rand.Float(0.05f, 0.2f);
            // A spark ends at a quarter of its start size, e.g. 8 shrinks to 2.
            p.EndSize = p.StartSize * 0.25f;

            p.StartColor = p.Color = Rand.Color(ops.MinColor, ops.MaxColor);
            // Start and end colours are drawn separately from MinColor..MaxColor, so a spark can
            // change colour as it fades.
            p.EndColor = Rand.Color(ops.MinColor, ops.MaxColor);

            PHelp.FinishInitializingEmitterFollowingParticle(this, p);
        }

        public override ParticleEmitter CreateEmitter(PlasmaBallOptions options)
        {
            ParticleEmitter e = base.CreateEmitter(options);
            // Fixed at 40 sparks per second whatever the options hold.
            e.ParticlesPerSecond = 40;
            return e;
        }
    }
}
