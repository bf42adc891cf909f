/*
 * Holds the settings for a fireworks emitter. There are three YInitialPropertiesForQuad presets:
 * one for the rising particles, one for the burst and one for the smoke. It also holds counts for
 * the explosion size and the launch rate. The constructor fills every preset with fixed defaults.
 * Copy builds a fresh instance and overwrites those defaults with this object's values, including
 * LastLoc and Steadiness from the base template. The Description and DefaultValue attributes carry
 * text and default values for a property editor.
 */
using System.ComponentModel;

namespace DPSF.ParticleSystems
{
    public class FireworksPSOptions : EmitterOptionsLastLocTemplate
    {
        public FireworksPSOptions()
        {
            // The rising-particle preset gives every value as a Min/Max pair, so an equal pair
            // such as StartSize 15/15 fixes the value, while Lifetime spans 2 to 4.5.
            YInitialPropertiesForQuad fireworkProperties = new YInitialPropertiesForQuad();
            fireworkProperties.LifetimeMin = 2.0f;
            fireworkProperties.LifetimeMax = 4.5f;
            fireworkProperties.PositionMin = new Microsoft.Xna.Framework.Vector3(0, 0, 0);
            fireworkProperties.PositionMax = new Microsoft.Xna.Framework.Vector3(0, 0, 0);
            fireworkProperties.StartSizeMin = 15.0f;
            fireworkProperties.StartSizeMax = 15.0f;
            fireworkProperties.EndSizeMin = 2.0f;
            fireworkProperties.EndSizeMax = 2.0f;
            fireworkProperties.StartColorMin = Microsoft.Xna.Framework.Color.Black;
            fireworkProperties.StartColorMax = Microsoft.Xna.Framework.Color.White;
            fireworkProperties.EndColorMin = Microsoft.Xna.Framework.Color.Red;
            fireworkProperties.EndColorMax = Microsoft.Xna.Framework.Color.DarkBlue;
            fireworkProperties.RotationMin = Microsoft.Xna.Framework.Vector3.Zero;
            fireworkProperties.RotationMax = Microsoft.Xna.Framework.Vector3.Zero;
            // Upward speed lies between 50 and 70, with X and Z up to 25 either way. ExternalForce
            // is -20 on Y at both ends, so every rising particle gets the same downward pull.
            fireworkProperties.VelocityMin = new Microsoft.Xna.Framework.Vector3(-25, 50, -25);
            fireworkProperties.VelocityMax = new Microsoft.Xna.Framework.Vector3(25, 70, 25);
            fireworkProperties.AccelerationMin = Microsoft.Xna.Framework.Vector3.Zero;
            fireworkProperties.AccelerationMax = Microsoft.Xna.Framework.Vector3.Zero;
            fireworkProperties.RotationalVelocityMin = Microsoft.Xna.Framework.Vector3.Zero;
            fireworkProperties.RotationalVelocityMax = Microsoft.Xna.Framework.Vector3.Zero;
            fireworkProperties.ExternalForceMin = new Microsoft.Xna.Framework.Vector3(0, -20, 0);
            fireworkProperties.ExternalForceMax = new Microsoft.Xna.Framework.Vector3(0, -20, 0);
            FireworkProperties = fireworkProperties;

            // In the burst preset, velocities span -50 to 50 on every axis, so burst particles can
            // leave in any direction from the explosion point.
            YInitialPropertiesForQuad explosionProperties = new YInitialPropertiesForQuad();
            explosionProperties.LifetimeMin = 0.5f;
            explosionProperties.LifetimeMax = 3.0f;
            explosionProperties.PositionMin = new Microsoft.Xna.Framework.Vector3(0, 0, 0);
            explosionProperties.PositionMax = new Microsoft.Xna.Framework.Vector3(0, 0, 0);
            explosionProperties.StartSizeMin = 5.0f;
            explosionProperties.StartSizeMax = 25.0f;
            explosionProperties.EndSizeMin = 5.0f;
            explosionProperties.EndSizeMax = 5.0f;
            explosionProperties.StartColorMin = Microsoft.Xna.Framework.Color.Black;
            explosionProperties.StartColorMax = Microsoft.Xna.Framework.Color.White;
            explosionProperties.EndColorMin = Microsoft.Xna.Framework.Color.Red;
            explosionProperties.EndColorMax = Microsoft.Xna.Framework.Color.DarkBlue;
            // InterpolateBetweenMinAndMaxColors is set to false here and to true in the smoke
            // preset, while the rising-particle preset leaves it at the type's default.
            explosionProperties.InterpolateBetweenMinAndMaxColors = false;
            explosionProperties.RotationMin = Microsoft.Xna.Framework.Vector3.Zero;
            // RotationMax on Z is 2π, a full turn in radians, so the starting rotation about Z can
            // be any angle in that turn.
            explosionProperties.RotationMax = new Microsoft.Xna.Framework.Vector3(0, 0, (float)(global::System.Math.PI * 2.0f));
            explosionProperties.VelocityMin = new Microsoft.Xna.Framework.Vector3(-50, -50, -50);
            explosionProperties.VelocityMax = new Microsoft.Xna.Framework.Vector3(50, 50, 50);
            explosionProperties.AccelerationMin = Microsoft.Xna.Framework.Vector3.Zero;
            explosionProperties.AccelerationMax = Microsoft.Xna.Framework.Vector3.Zero;
            // Friction of 40 is set only on the burst preset; the other two presets leave friction
            // at the type's default.
            explosionProperties.FrictionMin = 40.0f;
            explosionProperties.FrictionMax = 40.0f;
            explosionProperties.RotationalVelocityMin = Microsoft.Xna.Framework.Vector3.Zero;
            explosionProperties.RotationalVelocityMax = Microsoft.Xna.Framework.Vector3.Zero;
            explosionProperties.ExternalForceMin = new Microsoft.Xna.Framework.Vector3(0, -10, 0);
            explosionProperties.ExternalForceMax = new Microsoft.Xna.Framework.Vector3(0, -10, 0);
            ExplosionProperties = explosionProperties;

            // In the smoke preset, particles grow from a start size of 5 to 15 toward an end size
            // of 10 to 20, and drift slowly, with velocity at most 5 on each axis.
            YInitialPropertiesForQuad smokeProperties = new YInitialPropertiesForQuad();
            smokeProperties.LifetimeMin = 2.0f;
            smokeProperties.LifetimeMax = 5.0f;
            smokeProperties.PositionMin = new Microsoft.Xna.Framework.Vector3(0, 0, 0);
            smokeProperties.PositionMax = new Microsoft.Xna.Framework.Vector3(0, 0, 0);
            smokeProperties.StartSizeMin = 5.0f;
            smokeProperties.StartSizeMax = 15.0f;
            smokeProperties.EndSizeMin = 10.0f;
            smokeProperties.EndSizeMax = 20.0f;
            smokeProperties.StartColorMin = Microsoft.Xna.Framework.Color.Gray;
            smokeProperties.StartColorMax = Microsoft.Xna.Framework.Color.DarkGray;
            smokeProperties.InterpolateBetweenMinAndMaxColors = true;
            smokeProperties.EndColorMin = Microsoft.Xna.Framework.Color.Red;
            smokeProperties.EndColorMax = Microsoft.Xna.Framework.Color.DarkBlue;
            smokeProperties.RotationMin = Microsoft.Xna.Framework.Vector3.Zero;
            smokeProperties.RotationMax = new Microsoft.Xna.Framework.Vector3(0, 0, (float)(global::System.Math.PI * 2.0f));
            smokeProperties.VelocityMin = new Microsoft.Xna.Framework.Vector3(-5, -5, -5);
            smokeProperties.VelocityMax = new Microsoft.Xna.Framework.Vector3(5, 5, 5);
            smokeProperties.AccelerationMin = Microsoft.Xna.Framework.Vector3.Zero;
            smokeProperties.AccelerationMax = Microsoft.Xna.Framework.Vector3.Zero;
            // Rotational velocity about Z runs from -2π to 2π, so smoke can spin either way by up
            // to one full turn per unit of time.
            smokeProperties.RotationalVelocityMin = new Microsoft.Xna.Framework.Vector3(0, 0, -(float)(global::System.Math.PI * 2.0f));
            smokeProperties.RotationalVelocityMax = new Microsoft.Xna.Framework.Vector3(0, 0, (float)(global::System.Math.PI * 2.0f));
            smokeProperties.ExternalForceMin = new Microsoft.Xna.Framework.Vector3(-5, 0, 2);
            smokeProperties.ExternalForceMax = new Microsoft.Xna.Framework.Vector3(-10, 0, 7);
            SmokeProperties = smokeProperties;

            // These counts and BasePerSec are set to the same numbers as their DefaultValue
            // attributes. Those attributes assign nothing themselves, so without these lines the
            // int properties would start at 0.
            MinExplosionParticles = 5;
            MaxExplosionParticles = 100;
            BasePerSec = 1;
        }

