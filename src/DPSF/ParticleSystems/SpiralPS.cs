using System.Collections.Generic;
using Microsoft.Xna.Framework;
using XEL;
using DPSF.ParticleSystems;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// A sprite based particle system that represents many 2D arms (three by default) 
    /// rotating around the Z-axis with the particles traveling out along those arms.
    /// </summary>
    [System.Serializable]
    public partial class SpiralPS : MESpritePS<SpiralPSOptions>
    {
        #region Constructors

        /// <summary>
        /// Required by Managed Extended particles for loading from content pipeline.
        /// </summary>
        public SpiralPS(Game cGame)
            : base(cGame)
        {
        }

        #endregion

        #region Abstract Particle System Class Method Implementations

        protected override void AfterInitialize()
        {
        }

        /// <summary>
        /// Update the options rotation values.
        /// </summary>
        /// <param name="time">The elapsed time, in seconds, since the last frame.</param>
        protected override void AfterUpdate(float time)
        {
            // Runs before the option check below, so last locations stay current even when emitter
            // and option counts differ.
            this.UpdateMultipleLastLocations();

            // Verify we have an appropriate number of options for the number of emitters.
            if (this.Emitters.Count != this.Options.Count) return;

            // Options are looked up by emitter ID, so this loop only touches options whose emitter
            // is still in the list.
            for (int index = 0; index < this.Emitters.Count; index++)
            {
                var options = this.Options[this.Emitters.IDs[index]] as SpiralPSOptions;
                options.ColorCycleAge += time;
                // A frame longer than ColorCycleLife still moves the index by only one step, and
                // the leftover time is dropped because the age is reset to zero.
                if (options.ColorCycleLife <= options.ColorCycleAge)
                {
                    options.ColorCycleAge = 0;
                    options.ColorIndex++;
                    // ColorIndex can reach Colors.Count before it wraps; the particle initializer
                    // maps any index past the end back to zero.
                    if (options.ColorIndex > options.Colors.Count)
                    {
                        options.ColorIndex = 0;
                    }
                }

                // CurrentRotation is never wrapped, so it keeps growing; at the default Pi per
                // second it gains about 188 radians a minute.
                options.CurrentRotation += options.SpinSpeed * time;
            }
        }

        /// <summary>
        /// Load event handlers method set.
        /// </summary>
        protected override void Initialize()
        {
            this.PerformAutoInit("SpiralPS", "Particle3DSample/Sprites/Streak", LoadSpiralEvents);
        }

        /// <summary>
        /// Initializes particle properties for each individual particle.
        /// </summary>
        /// <param name="p">The particle to initialize.</param>
        /// <summary>
        /// Spiral arms fly outward while following the emitter, changing size and colour and
        /// fading.
        /// </summary>
        public void LoadSpiralEvents()
        {
            this.ParticleInitializationFunction = InitializeSpiralParticle;
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionUsingVelocity);
            this.ParticleEvents.AddEveryTimeEvent(this.KeepSteady);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);
        }

        public void InitializeSpiralParticle(SpriteParticle p)
        {
            var options = PHelp.SetUpParticle<SpiralPSOptions>(this, p);
            if (PHelp.EndOptionlessParticle(this, p, options)) return;

            // Set particle lifetime.
            p.Lifetime = options.MaxLife;

            // Choose and set color based on custom intervals and emitter's hue offset.
            if (options.Colors.Count != 0)
            {
                // Adds a random offset of up to ColorVariance times the colour count; with 8
                // colours and 0.1 variance the cast gives 0, so no offset is added.
                int colorIndex = options.ColorIndex + Rand.Int((int)(options.ColorVariance * options.Colors.Count));
                // Any index past the end falls back to the first colour rather than wrapping by
                // modulo.
                if (colorIndex > options.Colors.Count - 1)
                {
                    colorIndex = 0;
                }
                // The end colour is the next entry in the list, wrapping to the first after the
                // last entry.
                int nextColorIndex = colorIndex + 1;
                if (nextColorIndex > options.Colors.Count - 1)
                {
                    nextColorIndex = 0;
                }
                // Half the particles use the list colours exactly, and the rest are blended part
                // way toward silver by a random amount.
                if (Rand.Bool())
                {
                    p.StartColor = options.Colors[colorIndex];
                    p.EndColor = options.Colors[nextColorIndex];
                }
                else
                {
                    p.StartColor = Color.Lerp(options.Colors[colorIndex], Color.Silver, Rand.Float());
                    p.EndColor = Color.Lerp(options.Colors[nextColorIndex], Color.Silver, Rand.Float());
                }
            }
            // One random shift of up to 0.2 in either direction is applied, including when Colors
            // is empty and the start colour was never set here.
            p.StartColor = p.StartColor.Add(Rand.Float(.2f) * Rand.Sign());

            // Set size
            p.StartSize = options.StartSize * Rand.Float(.5f, 1.5f);
            p.EndSize = options.EndSize * Rand.Float(.5f, 1.5f);

            // Set ray angle and velocity
            float angle = (Rand.Int(options.NumArms) * MathHelper.TwoPi / options.NumArms) + options.CurrentRotation;
            p.Velocity = options.OutSpeed * Vector3.Transform(Vector3.Right, Matrix.CreateRotationZ(angle));

            // Spawns inside a sphere sized at 15% of the full travel distance; with the defaults
            // that is 200 * 1.5 * 0.15 = 45 units.
            p.Position = Rand.PointInsideSphere(options.OutSpeed * options.MaxLife * .15f);

            PHelp.FinishInitializingEmitterFollowingParticle(this, p);
        }

        /// <summary>
        /// Overrides default options properties.
        /// </summary>
        /// <param name="options">The emitter options with new values.</param>
        /// <returns>The new emitter.</returns>
        public override ParticleEmitter CreateEmitter(SpiralPSOptions options)
        {
            var newEmitter = base.CreateEmitter(options);
            // Replaces the emission rate the base emitter was created with, so every spiral
            // emitter starts at 80 particles per second.
            newEmitter.ParticlesPerSecond = 80.0f;
            return newEmitter;
        }

        #endregion
    }

    /// <summary>
    /// Per-emitter settings for SpiralPS. They also hold the running rotation and colour-cycle
    /// state, which AfterUpdate advances every frame.
    /// </summary>
    public class SpiralPSOptions : EmitterOptionsLastLocTemplate
    {
        #region Constructors

        /// <summary>
        /// Initializes default options.
        /// </summary>
        public SpiralPSOptions()
            : base()
        {
            // Pi radians per second gives one full turn of the arms every 2 seconds.
            this.SpinSpeed = MathHelper.Pi;
            this.OutSpeed = 200;

            this.MaxLife = 1.5f;

            this.NumArms = 3;

            // Starts empty, so particles get no list colour until colours are added, for example
            // from CreateRainbow.
            this.Colors = new List<Color>();
            this.ColorVariance = 0.1f;
            this.ColorCycleLife = .1f;

            this.StartSize = 100;
            this.EndSize = 10;

            this.CurrentRotation = 0;

            this.ColorIndex = 0;
            this.ColorCycleAge = 0;

            this.Steadiness = .95f;
        }

        /// <summary>
        /// Required method to properly implement options structure copying.
        /// </summary>
        /// <param name="o">Operand.</param>
        public SpiralPSOptions(SpiralPSOptions o)
            : base(o)
        {
            this.SpinSpeed = o.SpinSpeed;
            this.OutSpeed = o.OutSpeed;

            this.MaxLife = o.MaxLife;

            this.StartSize = o.StartSize;
            this.EndSize = o.EndSize;

            this.NumArms = o.NumArms;

            this.CurrentRotation = o.CurrentRotation;

            this.ColorIndex = o.ColorIndex;
            this.ColorVariance = o.ColorVariance;
            this.ColorCycleLife = o.ColorCycleLife;
            this.ColorCycleAge = o.ColorCycleAge;
            // Copies the colour list into a new list so that a copy cycling its colours does not
            // share the list with the original.
            this.Colors = new List<Color>(o.Colors);

            this.LastLoc = o.LastLoc;
            this.Steadiness = o.Steadiness;
        }

        #endregion

        #region Public Properties

        private float _SpinSpeed;
        public float SpinSpeed
        {
            get { return _SpinSpeed; }
            set { _SpinSpeed = value; }
        }

        private float _OutSpeed;
        public float OutSpeed
        {
            get { return _OutSpeed; }
            set { _OutSpeed = value; }
        }

        private float _MaxLife;
        public float MaxLife
        {
            get { return _MaxLife; }
            set { _MaxLife = value; }
        }

        private float _StartSize;
        public float StartSize
        {
            get { return _StartSize; }
            set { _StartSize = value; }
        }

        private float _EndSize;
        public float EndSize
        {
            get { return _EndSize; }
            set { _EndSize = value; }
        }

        private int _NumArms;
        public int NumArms
        {
            get { return _NumArms; }
            set { _NumArms = value; }
        }

        private float _CurrentRotation;
        public float CurrentRotation
        {
            get { return _CurrentRotation; }
            set { _CurrentRotation = value; }
        }

        private int _ColorIndex;
        public int ColorIndex
        {
            get { return _ColorIndex; }
            set { _ColorIndex = value; }
        }

        private float _ColorVariance;
        public float ColorVariance
        {
            get { return _ColorVariance; }
            set { _ColorVariance = value; }
        }

        private float _ColorCycleLife;
        public float ColorCycleLife
        {
            get { return _ColorCycleLife; }
            set { _ColorCycleLife = value; }
        }

        private float _ColorCycleAge;
        public float ColorCycleAge
        {
            get { return _ColorCycleAge; }
            set { _ColorCycleAge = value; }
        }

        private List<Color> _Colors;
        public List<Color> Colors
        {
            get { return _Colors; }
            set { _Colors = value; }
        }

        #endregion

        #region Static Create Options Methods

        /// <summary>
        /// Creates and returns a list of colors for a rainbow color cycle effect.
        /// </summary>
        /// <returns>A list of colors for a rainbow.</returns>
        public static List<Color> CreateRainbow()
        {
            var newRainbow = new List<Color>();

            newRainbow.Add(Color.HotPink);
            newRainbow.Add(Color.Yellow);
            newRainbow.Add(Color.LimeGreen);
            newRainbow.Add(Color.Cyan);
            newRainbow.Add(Color.Blue);
            newRainbow.Add(Color.Indigo);
            newRainbow.Add(Color.Violet);
            newRainbow.Add(Color.Magenta);

            return newRainbow;
        }

        #endregion

        #region IEmitterOptions Method

        /// <summary>
        /// Required method to properly implement options structure copying.
        /// </summary>
        public override IEmitterOptions Copy()
        {
            return new SpiralPSOptions(this);
        }

        #endregion

    }
}
