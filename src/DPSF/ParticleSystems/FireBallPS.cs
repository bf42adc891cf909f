/*
 * Drives a fireball of sprites that spawn around an emitter, fall inward while spinning, shrink
 * and fade. Initialize passes the name, texture and LoadFireBallEvents to PerformAutoInit, while
 * AutoInitialize sets the system up directly with its own blend state and the same events. Each
 * new particle is set up by InitializeParticleFire from its emitter's FireBallPSOptions. The
 * events then move, steady, rotate, shrink and fade it on every update, and AfterUpdate calls
 * UpdateMultipleLastLocations.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;

namespace DPSF.ParticleSystems
{
    [Serializable]
    public class FireBallPS : MESpritePS<FireBallPSOptions>
    {
        public FireBallPS(Microsoft.Xna.Framework.Game cGame) : base(cGame) { }

        #region Update
        //----------------------------------------------------------------------------------------------------
        protected override void AfterUpdate(float fElapsedTimeInSeconds) 
        {
            this.UpdateMultipleLastLocations();
        }
        #endregion
        #region Initialize
        //----------------------------------------------------------------------------------------------------
        protected override void Initialize()
        {
            PerformAutoInit("FireBallPS","energy-fire-ball.png",LoadFireBallEvents);
        }
        //----------------------------------------------------------------------------------------------------
        //----------------------------------------------------------------------------------------------------
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            
            this.InitializeSpriteParticleSystem(cGraphicsDevice, cContentManager, 1500, 50000, "energy-fire-ball.png");
            //----------------------------------------------------------------------------------------------------
            // Use blending that causes the alpha channel to create a mask over the background
            this.RenderProperties.BlendState = new BlendState()
            {
                ColorSourceBlend = Blend.One,
                ColorDestinationBlend = Blend.One,
                AlphaBlendFunction = BlendFunction.Add,
                AlphaSourceBlend = Blend.Zero,
                AlphaDestinationBlend = Blend.SourceAlpha
            };

            this.Name = "FireBallPS";
            this.LoadFireBallEvents();
        }

        //----------------------------------------------------------------------------------------------------
        public void InitializeParticleFire(SpriteParticle p)
        {
            FireBallPSOptions cOptions = PHelp.SetUpParticle<FireBallPSOptions>(this, p);
            if (PHelp.EndOptionlessParticle(this, p, cOptions)) return;
            //----------------------------------------------------------------------------------------------------
            // Get the parameters from the pre-defined options
            Emitter.ParticlesPerSecond = 60;

            // Both colour jitters use densityFactor, which is 0.04 by default.
            float fMaximumAttractorRadius = cOptions.Radius;
            float fColorVariance = cOptions.densityFactor;
            float fBlueColorVariance = cOptions.densityFactor;

            //----------------------------------------------------------------------------------------------------
            // Choose random parameters for the color and direction to be used for the particle
            List<Color> cColors = cOptions.Colors;
            // Picks one colour from the emitter's list; an empty list makes this index throw.
            p.Color = cColors[RandomNumber.Next(cColors.Count)];
            
            
            // Create a color variance by randomizing the color
            p.Color = ColorHelp.Add(p.Color, RandomNumber.Between(-fColorVariance, fColorVariance), RandomNumber.Between(-fColorVariance, fColorVariance), RandomNumber.Between(-fColorVariance, fColorVariance));
            // Create a blue color variance by randomizing the blue color
            p.Color = ColorHelp.Add(p.Color, RandomNumber.Between(-fBlueColorVariance, fBlueColorVariance));


            // A point in the cube from -1 to 1, scaled to unit length, gives the direction from
            // the centre.
            Vector3 direction = Rand.Float3(-1, 1); direction.Normalize();

            p.Lifetime = XEL.Rand.Float(0.8f, 1.2f); 
            float rand = XEL.Rand.Float();
            float distance = fMaximumAttractorRadius * Rand.Float(1.5f);
            p.Position = direction * distance;

            // pct is the spawn distance as a fraction of Radius; a Radius of 0 makes it 0/0, which
            // is NaN.
            float pct = distance / fMaximumAttractorRadius;


            // Velocity points back toward the centre at up to four times the spawn distance, so
            // particles that spawn farther out move faster. With a distance of 40 and a factor of
            // 2, the speed is 80.
            p.Velocity = -XEL.Rand.Float(0, 4) * distance * direction; 
            // Start size falls as pct rises and is zero at 1.5 Radius. The multiplier's upper
            // bound is itself random between 2 and 6. With Radius 80 and distance 40, pct is 0.5,
            // so a multiplier of 1 gives 80.
            p.StartSize = p.Size = (1.5f - pct) * fMaximumAttractorRadius * Rand.Float(0.5f, Rand.Float(2f,6f));
            p.EndSize = fMaximumAttractorRadius * Rand.Float(0.25f, 1.5f); 
            p.Rotation = XEL.Rand.Angle(); 
            p.RotationalVelocity = XEL.Rand.Angle(-1, 1); 
            //----------------------------------------------------------------------------------------------------
            
            PHelp.FinishInitializingEmitterFollowingParticle(this, p);
        }
        //----------------------------------------------------------------------------------------------------
        #endregion

        #region Particle Event Handlers

        protected void ReduceSizeBasedOnLifetime(DefaultSprite3DBillboardParticle cParticle, float fElapsedTimeInSeconds)
        {
            // Shrinks linearly from StartSize to zero over the lifetime, so halfway through the
            // size is half of StartSize. It overwrites Size on every update.
            cParticle.Size = (1 - cParticle.NormalizedElapsedTime) / 1f * cParticle.StartSize;
        }

        /// <summary>
        /// Particles fall toward the centre while they turn, shrink to nothing and fade, and keep
        /// following the emitter as it moves.
        /// </summary>
        public void LoadFireBallEvents()
        {
            this.ParticleInitializationFunction = InitializeParticleFire;
            // Clearing first keeps repeated calls from stacking duplicate handlers. Position and
            // steadiness are handled before rotation, size and fade.
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionUsingVelocity);
            this.ParticleEvents.AddEveryTimeEvent(this.KeepSteady);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
            this.ParticleEvents.AddEveryTimeEvent(ReduceSizeBasedOnLifetime);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);
        }
        //----------------------------------------------------------------------------------------------------
        #endregion

        #region Methods - Emitter Management

        public override ParticleEmitter CreateEmitter(FireBallPSOptions options)
        {
            ParticleEmitter emitter = base.CreateEmitter(options);
            // Sets the rate on each emitter made through this method, after the base has built it.
            emitter.ParticlesPerSecond = 240;
            return emitter;
        }
        #endregion
    }

    /// <summary>
    /// Per-emitter settings: the colour palette, a Radius that scales spawn distance, speed and
    /// size, the colour jitter amount, and the inherited LastLoc and Steadiness.
    /// </summary>
    public class FireBallPSOptions : EmitterOptionsLastLocTemplate
    {
        #region Constructor
        //----------------------------------------------------------------------------------------------------
        public FireBallPSOptions()
        {
            // Defaults are six red-to-gold colours, Radius 80, Life 1 and Steadiness 1.
            Colors = new List<Color>();
            Colors.Add(Color.Red);
            Colors.Add(Color.Orange);
            Colors.Add(Color.Gold);
            Colors.Add(Color.Crimson);
            Colors.Add(Color.Firebrick);
            Colors.Add(Color.OrangeRed);

            Radius = 80;
            Life = 1;
            Steadiness = 1;
        }
        //----------------------------------------------------------------------------------------------------
        #endregion
        #region Variables
        //----------------------------------------------------------------------------------------------------
        /// For the colors of the particles
        List<Color> colors;
        float radius;
        float life;
        public float densityFactor = .04f;
        #endregion
        #region Properties
        //----------------------------------------------------------------------------------------------------
        public List<Color> Colors
        {
            get { return (colors); }
            set { colors = value; }
        }
        public float Radius
        {
            get { return (radius); }
            set { radius = value; }
        }
        public float Life
        {
            get { return (life); }
            set { life = value; }
        }
        #endregion

        public override IEmitterOptions Copy()
        {
            // The colours go into a new list, so the copy and the original can change their
            // palettes independently.
            FireBallPSOptions copy = new FireBallPSOptions();
            copy.Colors = new List<Color>(this.Colors);
            copy.Radius = this.Radius;
            copy.Life = this.Life;
            copy.LastLoc = this.LastLoc;
            copy.Steadiness = this.Steadiness;
            return copy;
        }
    }
}