        [Description("Properties for the ascending fireworks particles.")]
        public YInitialPropertiesForQuad FireworkProperties
        {
            get;
            set;
        }

        [Description("Properties for the explosion burst particles spawned when the fireworks explode.")]
        public YInitialPropertiesForQuad ExplosionProperties
        {
            get;
            set;
        }

        [Description("Properties for the smoke particles spawned when the fireworks explode.")]
        public YInitialPropertiesForQuad SmokeProperties
        {
            get;
            set;
        }

        [Description("Minimum number of particles in the fireworks explosion."), DefaultValue(5)]
        public int MinExplosionParticles
        {
            get;
            set;
        }

        [Description("Maximum number of particles in the fireworks explosion."), DefaultValue(100)]
        public int MaxExplosionParticles
        {
            get;
            set;
        }

        [Description("Number of fireworks shot per second."), DefaultValue(1)]
        public int BasePerSec
        {
            get;
            set;
        }

        /// <summary>
        /// Returns a separate options object: new FireworksPSOptions() first applies the
        /// constructor defaults, and then each value is overwritten from this instance.
        /// </summary>
        public override IEmitterOptions Copy()
        {
            FireworksPSOptions options = new FireworksPSOptions();
            
            options.MinExplosionParticles = this.MinExplosionParticles;
            options.MaxExplosionParticles = this.MaxExplosionParticles;
            // Each preset is passed through the YInitialPropertiesForQuad constructor, so the copy
            // holds new preset objects rather than references to this object's presets.
            options.FireworkProperties = new YInitialPropertiesForQuad(this.FireworkProperties);
            options.ExplosionProperties = new YInitialPropertiesForQuad(this.ExplosionProperties);
            options.SmokeProperties = new YInitialPropertiesForQuad(this.SmokeProperties);
            options.BasePerSec = this.BasePerSec;

            // LastLoc and Steadiness belong to EmitterOptionsLastLocTemplate and are copied
            // explicitly, or the copy would keep whatever a new instance starts with.
            options.LastLoc = this.LastLoc;
            options.Steadiness = this.Steadiness;

            return options;
        }
    }
}
