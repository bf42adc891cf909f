/*
 * Particle system for the flash part of an explosion. Its emitters do not emit on their own, so
 * particles appear only when Explode triggers a burst through the part options. Each particle
 * takes its lifetime, colours and size from those options. It then swells and shrinks, brightening
 * and dimming, along one shared in-and-out curve. The Explode overloads build the options from
 * plain numbers, with Red and Yellow as the default colours.
 */
using System;
using System.Linq;
using DPSF;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XEL;

namespace DPSF.ParticleSystems
{
    [Serializable]
    public class ExplosionFlashPS : MESpriteTexCoordsPS<ExplosionPartOptions>
    {
        public ExplosionFlashPS(Game game) : base(game)
        {
        }
#pragma warning disable 169


        /// <summary>
        /// Four 128 by 128 cells in a 2 by 2 block starting at x 256, on the same sheet the
        /// fire-and-smoke system loads.
        /// </summary>
        static readonly Rectangle[] flashCoords = new Rectangle[] { new Rectangle(256, 0, 128, 128), new Rectangle(384, 0, 128, 128), 
                                                                new Rectangle(256, 128, 128, 128), new Rectangle(384, 128, 128, 128)};
#pragma warning restore 169
        public override void SetCameraPosition(Vector3 cameraPosition)
        {
            CameraPosition = cameraPosition;
        }
        public override void AutoInitialize(GraphicsDevice graphicsDevice, 
            ContentManager contentManager, SpriteBatch spriteBatch)
        {
            InitializeSpriteParticleSystem(graphicsDevice, contentManager, 1000, 50000, "dpsf/Textures/Flame_smoke_spritesheet");
            Name = "ExplosionFlashPS";

            LoadEvents();
        }

        /// <summary>
        /// With Duration 0.8 the lifetime is 0.16 to 0.48 s, shorter than the fire and smoke. With
        /// Radius 300 the end size the curve heads for is 120 to 300, starting from 1.
        /// </summary>
        public void InitializeParticleExplosion(SpriteTexCoordsParticle particle)
        {
            var ops = PHelp.SetUpParticle<ExplosionPartOptions>(this, particle);
            if (PHelp.EndOptionlessParticle(this, particle, ops)) return;

            particle.Lifetime = ops.Duration * Rand.Float(0.2f, 0.6f);
            particle.StartColor = Rand.Color(ops.Color, ops.Color2);
            // EndColor is a second pick between the two colours, lifted by ColorHelp.Add with 0 to
            // 0.5; it is the colour the curve turns towards.
            particle.EndColor = ColorHelp.Add(Rand.Color(ops.Color, ops.Color2), Rand.Float(0, 0.5f));
            particle.Position = Rand.Float3Normal() * ops.Radius * Rand.Float(0f, 0.2f);

            particle.Rotation = Rand.Angle();
            particle.RotationalVelocity = Rand.Angle(-0.2f, 0.2f);

            var coords = flashCoords[Rand.Index(flashCoords)];
            particle.SetTextureCoordinates(coords);

            particle.Size = particle.StartSize = 1f;
            particle.EndSize = ops.Radius * Rand.Float(0.4f, 1f);

            // The emitter position is added last, so the random offset above is relative to it.
            particle.Position += Emitter.PositionData.Position;
        }


        /// <summary>
        /// Size and colour follow the same curve, which rises to the end value and comes back, so
        /// the flash swells and then shrinks.
        /// </summary>
        /// <summary>
        /// Flashes grow and shrink back, and brighten and dim, over their short life.
        /// </summary>
        public void LoadEvents()
        {
            this.ParticleInitializationFunction = InitializeParticleExplosion;
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleFlashSize);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleFlashColor);
        }

        /// <summary>
        /// Both update events use the same interpolation amount from normalized time, so size and
        /// colour move in step.
        /// </summary>
        protected void UpdateParticleFlashSize(SpriteTexCoordsParticle particle, float elapsedTimeInSeconds)
        {
            particle.Size = MathHelper.Lerp(particle.StartSize, particle.EndSize,
                DPSFHelper.InterpolationAmountForEqualLerpInAndLerpOut(particle.NormalizedElapsedTime));
        }
        protected void UpdateParticleFlashColor(SpriteTexCoordsParticle particle, float elapsedTimeInSeconds)
        {
            particle.Color = Color.Lerp(particle.StartColor, particle.EndColor,
                DPSFHelper.InterpolationAmountForEqualLerpInAndLerpOut(particle.NormalizedElapsedTime));
        }

        public void Explode(Vector3 explosionLocation, float size, float duration, float intensity)
        {
            Explode(explosionLocation, size, duration, intensity, Color.Red, Color.Yellow);
        }
        /// <summary>
        /// Radius is three times size, and intensity is truncated to int: size 100 and intensity
        /// 12.7 give Radius 300 and Intensity 12.
        /// </summary>
        public void Explode(Vector3 explosionLocation, float size, float duration, float intensity,
            Color color, Color color2)
        {
            var options = new ExplosionPartOptions
            {
                Position = explosionLocation,
                Radius = size * 3,
                Duration = duration,
                Intensity = (int)intensity,

                Color = color,
                Color2 = color2
            };
            Explode(options);
        }
        public void Explode(ExplosionPartOptions ops)
        {
            ParticleEmitter e = CreateEmitter(ops);
            // The options are fetched back from the emitter and exploded only when GetOptions
            // returns ExplosionPartOptions. Since automatic emission is off, nothing is emitted
            // otherwise.
            if ((ops = ParticleSystemExtensions.GetOptions(this, e) as ExplosionPartOptions) != null)
            {
                ops.Explode();
            }
        }

        public override ParticleEmitter CreateEmitter(ExplosionPartOptions options)
        {
            var emitter = base.CreateEmitter(options);
            // With automatic emission off, particles come only from bursts such as the one
            // ReleaseBurst sets up.
            emitter.EmitParticlesAutomatically = false;
            return emitter;
        }

        void Destroy(object e, System.EventArgs ea)
        {
            var emit = e as ParticleEmitter;

            Options[emit.ID].Destroy();
        }
    }
}
