/*
 * Particle system for the round sparks of an explosion. Every particle uses the same sprite-sheet
 * cell, with start values drawn from the emitter's ExplosionPartOptions. Per-frame events then
 * accelerate, move, turn, resize, recolour and fade each spark.
 */
using System;
using DPSF;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XEL;

namespace DPSF.ParticleSystems
{
    [Serializable]
    public class ExplosionRoundSparksPS : MESpriteTexCoordsPS<ExplosionPartOptions>
    {
        public ExplosionRoundSparksPS(Game game) : base(game)
        {
        }

        /// <summary>
        /// A single 120 by 120 cell at x 260, y 387 of the sheet, used for every spark.
        /// </summary>
        static readonly Rectangle _roundSparkTextureCoordinates = new Rectangle(0 + 260, 387, 120, 120); 
        public override void SetCameraPosition(Vector3 cameraPosition)
        {
            CameraPosition = cameraPosition;
        }
        public override void AutoInitialize(GraphicsDevice graphicsDevice,
            ContentManager contentManager, SpriteBatch spriteBatch)
        {
            InitializeSpriteParticleSystem(graphicsDevice, contentManager, 1000, 50000, "dpsf/Textures/Flame_smoke_spritesheet");
            Name = "ExplosionRoundSparksPS";

            LoadEvents();
        }
        /// <summary>
        /// With Radius 300 the start size is 60 to 150 and the end size 0.5 to 1.5 times that, so a
        /// spark can shrink or grow. The lifetime is 0.3 to 1 times Duration.
        /// </summary>
        public void InitializeParticleExplosion(SpriteTexCoordsParticle particle)
        {
            var ops = PHelp.SetUpParticle<ExplosionPartOptions>(this, particle);
            // When PHelp.EndOptionlessParticle returns true, none of the fields below are set.
            if (PHelp.EndOptionlessParticle(this, particle, ops)) return;

            particle.Lifetime = ops.Duration * Rand.Float(0.3f, 1f);
            particle.StartColor = Rand.Color(ops.Color, ops.Color2);
            particle.EndColor = Rand.Color(ops.Color, ops.Color2);
            // Unlike the fire and smoke, no start offset is drawn; the emitter position is added
            // to whatever Position the particle already holds.
            particle.Velocity = Rand.Float3Normal() * ops.Radius * Rand.Float(0f, 0.1f);
            particle.ExternalForce = Rand.Float3Normal() * ops.Radius * Rand.Float(0f, 0.1f);

            particle.Rotation = Rand.Angle();
            // The spin is a quarter of Rand.Angle(-1, 1).
            particle.RotationalVelocity = 0.25f * Rand.Angle(-1f, 1f);

            particle.StartSize = ops.Radius * Rand.Float(0.2f, 0.5f);
            particle.EndSize = particle.StartSize * Rand.Float(0.5f, 1.5f);
            particle.SetTextureCoordinates(_roundSparkTextureCoordinates);
            particle.Position += Emitter.PositionData.Position;
        }

        /// <summary>
        /// Round sparks drift out, pushed by their own force, turn, change size and colour, and
        /// fade.
        /// </summary>
        public void LoadEvents()
        {
            this.ParticleInitializationFunction = InitializeParticleExplosion;
            // Clearing first means a second LoadEvents call replaces the events instead of adding
            // them twice.
            this.ParticleEvents.RemoveAllEvents();
            // The force is added to velocity before the position event runs, so each frame's push
            // takes effect in the same frame.
            this.ParticleEvents.AddEveryTimeEvent((p, dt) => p.Velocity += p.ExternalForce * dt);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionUsingVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            // The transparency event gets order value 100, as in the fire-and-smoke system.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);
        }

        public override ParticleEmitter CreateEmitter(ExplosionPartOptions options)
        {
            return base.CreateEmitter(options);
        }
    }
}
