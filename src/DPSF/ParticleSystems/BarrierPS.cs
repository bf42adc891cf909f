/*
 * Defines the settings of a spherical shield and a textured-quad particle system that spreads
 * particles over a sphere around each emitter. Every frame the system records each emitter's last
 * location and lets a raised emission rate fall back to its base, which depends on invincibility;
 * Activate raises it to the burst rate. Each new particle reads its emitter's options, and the
 * options' yaw and pitch advance with every particle, so successive particles sweep around the
 * sphere in bands. Particles then follow the emitter, spin, blend colour and fade.
 */
using System;
using System.Linq;
using XEL;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace DPSF.ParticleSystems
{
    public class BarrierOptions : EmitterOptionsLastLocTemplate
    {
        private Color startColor = Color.Blue;
        public Color StartColor { get { return startColor; } set { startColor = value; } }

        private Color endColor = Color.Cyan;
        public Color EndColor { get { return endColor; } set { endColor = value; } }

        private float radius = 85;
        public float Radius { get { return radius; } set { radius = value; } }

        private float life = 0.5f;
        public float Life { get { return life; } set { life = value; } }

        private bool isInvincible = false;
        public bool IsInvincible { get { return isInvincible; } set { isInvincible = value; } }

        private int onActivatePerSec = 2000;
        public int OnActivatePerSec { get { return onActivatePerSec; } set { onActivatePerSec = value; } }

        private int returnRatePerSec = 50;
        public int ReturnRatePerSec { get { return returnRatePerSec; } set { returnRatePerSec = value; } }

        private int baseNormalPerSec = 0;
        public int BaseNormalPerSec { get { return baseNormalPerSec; } set { baseNormalPerSec = value; } }

        private int baseInvinciblePerSec = 350;
        public int BaseInvinciblePerSec { get { return baseInvinciblePerSec; } set { baseInvinciblePerSec = value; } }

        /// <summary>
        /// With the defaults the resting rate is 350 per second while invincible and 0 otherwise.
        /// </summary>
        public int BasePerSec { get { if (IsInvincible) return BaseInvinciblePerSec; else return BaseNormalPerSec; } }
        public void Activate(ParticleEmitter emitter)
        {
            // Sets the burst rate, 2000 by default; UpdateShieldState then lowers it back to
            // BasePerSec.
            emitter.ParticlesPerSecond = OnActivatePerSec;
        }

        private float _yaw = 0;
        public float yaw { get { return _yaw; } set { _yaw = value; } }

        private float _pitch = 0;
        public float pitch { get { return _pitch; } set { _pitch = value; } }

        private int _sections = 4;
        public int sections { get { return _sections; } set { _sections = value; } }

        private float _maxSize = 70;
        public float MaxSize { get { return _maxSize; } set { _maxSize = value; } }

        private float _minSizePctOfMax = 0.5f;
        public float MinSizePctOfMax { get { return _minSizePctOfMax; } set { _minSizePctOfMax = value; } }

        public BarrierOptions()
        {
            // Used as a multiplier on emitter movement in KeepSteadyMovementBased, so 1.0 passes
            // the full movement on, scaled only by the particle's own steadiness.
            Steadiness = 1.0f;
        }

        public override IEmitterOptions Copy()
        {
            // Copies every setting, including LastLoc and the current yaw and pitch, so a copy
            // continues the sweep from the same angles.
            BarrierOptions o = new BarrierOptions();

            o.LastLoc = LastLoc;
            o.Steadiness = Steadiness;

            o.StartColor = StartColor;
            o.EndColor = EndColor;
            o.Radius = Radius;
            o.Life = Life;
            o.IsInvincible = IsInvincible;
            o.OnActivatePerSec = OnActivatePerSec;
            o.ReturnRatePerSec = ReturnRatePerSec;

            o.BaseInvinciblePerSec = BaseInvinciblePerSec;
            o.BaseNormalPerSec = BaseNormalPerSec;

            o.yaw = yaw;
            o.pitch = pitch;
            o.sections = sections;

            o.MaxSize = MaxSize;
            o.MinSizePctOfMax = MinSizePctOfMax;

            return o;
        }
    }

    [Serializable()]
    public partial class BarrierPS : METexQuadPS<BarrierOptions>
    {

        #region "Constructor"

        //  Class Constructor
        public BarrierPS(Microsoft.Xna.Framework.Game cGame) : base(cGame) { }
        #endregion
        #region "Update, Draw, & Render Methods"

        protected override void AfterUpdate(float fElapsedTimeInSeconds)
        {
            this.UpdateMultipleLastLocations();
            this.ForAllEmitters(UpdateShieldState, fElapsedTimeInSeconds);
        }

        public void UpdateShieldState(IMultipleEmitterPS ps, IEmitterOptions options, ParticleEmitter emitter, float time)
        {
            BarrierOptions opt = options as BarrierOptions;

            if (emitter.ParticlesPerSecond > opt.BasePerSec)
                emitter.ParticlesPerSecond -= opt.ReturnRatePerSec * time * Xel.XELGame.TargetFPS;
            // Clamping to the base both stops the decay from undershooting and lifts the rate at
            // once when BasePerSec rises, for example to 350 on turning invincible.
            if (emitter.ParticlesPerSecond < opt.BasePerSec)
                emitter.ParticlesPerSecond = opt.BasePerSec;
        }

        #endregion

        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            //  Start the initialization process
            base.InitializeTexturedQuadParticleSystem(cGraphicsDevice,
                       cContentManager,
                       1000,
                       10000,
                       this.UpdateVertexProperties,
                       "SimpleParticle");

            this.Name = "ParticleBarrier";

            // Installs the particle initializer and the per-particle events after the base setup.
            LoadEvents();
        }

        public void InitializeParticleBarrier(TexQuadParticle particle)
        {
            BarrierOptions options = PHelp.SetUpParticle<BarrierOptions>(this, particle);

            // If EndOptionlessParticle returns true, initialization stops and the particle is left
            // as it is.
            if (PHelp.EndOptionlessParticle(this, particle, options))
                return;

            int choose = XEL.Rand.Int(10);

            float yaw = 0;
            float pitch = 0;

            if (choose < 20)
            {
                // Yaw steps 0.2 rad per particle. Once it passes 2π it wraps and pitch steps 0.2:
                // a yaw of 6.2 becomes 6.4, wraps to about 0.117, and pitch rises by 0.2.
                options.yaw += 0.2f;
                if (options.yaw > MathHelper.TwoPi)
                {
                    options.yaw -= MathHelper.TwoPi;
                    options.pitch += 0.2f;
                    if (options.pitch > MathHelper.TwoPi)
                        options.pitch -= MathHelper.TwoPi;
                }

                yaw = options.yaw;
                // Pitch lands in one of `sections` bands offset by the swept pitch; with 4
                // sections the offsets are 0, π/2, π and 3π/2.
                pitch = (MathHelper.TwoPi / options.sections) * XEL.Rand.Int(options.sections) + options.pitch;
            }
            else
            {
                yaw = XEL.Rand.Float(MathHelper.TwoPi * 5) * 0.2f;
                pitch = XEL.Rand.Float(MathHelper.TwoPi * 5) * 0.2f;
            }

            // For NextFloat values from 0 to 1, a Life of 0.5 gives lifetimes from (0.25+0.1)/2 =
            // 0.175 to (0.5+0.35)/2 = 0.425 seconds.
            particle.Lifetime = (RandomNumber.NextFloat() * options.Life + ((options).Life / 2 + 0.1f)) / 2;
            // With the defaults the size falls between 35 and 70.
            particle.Size = RandomNumber.Between(options.MaxSize * options.MinSizePctOfMax, options.MaxSize);
            particle.Position = DPSFHelper.PointOnSphere(yaw, pitch, options.Radius);
            particle.Orientation = Quaternion.CreateFromYawPitchRoll(yaw, pitch, XEL.Rand.Angle());

            // Each colour is picked between the option colour and its average with white, giving
            // paler variants of the tint.
            particle.StartColor = XEL.Rand.Color(options.StartColor, options.StartColor.Average(Color.White));
            particle.EndColor = XEL.Rand.Color(options.EndColor, options.EndColor.Average(Color.White));

            particle.RotationalVelocity = Vector3.Backward * XEL.Rand.Angle(-0.5f, 0.5f);

            PHelp.FinishInitializingEmitterFollowingParticle(this, particle);
        }

        /// <summary>
        /// New emitters start at the base rate and burst only when Activate is called.
        /// </summary>
        /// <summary>
        /// Shield pieces sit on the sphere around the emitter and follow it, turning, changing
        /// colour and fading.
        /// </summary>
        public void LoadEvents()
        {
            this.ParticleInitializationFunction = InitializeParticleBarrier;
            // Clearing first keeps repeated calls from adding the same events twice.
            this.ParticleEvents.RemoveAllEvents();
            // Resolves to the KeepSteady extension, which moves particles by the emitter's
            // movement.
            this.ParticleEvents.AddEveryTimeEvent(this.KeepSteady);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);
        }

        public override ParticleEmitter CreateEmitter(BarrierOptions options)
        {
            ParticleEmitter e = base.CreateEmitter(options);
            // New emitters start at the resting rate, so a shield stays quiet until Activate is
            // called.
            e.ParticlesPerSecond = options.BasePerSec;
            return e;
        }
    }
}
