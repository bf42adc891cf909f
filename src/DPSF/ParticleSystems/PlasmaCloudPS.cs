using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;
using DPSF;
using DPSF.ParticleSystems;


namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Cloud particle system using the multiple emitter system
    /// </summary>
    [Serializable]
    public class PlasmaCloudPS : MESpritePS<PlasmaBallOptions>
    {
        public PlasmaCloudPS(Game cGame)
            :  base(cGame)
        {

        }

        #region Standard Private Functions
        protected override void AfterUpdate(float fElapsedTimeInSeconds)
        {
            this.UpdateMultipleLastLocations();
        }

        protected override void Initialize()
        {
            PerformAutoInit(TextureManager.CloudSpriteName, TextureManager.CloudSpriteName, LoadEvents);
        }

        /// <summary>
        /// Sets up a particle's properties
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public void InitializeBolt(SpriteParticle p)
        {
            PlasmaBallOptions childOptions = PHelp.SetUpParticle<PlasmaBallOptions>(this, p);
            if (PHelp.EndOptionlessParticle(this, p, childOptions))
                return;

            p.Lifetime = Rand.Float(0.5f, 1.5f);

            Vector3 normal = Rand.Float3Normal();      // Random normal vector

            // Make rotations.  Each particle revolves around the radius-minor radius a small random amount
            p.Rotation = Rand.Angle();        // The orientation of the particle, 
            p.RotationalVelocity = Rand.Angle(-0.5f, 0.5f);

            // Get a random point within the radius given.
            float maxFloatR = 0.6f;       // Magify a bit 
            // R is between a random value up to 0.3 and 0.6, giving an inner bound that varies.
            float R = Rand.Float(Rand.Float(maxFloatR * 0.5f), maxFloatR);
            p.Position = childOptions.Radius * R * -normal;

            // You need to accelerate towards the center of the emitter or else the emitter will never remain useful unless you're increasing a lot
            // every particle added.
            p.Velocity = -p.Position * Rand.Float(-0.2f, 2f);

            // Take an average of both, but fully weigh from radius instead of macroradius
            p.Size = childOptions.Radius * MathHelper.Lerp(Rand.Float(1f, 2f), Rand.Float(0.0f, 0.5f), R / maxFloatR);
            p.StartSize = p.Size * Rand.Float(0.5f, 1.6f);          // This way particles start at a smaller size than they last (if particle is close to center, but center positions will be billowing out quick too)
            p.EndSize = p.Size * Rand.Float(0.5f, 1.6f);             // Another random component to keep things varied

            p.StartColor = Rand.Color(childOptions.MinColor, childOptions.MaxColor) * Rand.Float(0.2f, 1.0f);    // Random starting color
            p.EndColor = Rand.Color(childOptions.MinColor, childOptions.MaxColor) * Rand.Float(0.2f, 1.0f);      // End color

            // Colours are dimmed a further 10% after the random 0.2 to 1.0 brightness.
            p.StartColor *= 0.9f;
            p.EndColor *= 0.9f;

            PHelp.FinishInitializingEmitterFollowingParticle(this, p);
        }

        /// <summary>
        /// Cloud puffs billow around the ball's centre and follow it, turning, changing size and
        /// colour and fading.
        /// </summary>
        public void LoadEvents()
        {
            this.ParticleInitializationFunction = InitializeBolt;
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionUsingVelocity);
            this.ParticleEvents.AddEveryTimeEvent(this.KeepSteady);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);
        }

        public override ParticleEmitter CreateEmitter(PlasmaBallOptions options)
        {
            ParticleEmitter e = base.CreateEmitter(options);
            e.ParticlesPerSecond = 60;
            return e;
        }
        #endregion

    }
}
