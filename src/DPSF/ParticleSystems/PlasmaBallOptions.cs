/*
 * Options for a plasma ball that keep three optional child option sets (Rings, Cloud, Sparks) in
 * step with it. Setting Radius, MinColor or MaxColor stores the value and pushes it into whichever
 * children are non-null. The copy constructor writes the backing fields directly, so a copy starts
 * with no children and nothing is pushed while copying.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json;

namespace DPSF.ParticleSystems
{
    public class PlasmaBallOptions : EmitterOptionsLastLocChildrenTemplate, IChildEmitterOptions
    {
        private float radius;
        /// <summary>
        /// Setter writes through to each linked child, so one assignment resizes all three parts.
        /// </summary>
        public float Radius
        {
            get { return radius; }
            set
            {
                radius = value;
                // Children stay null until PlasmaBallPS.CreateEmitter links them, so these checks
                // let the setters run before that.
                if (Rings != null)
                    Rings.Radius = value;
                if (Cloud != null)
                    Cloud.Radius = value;
                if (Sparks != null)
                    Sparks.Radius = value;
            }
        }

        private Color color1;
        public Color MinColor
        {
            get { return color1; }
            set
            {
                color1 = value;
                if (Rings != null)
                    Rings.MinColor = value;
                if (Cloud != null)
                    Cloud.MinColor = value;
                if (Sparks != null)
                    Sparks.MinColor = value;
            }
        }

        private Color color2;
        public Color MaxColor
        {
            get { return color2; }
            set
            {
                color2 = value;
                if (Rings != null)
                    Rings.MaxColor = value;
                if (Cloud != null)
                    Cloud.MaxColor = value;
                if (Sparks != null)
                    Sparks.MaxColor = value;
            }
        }
        
        /// <summary>
        /// Links to per-part copies; a change made through a child itself does not flow back up.
        /// </summary>
        public PlasmaBallOptions Rings = null;
        public PlasmaBallOptions Cloud = null;
        public PlasmaBallOptions Sparks = null;

        /// <summary>
        /// Children are null during construction, so these setters only store their values.
        /// </summary>
        public PlasmaBallOptions()
        {
            Radius = 80;
            MinColor = Color.Cyan;
            MaxColor = Color.Yellow;
            Steadiness = 1f;
        }

        /// <summary>
        /// Copies radius and colours through the fields, bypassing the setters, and leaves Rings,
        /// Cloud and Sparks null in the copy.
        /// </summary>
        public PlasmaBallOptions(PlasmaBallOptions ops)
        {
            this.radius = ops.Radius;
            this.color1 = ops.MinColor;
            this.color2 = ops.MaxColor;

            LastLoc = ops.LastLoc;
            Steadiness = ops.Steadiness;
        }

        /// <summary>
        /// Returns a new instance through the copy constructor, so the copy has no children.
        /// </summary>
        public override IEmitterOptions Copy()
        {
            return new PlasmaBallOptions(this);
        }

    }
}
