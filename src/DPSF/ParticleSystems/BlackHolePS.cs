/*
 * Emits spinning sprites that circle the emitter and form a turning, many-armed swirl. Initialize
 * passes LoadBlackHoleEvents to PerformAutoInit, and that method installs InitializeParticleTrail
 * as the setup for each particle. The setup reads three shared fields: startAngle, which
 * AfterUpdate turns every frame, and the cArm and pnum counters, which advance as particles are
 * created. Most particles use the third texture column and are placed on an arm; the rest take one
 * of the first two columns and start at startAngle.
 */
using br=Yargis.ByteReplace;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using DPSF.ParticleSystems;
using XEL;
using DPSF;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// A mesmerizing effect that pulls in partcles and spits them out...
    /// </summary>
	[Serializable]
    public partial class BlackHolePS : MESpriteTexCoordsPS<BlackHoleOptions>
    {
        int numArms=4;
        int cArm;
        float startAngle;

        public BlackHolePS(Game cGame)
            : base(cGame)
        {}

        protected override void AfterUpdate(float fElapsedTimeInSeconds)
        {
            this.UpdateMultipleLastLocations();
            // At π/8 radians per second, the whole pattern turns backward one full revolution
            // every 16 seconds.
            startAngle -= MathHelper.Pi * fElapsedTimeInSeconds / 8f;
        }

        long pnum;

        protected override void Initialize()
        {
            PerformAutoInit(br.vc("FeldsparNeon.sae12.xnb"), br.vc("BlackHolePS350.sae12.xnb"), LoadBlackHoleEvents);
        }
        public void InitializeParticleTrail(SpriteTexCoordsParticle p)
        {
            // Counts every particle that reaches setup, including ones EndOptionlessParticle then
            // ends; the count drives the frame choice below.
            this.pnum++;
            BlackHoleOptions ops = PHelp.SetUpParticle<BlackHoleOptions>(this, p);
            if (PHelp.EndOptionlessParticle(this, p, ops)) return;

            // This is set on each particle, so the rate of 20 from CreateEmitter lasts only until
            // the first particle is initialized.
            Emitter.ParticlesPerSecond = 35;

            int frame = 0;
            // A particle gets a frame from Rand.Int(2) only when pnum is a multiple of a divisor
            // drawn from Rand.Int(2, 4); otherwise it becomes an arm particle on frame 2.
            if (pnum%(XEL.Rand.Int(2, 4)) == 0)
            {
                frame = XEL.Rand.Int(2);
            }
            else
            {
                frame = 2;
            }
            if (frame < 2)
            {
                p.Rotation = startAngle;
                p.RotationalVelocity = -2;
                p.StartSize = ops.Radius*XEL.Rand.Float(0.9f, 3);
                p.EndSize = ops.Radius/XEL.Rand.Float(10, 20);
            }
            if (frame == 2)
            {
                numArms = 5;
                // cArm cycles 1, 2, 3, 4, 5, 0. With numArms 5, cArm 5 gives 2π + startAngle,
                // which is the same direction as cArm 0.
                cArm++;
                if (cArm > numArms) cArm = 0;
                p.StartSize = ops.Radius*XEL.Rand.Float(1.0f, 1.2f);
                p.EndSize = ops.Radius/12;
                float armAngle = MathHelper.TwoPi/(numArms)*(cArm) + startAngle;
                p.Rotation = armAngle;
                p.RotationalVelocity = -2;
            }
            p.Lifetime = 2.5f;


            // The options' colours are overwritten for every particle, so colours set on
            // BlackHoleOptions elsewhere do not reach the particles.
            ops.StartColor = Color.Blue;
            ops.EndColor = Color.Violet;
            p.StartColor = ops.StartColor;
            p.EndColor = ops.EndColor;

            // frame picks a 512-pixel-wide column of the texture; frame 2 starts at x 1024.
            p.SetTextureCoordinates(new Rectangle(frame*512, 0, 512, 512));
            PHelp.FinishInitializingEmitterFollowingParticle(this, p);
        }
        /// <summary>
        /// The arms follow the emitter, spin, shrink toward the centre, shift from blue to violet
        /// and fade.
        /// </summary>
        public void LoadBlackHoleEvents()
        {
            this.ParticleInitializationFunction = InitializeParticleTrail;
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(this.KeepSteady);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);
        }

        public override ParticleEmitter CreateEmitter(BlackHoleOptions options)
        {
            ParticleEmitter e = base.CreateEmitter(options);
            e.ParticlesPerSecond = 20;
            return e;
        }
    }
}
