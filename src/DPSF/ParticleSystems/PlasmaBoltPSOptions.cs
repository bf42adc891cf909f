/*
 * Holds one plasma bolt emitter's settings: colours, radius, life, direction mode, speed length
 * and whether a ring is attached, plus the inherited LastLoc and Steadiness. PlasmaBoltPS reads
 * these when it creates the emitter and when it initializes each particle. It also stores the ring
 * settings it builds in RingOptions and reads them each update to place the ring.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;
using DPSF;
using DPSF.ParticleSystems;
using System.ComponentModel;

namespace DPSF.ParticleSystems
{
    public class PlasmaBoltPSOptions : EmitterOptionsLastLocChildrenTemplate
    {
        /// <summary>
        /// Stays null until PlasmaBoltPS.CreateEmitter runs with UseRings true. UpdateRings skips
        /// any emitter whose RingOptions is null.
        /// </summary>
        public RingTrailPSOptions RingOptions;

        private Color m_startColor;
        private Color m_endColor;
        private float m_radius;
        private float m_life;
        private bool m_randomDirection;
        private float m_length;
        private bool m_useRings;

        /// <summary>
        /// The defaults are a green-to-cyan bolt with radius 40, life 1, steadiness 0.95, length
        /// 10, the fixed Left direction and rings on.
        /// </summary>
        public PlasmaBoltPSOptions()
        {
            this.StartColor = Color.Green;
            this.EndColor = Color.Cyan;
            this.Radius = 40;
            this.Life = 1.0f;
            this.Steadiness = 0.95f;
            this.Length = 10;
            this.RandomDirection = false;
            this.UseRings = true;
        }

        public Color StartColor
        {
            get
            {
                return this.m_startColor;
            }
            set
            {
                this.m_startColor = value;
            }
        }

        public Color EndColor
        {
            get
            {
                return this.m_endColor;
            }
            set
            {
                this.m_endColor = value;
            }
        }

        /// <summary>
        /// Radius scales particle spread, start and end size and speed. It also sets the ring
        /// radius (four times this value) and the ring's offset from the bolt.
        /// </summary>
        public float Radius
        {
            get
            {
                return this.m_radius;
            }
            set
            {
                this.m_radius = value;
            }
        }

        public float Life
        {
            get
            {
                return this.m_life;
            }
            set
            {
                this.m_life = value;
            }
        }

        /// <summary>
        /// When false, particles are pushed along the emitter's rotated Left axis; when true, along
        /// a random vector.
        /// </summary>
        public bool RandomDirection
        {
            get
            {
                return this.m_randomDirection;
            }
            set
            {
                this.m_randomDirection = value;
            }
        }

        /// <summary>
        /// Multiplies into the random speed factor as Rand.Float(Length).
        /// </summary>
        public float Length
        {
            get
            {
                return this.m_length;
            }
            set
            {
                this.m_length = value;
            }
        }

        /// <summary>
        /// The attribute is metadata only and does not set the value. The constructor is what sets
        /// it to true.
        /// </summary>
        [DefaultValue(true)]
        public bool UseRings
        {
            get
            {
                return this.m_useRings;
            }
            set
            {
                this.m_useRings = value;
            }
        }


        /// <summary>
        /// RingOptions is not copied, so a copy has a ring attached only once it goes through
        /// PlasmaBoltPS.CreateEmitter.
        /// </summary>
        public override IEmitterOptions Copy()
        {
            PlasmaBoltPSOptions result = new PlasmaBoltPSOptions();
            result.LastLoc = this.LastLoc;
            result.Steadiness = this.Steadiness;
            result.StartColor = this.StartColor;
            result.EndColor = this.EndColor;
            result.Radius = this.Radius;
            result.Life = this.Life;
            result.RandomDirection = this.RandomDirection;
            result.Length = this.Length;
            result.UseRings = this.UseRings;

            return result;
        }
    }
}
