/*
 * Options for one part of an explosion: position, two colours, radius, duration and intensity,
 * which the part systems read when they initialize particles. ReleaseBurst and Explode turn these
 * options into one burst from the attached emitter.
 */
using Microsoft.Xna.Framework;

namespace DPSF.ParticleSystems
{
    public class ExplosionPartOptions : EmitterOptionsLastLocTemplate
    {
        public Vector3 Position;

        private Color color;
        private Color color2;
        private float radius;
        private float duration;
        private int intensity;

        public ExplosionPartOptions()
        {
            // LastLoc starts as NaN in each component; the copy constructor does not set it.
            LastLoc = new Vector3(float.NaN);
            Steadiness = .95f;
        }

        /// <summary>
        /// Copies the values and Steadiness; LastLoc is left as the base class sets it.
        /// </summary>
        public ExplosionPartOptions(ExplosionPartOptions toCopy)
        {
            Duration = toCopy.Duration;
            Intensity = toCopy.Intensity;
            Color = toCopy.Color;
            Color2 = toCopy.Color2;
            Radius = toCopy.Radius;
            Position = toCopy.Position;
            Steadiness = toCopy.Steadiness;
        }

        public Color Color
        {
            get
            {
                return color;
            }

            set
            {
                color = value;
            }
        }

        public Color Color2
        {
            get
            {
                return color2;
            }

            set
            {
                color2 = value;
            }
        }

        public float Radius
        {
            get
            {
                return radius;
            }

            set
            {
                radius = value;
            }
        }

        public float Duration
        {
            get
            {
                return duration;
            }

            set
            {
                duration = value;
            }
        }

        public int Intensity
        {
            get
            {
                return intensity;
            }

            set
            {
                intensity = value;
            }
        }

        /// <summary>
        /// Does nothing when no emitter is attached. Otherwise it moves the emitter to Position,
        /// stops automatic emission and asks for Intensity / 2 particles at once. This is integer
        /// division, so 12 gives 6 and 1 gives 0.
        /// </summary>
        public void ReleaseBurst()
        {
            if (Emitter != null)
            {
                Emitter.PositionData.Position = Position;
                Emitter.EmitParticlesAutomatically = false;
                Emitter.ParticlesPerSecond = 10000;
                Emitter.BurstParticles = Intensity / 2;
                Emitter.BurstTime = 0;
            }
        }
        /// <summary>
        /// Subclasses may override this; here it only releases the burst.
        /// </summary>
        public virtual void Explode()
        {
            ReleaseBurst();
        }

        public override IEmitterOptions Copy()
        {
            return new ExplosionPartOptions(this);
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
