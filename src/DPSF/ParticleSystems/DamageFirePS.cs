/*
 * Sprays fire quads outward from a sphere around an emitter so that a damaged ship looks like it
 * is burning. The emitter starts at zero particles per second. DamageFirePSOptions.SetFire maps
 * the ship's health fraction to an emission rate and a particle lifetime and pushes the rate to
 * its emitter, so fire appears only after SetFire or SetFullFire is called. AutoInitialize creates
 * the quad system, then LoadBoltEvents installs InitializeParticleFire, which reads Radius, Life
 * and the two colours from each emitter's options.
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
    /// Fire that scales based on quad's position (to fit around the ship).
    /// Despite the many layers of fire, the fire is close of a sphere more than a cube. 
    /// </summary>
	[Serializable]
    public partial class DamageFirePS : METexQuadPS<DamageFirePSOptions>
    {
        public DamageFirePS(Game cGame)
            : base(cGame)
        { }
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            base.InitializeTexturedQuadParticleSystem(cGraphicsDevice, cContentManager, 1000, 2000, this.UpdateVertexProperties, br.vc("FeldsparNeon.sae12.xnb"));

            this.Name = br.vc("Damage Fire");
            
            LoadBoltEvents();
        }

        public void InitializeParticleFire(TexQuadParticle cParticle)
        {
            
            DamageFirePSOptions ops = PHelp.SetUpParticle<DamageFirePSOptions>(this, cParticle);
            if (PHelp.EndOptionlessParticle(this, cParticle, ops)) return;

            // The random direction is normalized and then used for both the start offset and the
            // velocity, so each particle starts within 0.75·Radius of the emitter and flies
            // straight outward along the same line.
            Vector3 dir = Rand.Angle3(-1, 1) + Rand.Angle3(-1,1,-1,1,-1,3);
            dir.Normalize();

            cParticle.Velocity = dir * ops.Radius * Rand.Float(2);
            cParticle.Orientation = Matrix.CreateRotationZ(Rand.Angle()).ToQuaternion();
            cParticle.RotationalVelocity = Rand.Angle3(-1, 1);
            float dist = Rand.Float(ops.Radius / 2);
            // This offset is relative to the emitter. It is copied to VectorFromEmitter before the
            // emitter's position is added, and that order keeps the stored vector local.
            cParticle.Position = dir * ops.Radius * Rand.Float(0.75f);
            
            cParticle.StartWidth = ops.Radius * Rand.Float(0.1f, 1.5f);
            cParticle.StartHeight = cParticle.StartWidth * Rand.Float(0.5f, 1.5f);

            // With the default Radius of 80 the end-size limit is 4. For a Radius below 20, the 5%
            // value falls under 1 and is clamped up to 1, so end sizes become 1.
            float maxwidth = MathHelper.Clamp(ops.Radius*0.05f, 1, ops.Radius);
            cParticle.EndWidth = Rand.Float(1, maxwidth);
            cParticle.EndHeight = Rand.Float(1, maxwidth);

            // With the default Life of 1, lifetimes spread over about 0.1 to 1.2 seconds.
            cParticle.Lifetime = ops.Life * Rand.Float(0.1f, 1.2f);

            var col = Rand.Color(ops.StartColor, ops.EndColor);
            cParticle.StartColor = col.Add(Rand.Float(-0.4f, 0.5f));
            cParticle.EndColor = ops.EndColor.Add(Rand.Float(-0.4f, 0.5f));
            cParticle.Visible = true;

            //Sets up the vector to always pull the particle toward the center
            cParticle.VectorFromEmitter = cParticle.Position;
            

            //===============================================================================================================
            //Modifies the particle's position to match the emitter's position

            cParticle.Position+= Emitter.PositionData.Position;
            //===============================================================================================================

        }

        /// <summary>
        /// Fire flies outward from the hull while it turns, shrinks, changes colour and fades.
        /// </summary>
        public void LoadBoltEvents()
        {
            this.ParticleInitializationFunction = InitializeParticleFire;
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionUsingVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);
        }

        public override ParticleEmitter CreateEmitter(DamageFirePSOptions options)
        {
            ParticleEmitter e = base.CreateEmitter(options);
            // Fire stays off until SetFire sets a rate.
            e.ParticlesPerSecond = 0;
            return e;
        }
    }

    public class DamageFirePSOptions : EmitterOptionsTemplate
    {
        private float fireConst;
        public void SetFullFire() { SetFire(0); }
        public void SetFire(float hpPercent)
        {
            // Above half health there is no fire, and Life keeps its last value. Between 0 and
            // 0.5, the rate falls from 140 to 20 and Life falls from 0.8 to 0.25 as health rises;
            // at 0.25, t is 0.5, which gives 80 particles per second and a Life of 0.525. At zero
            // or below, the rate is 150 and Life is 0.85.
            if (hpPercent > 0.5f)
            {
                fireConst = 0;
            }
            else if (hpPercent > 0)
            {//Interpolation between 0 and 0.5 health percent, (0,50)
                fireConst = MathHelper.Lerp(140, 20, hpPercent / 0.5f);
                Life = MathHelper.Lerp(0.8f, 0.25f, hpPercent / 0.5f);
            }
            else
            {
                fireConst = 150;
                Life = 0.85f;
            }
            // When no emitter is attached, only fireConst and Life change.
            if (Emitter != null) Emitter.ParticlesPerSecond = fireConst;
        }
        public DamageFirePSOptions()
        {
            StartColor = Color.Red;
            EndColor = Color.Yellow;
            Radius = 80;
            Life = 1;
        }
        public DamageFirePSOptions(DamageFirePSOptions ops)
            : base(ops)
        {
            StartColor = ops.StartColor;
            EndColor = ops.EndColor;
            Radius = ops.Radius;
            Life = ops.Life;
        }

        public Color StartColor { get; set; }
        public Color EndColor { get; set; }
        public float Radius { get; set; }
        public float Life { get; set; }

        public override IEmitterOptions Copy()
        {
            return new DamageFirePSOptions(this);
        }

    }
}
