/*
 * Particle system for the fire-and-smoke part of an explosion. Each particle takes its start
 * values from the ExplosionPartOptions tied to its emitter, and per-frame events then push, move,
 * turn, grow and darken it. Particles are placed around the origin first and shifted to the
 * emitter's position as the last step of initialization.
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
    public class ExplosionFireSmokePS : MESpriteTexCoordsPS<ExplosionPartOptions>
    {
        public ExplosionFireSmokePS(Game game) : base(game)
        {
        }


        /// <summary>
        /// Four 128 by 128 cells forming a 2 by 2 block in the top-left of the sprite sheet; each
        /// particle picks one at random.
        /// </summary>
        static readonly Rectangle[] flameSmokeCoords = new Rectangle[] 
        { 
            new Rectangle(0, 0, 128, 128), 
            new Rectangle(128, 0, 128, 128), 
            new Rectangle(0, 128, 128, 128), 
            new Rectangle(128, 128, 128, 128) 
        };
        public override void SetCameraPosition(Vector3 cameraPosition)
        {
            CameraPosition = cameraPosition;
        }
        public override void AutoInitialize(GraphicsDevice graphicsDevice,
            ContentManager contentManager, SpriteBatch spriteBatch)
        {
            InitializeSpriteParticleSystem(graphicsDevice, contentManager, 1000, 50000, "dpsf/Textures/Flame_smoke_spritesheet");
            Name = "ExplosionFireSmokePS";

            LoadEvents();
        }
        /// <summary>
        /// Random values scale with ops.Radius and ops.Duration. With Radius 300 and Duration 0.8,
        /// the lifetime is 0.24 to 0.8 s and the end size 90 to 210, growing from a start size of
        /// 1.
        /// </summary>
        public void InitializeParticleExplosion(SpriteTexCoordsParticle particle)
        {
            var ops = PHelp.SetUpParticle<ExplosionPartOptions>(this, particle);
            // When PHelp.EndOptionlessParticle returns true, none of the fields below are set.
            if (PHelp.EndOptionlessParticle(this, particle, ops)) return;

            particle.Lifetime = ops.Duration * Rand.Float(0.3f, 1f);
            // The colour is picked between Color and Color2 and then moved by ColorHelp.Add with
            // an amount from -0.1 to 0.2. EndColor is black, so the colour event burns each puff
            // towards black.
            particle.Color = particle.StartColor = ColorHelp.Add(Rand.Color(ops.Color, ops.Color2), Rand.Float(-0.1f, 0.2f));
            particle.EndColor = Color.Black;
            particle.Position = Rand.Float3Normal() * ops.Radius * Rand.Float(0f, 0.15f);
            particle.Velocity = Rand.Float3Normal() * ops.Radius * Rand.Float(0f, 0.1f);
            particle.ExternalForce = Rand.Float3Normal() * ops.Radius * Rand.Float(0f, 0.1f);

            particle.Size = particle.StartSize = 1f;
            particle.EndSize = ops.Radius * Rand.Float(.3f, .7f);
            particle.Rotation = Rand.Angle();
            particle.RotationalVelocity = Rand.Angle(-0.5f, 0.5f);

            var coords = flameSmokeCoords[Rand.Index(flameSmokeCoords)];
            particle.SetTextureCoordinates(coords);

            // The emitter position is added last, so the random offset above is relative to it.
            particle.Position += Emitter.PositionData.Position;
            particle.Visible = true;
        }
        /// <summary>
        /// Holds StartColor for the first 20% of life, then lerps to EndColor over the remaining
        /// 80%. The factor 1 / 0.8 = 1.25 maps that span onto 0..1, so at normalized time 0.6 the
        /// amount is 0.4 × 1.25 = 0.5.
        /// </summary>
        protected void UpdateParticleFireSmokeColor(DefaultSprite3DBillboardTextureCoordinatesParticle particle, float elapsedTimeInSeconds)
        {
            float firstLerpPortion = 0.2f;
            if (particle.NormalizedElapsedTime < firstLerpPortion)
                particle.Color = particle.StartColor;
            else
            {
                float interpolationAmount =
                    (particle.NormalizedElapsedTime - firstLerpPortion) * (1f / (1f - firstLerpPortion));
                particle.Color = DPSFHelper.LerpColor(particle.StartColor, particle.EndColor, interpolationAmount);
            }
        }

        /// <summary>
        /// Grows from StartWidth to EndWidth over the first 20% of life, then holds EndWidth. Time
        /// × 5 maps 0..0.2 onto 0..1, so at 0.1 the size is halfway.
        /// </summary>
        protected void UpdateParticleFireSmokeSize(DefaultSprite3DBillboardTextureCoordinatesParticle particle, float elapsedTimeInSeconds)
        {
            if (particle.NormalizedElapsedTime < 0.2f)
                particle.Size = MathHelper.Lerp(particle.StartWidth, particle.EndWidth, particle.NormalizedElapsedTime * 5f);
            else
                particle.Size = particle.EndWidth;
        }

        /// <summary>
        /// Fire and smoke puffs drift out, pushed by their own force, grow quickly, turn, burn
        /// from their colour to black and fade.
        /// </summary>
        public void LoadEvents()
        {
            // RemoveAllEvents runs before the events are added, so calling LoadEvents again
            // replaces them instead of doubling them.
            this.ParticleInitializationFunction = InitializeParticleExplosion;
            this.ParticleEvents.RemoveAllEvents();
            // Velocity takes the force before the position event runs, so each frame's push is
            // used in that same frame's move.
            this.ParticleEvents.AddEveryTimeEvent((p, dt) => p.Velocity += p.ExternalForce * dt);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionUsingVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleFireSmokeSize);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleFireSmokeColor);
            // The transparency event is given an order value of 100, unlike the others.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut, 100);
        }

        public override ParticleEmitter CreateEmitter(ExplosionPartOptions options)
        {
            return base.CreateEmitter(options);
        }
    }
}
