/*
 * Holds the settings each flashing-light emitter reads: color, size, flash length and spawn rate.
 * The constructor sets the defaults, and Copy returns a new instance carrying the same four
 * values.
 */
using Microsoft.Xna.Framework;
using System.ComponentModel;

namespace DPSF.ParticleSystems
{
    public class FlashingLightPSOptions : EmitterOptionsLastLocTemplate
    {
        /// <summary>
        /// These values match the DefaultValue attributes. With Life 1 and one flash per second,
        /// each flash ends at about the time the next one starts, giving a steady
        /// one-blink-per-second rhythm.
        /// </summary>
        public FlashingLightPSOptions()
        {
            Color = new Color(0, 255, 0);
            Size = 150.0f;
            Life = 1.0f;
            ParticlesPerSecond = 1;
        }

        [Description("Color of the flashing light.")]
        public Color Color
        {
            get;
            set;
        }

        [Description("Size of the flashing light."), DefaultValue(150f)]
        public float Size
        {
            get;
            set;
        }

        [Description("Length of each flash, in seconds. Decrease this and increase ParticlesPerSecond to increase blink rate."), DefaultValue(1f)]
        public float Life
        {
            get;
            set;
        }

        [Description("Number of flashes to spawn per second. Increase this and decrease Life to increase blink rate."), DefaultValue(1)]
        public int ParticlesPerSecond
        {
            get;
            set;
        }

        public override IEmitterOptions Copy()
        {
            FlashingLightPSOptions options = new FlashingLightPSOptions();

            options.Color = this.Color;
            options.Size = this.Size;
            options.Life = this.Life;
            options.ParticlesPerSecond = this.ParticlesPerSecond;

            return options;
        }
    }
}
