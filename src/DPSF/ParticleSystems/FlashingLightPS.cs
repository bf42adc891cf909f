/*
 * Runs a sprite particle system of blinking lights. Each flash grows and brightens over the first
 * half of its life, then shrinks and fades over the second half. AutoInitialize sets up the sprite
 * system. LoadEvents then installs InitializeParticleFlash as the initializer, with KeepSteady and
 * Blink as per-frame events. CreateEmitter sets each emitter's spawn rate from its
 * FlashingLightPSOptions.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


namespace DPSF.ParticleSystems
{
    [Serializable]
    public partial class FlashingLightPS : MESpritePS<FlashingLightPSOptions>
    {
        public FlashingLightPS(Game cGame)
            : base(cGame)
        {

        }

        protected override void AfterUpdate(float fElapsedTimeInSeconds)
        {
            this.UpdateMultipleLastLocations();
        }

        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            base.InitializeSpriteParticleSystem(cGraphicsDevice, cContentManager, 300, 300, "DPSF/Textures/Explosion");

            this.Name = "Flashing Light ParticleSystem";

            this.LoadEvents();
            this.InitializeRenderProperties();
        }

        public void InitializeParticleFlash(SpriteParticle p)
        {
            // SetUpParticle returns the emitter's options, and when EndOptionlessParticle reports
            // true the setup stops here, so the remaining lines run only for particles it lets
            // through.
            FlashingLightPSOptions options = PHelp.SetUpParticle<FlashingLightPSOptions>(this, p);

            if (PHelp.EndOptionlessParticle(this, p, options))
                return;

            p.Position += this.Emitter.PositionData.Position;
            // VectorFromEmitter is taken after the emitter position is added: with an offset of
            // (1,0,0) and the emitter at (10,0,0), Position becomes (11,0,0) and VectorFromEmitter
            // becomes (-1,0,0).
            p.VectorFromEmitter = this.Emitter.PositionData.Position - p.Position;
            p.Visible = true;
            p.Size = options.Size;
            p.Lifetime = options.Life;
            p.Color = options.Color;
        }

        protected void Blink(SpriteParticle cParticle, float fElapsedTimeInSeconds)
        {
            if (cParticle == null)
                return;

            if (cParticle.Emitter == null || !(cParticle.Emitter is OptionsParticleEmitter))
                return;

            FlashingLightPSOptions options = cParticle.Options as FlashingLightPSOptions;

            // Worked example with Size 150: at t = .25, p = .5, size is Lerp(30, 150, .5) = 90 and
            // alpha is 255 × .55, stored as 140; at t = .75, size is again 90 and alpha is 127.
            var t = cParticle.NormalizedElapsedTime;
            float p = 1;
            if (t <= 0.5)
            {
                p = t / 0.5f;
                cParticle.Size = MathHelper.Lerp(options.Size / 5, options.Size, p);
                cParticle.Color.A = (byte)(255 * MathHelper.Lerp(0.1f, 1, p));
            }
            else
            {
                p = (t - 0.5f) / 0.5f;
                cParticle.Size = MathHelper.Lerp(options.Size, options.Size / 5, p);
                cParticle.Color.A = (byte)(255 * MathHelper.Lerp(1, 0, p));
            }
        }

        /// <summary>
        /// Each flash stays at its emitter and blinks once over its life.
        /// </summary>
        public void LoadEvents()
        {
            this.ParticleInitializationFunction = InitializeParticleFlash;
            // Clearing the events first means calling LoadEvents again does not register
            // KeepSteady and Blink a second time.
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(this.KeepSteady);
            this.ParticleEvents.AddEveryTimeEvent(Blink);
        }

        public override ParticleEmitter CreateEmitter(FlashingLightPSOptions options)
        {
            var emitter = base.CreateEmitter(options);
            // The base method creates the emitter, and only ParticlesPerSecond is then copied onto
            // it from the options.
            emitter.ParticlesPerSecond = options.ParticlesPerSecond;
            return emitter;
        }
    }
}
