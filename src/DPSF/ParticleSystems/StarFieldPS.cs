using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;
using Yargis;
namespace DPSF.ParticleSystems
{


    /// <summary>
    /// A sprite based particle system that represents a star field in either a circular or 
    /// rectangular zone using 5 different star textures (most being white colored, the rest 
    /// being colored blue, red, or yellow) with each emitter having its own circular or 
    /// box zone and the stars twinkling with different speeds and colors over their lifetime.
    /// </summary>
    [System.Serializable]
    public partial class StarFieldPS : MESpriteTexCoordsPS<StarFieldOptions>, IDPSFParticleSystem, IPerformanceTunablePS
    {
        #region Private Member Variables

        internal float performance = 1f;

        #endregion

        #region Constructors

        /// <summary>
        /// Required by Managed Extended particles for loading from content pipeline.
        /// </summary>
        public StarFieldPS(Game cGame)
            : base(cGame) { }

        #endregion

        #region Texture Coordinates

        /// <summary>
        /// Five 256-pixel cells side by side in one row of the star texture, with one cell chosen
        /// per star.
        /// </summary>
        static Rectangle[] texCoords = new Rectangle[5]
        {
            new Rectangle(0 * 256, 0, 256, 256),
            new Rectangle(1 * 256, 0, 256, 256),
            new Rectangle(2 * 256, 0, 256, 256),
            new Rectangle(3 * 256, 0, 256, 256),
            new Rectangle(4 * 256, 0, 256, 256),
        };

        #endregion

        #region IPerformanceTunablePS Implementation

        public void SetPerformanceLevel(float _performance)
        {
            // Update reads this value on every frame, so a change alters star counts from the next
            // update on.
            performance = _performance;
        }

        #endregion

        #region Abstract Particle System Class Method Implementations

        protected override void InitializeRenderProperties()
        {
            base.InitializeRenderProperties();

            // Alpha blending with the default depth state makes stars both write and test depth.
            this.RenderProperties.BlendState = BlendState.AlphaBlend;
            this.RenderProperties.DepthStencilState = DepthStencilState.Default;
        }

        /// <summary>
        /// Updates the emitters based off options data.
        /// </summary>
        /// <param name="fElapsedTimeInSeconds">The elapsed time, in seconds, since the last frame.</param>
        protected override void AfterUpdate(float fElapsedTimeInSeconds)
        {
            this.ForAllEmitters((ps, options, emitter) =>
                {
                    var starOptions = options as StarFieldOptions;
                    starOptions.Update(fElapsedTimeInSeconds);
                }
            );
        }

        /// <summary>
        /// Load event handlers method set.
        /// </summary>
        protected override void Initialize()
        {
            this.PerformAutoInit("StarField", "Particle3DSample/Sprites/Stars", this.LoadStarField);
        }

        #endregion

        #region Particle Events

        /// <summary>
        /// Method that handles destroying orphaned particles that do not have living emitters.
        /// </summary>
        /// <param name="cParticle">The particle to check type and handle.</param>
        /// <param name="fElapsedTimeInSeconds">The elapsed time, in seconds, since the last frame.</param>
        protected void DestroyUnowned(SpriteTexCoordsParticle cParticle, float fElapsedTimeInSeconds)
        {
            if (cParticle == null) return;  // No particle passed in.
            if (cParticle.Emitter == null || !(cParticle.Emitter is OptionsParticleEmitter)) return; // No emitter on particle or it is not an optional template emitter.

            var options = cParticle.Options as StarFieldOptions;
            // A star whose emitter is no longer in this system's emitter list is hidden, and
            // setting its normalized time to 1 ends its life.
            if (options.DestroyUnowned) // If true, kill particles that do not have emitters attached.
            {
                if (!this.Emitters.Contains(cParticle.Emitter))
                {
                    cParticle.Visible = false;
                    cParticle.NormalizedElapsedTime = 1.0f;
                }
            }
        }

        /// <summary>
        /// Decrements the star count of the particle's emitter options when a star is destroyed.
        /// </summary>
        /// <param name="cParticle">The particle to check type and handle.</param>
        /// <param name="fElapsedTimeInSeconds">The elapsed time, in seconds, since the last frame.</param>
        protected void DestroyStar(SpriteTexCoordsParticle cParticle, float fElapsedTimeInSeconds)
        {
            if (cParticle == null) return;  // No particle passed in.
            if (cParticle.Emitter == null || !(cParticle.Emitter is OptionsParticleEmitter)) return; // No emitter on particle or it is not an optional template emitter.

            var options = cParticle.Options as StarFieldOptions;
            if (options.UseNumberOfParticles)
            {
                // Keeps LapseCount in step with the live star count, so Update can burst only the
                // shortfall.
                options.LapseCount--;
            }
        }

        /// <summary>
        /// Initializes particle properties for each individual particle.
        /// </summary>
        /// <param name="p">The particle to initialize.</param>
        public void InitializeStar(SpriteTexCoordsParticle p)
        {
            var options = PHelp.SetUpParticle<StarFieldOptions>(this, p);
            if (PHelp.EndOptionlessParticle(this, p, options)) return;


            // Life spans from half to double AvgLife; with the default of 90 that is 45 to 180
            // seconds.
            p.Lifetime = this.RandomNumber.Between(options.AvgLife / 2, options.AvgLife * 2);

            // Calculate position of star inside the emitting region.
            if (options.AreaType == ZoneType.Circle)
            {
                // Circle zones place stars on the sphere's surface, whereas box zones place them
                // inside the volume.
                p.Position = Rand.PointOnSphere(options.CircleSize);
            }
            else if (options.AreaType == ZoneType.Box)
            {
                p.Position = Rand.PointInsideBox(options.BoxSize);
            }

            // This distance is worked out here but not used later in this method.
            var dist = Yargis.CalculationHelp.Distance3D(this.Emitter.PositionData.Position, p.Position); // Distance to emitter for fallout.

            // Set particle size.
            p.StartSize = Rand.Float(options.MinSize, options.MaxSize);

            // Set color for twinkle, which is a bit tricky ;).
            float colorVar = .025f;
            float brightVar = .1f;
            p.Rotation = Rand.Angle();
            p.RotationalVelocity = Rand.Angle(-0.1f, 0.1f);
            // With 20 outcomes, 17 in 20 stars are white, and one in 20 each is red, blue or
            // yellow.
            int colorRoll = Rand.Int(20);
            if (colorRoll > 2) { p.StartColor = Color.White; } else if (colorRoll == 2) { p.StartColor = new Color(255, 120, 120); } else if (colorRoll == 1) { p.StartColor = new Color(120, 120, 255); } else { p.StartColor = new Color(255, 255, 120); }
            // A small per-channel tint of up to 0.025 is added first, then a shared brightness
            // shift of up to 0.1.
            p.StartColor = p.StartColor.Add(Rand.Float(-colorVar, colorVar), Rand.Float(-colorVar, colorVar), Rand.Float(-colorVar, colorVar));
            p.StartColor = p.StartColor.Add(Rand.Float(-brightVar, brightVar));

            Rectangle randTexCoord = texCoords[Rand.Index(texCoords)];
            p.SetTextureCoordinates(randTexCoord); // Sets the random texture coordinates.
            p.Visible = true;
            // The offset is rotated by the emitter orientation before being moved to the emitter
            // position, so zones turn with the emitter.
            p.Position = Vector3.Transform(p.Position, this.Emitter.OrientationData.Orientation);
            p.Position += this.Emitter.PositionData.Position;

            // Must pair with the decrement in DestroyStar, or the burst shortfall in Update
            // drifts.
            if (options.UseNumberOfParticles) //Used for keeping track of number of particles.
            {
                options.LapseCount++;
            }
        }

        #endregion

        #region Generic Particle handlers

        /// <summary>
        /// Linearly interpolates a particle's size between the initial size and two-thirds its initial size.
        /// </summary>
        protected void SizeBasedOnLifetime(SpriteTexCoordsParticle cParticle, float fElapsedTimeInSeconds)
        {
            // Size swings between two thirds of StartSize and full StartSize as the twinkle value
            // goes from 0 to 1.
            cParticle.Size = MathHelper.Lerp(cParticle.StartSize / 3 * 2, cParticle.StartSize, TwinkleFunction(cParticle));
        }

        /// <summary>
        /// Linearly interpolates a particle's alpha and color between two values.
        /// </summary>
        protected void AlphaBasedOnLifetime(SpriteTexCoordsParticle cParticle, float fElapsedTimeInSeconds)
        {
            // Keeps a star fully transparent for its first 0.1 seconds, then lets it dip to 60% at
            // the low point of the twinkle.
            Color start = cParticle.ElapsedTime < 0.1f ? cParticle.StartColor * 0 : cParticle.StartColor * .6f;
            Color dest = cParticle.StartColor;
            cParticle.Color = Color.Lerp(start, dest, TwinkleFunction(cParticle));
        }

        /// <summary>
        /// Stars stay where they are created, turn slowly and twinkle in size and brightness;
        /// stars whose emitter is gone, or beyond the wanted number, are removed.
        /// </summary>
        public void LoadStarField()
        {
            this.ParticleInitializationFunction = InitializeStar;
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
            this.ParticleEvents.AddEveryTimeEvent(SizeBasedOnLifetime);
            this.ParticleEvents.AddEveryTimeEvent(AlphaBasedOnLifetime);
            this.ParticleEvents.AddEveryTimeEvent(DestroyUnowned);
            // DestroyStar counts a star off, so it runs once, in the last update of the star's life.
            this.ParticleEvents.AddEveryTimeEvent((p, dt) => { if (p.NormalizedElapsedTime >= 1f || p.Lifetime - p.ElapsedTime <= dt) DestroyStar(p, dt); }, 200);
        }

        protected static float TwinkleFunction(SpriteTexCoordsParticle p)
        {
            if (p == null) return 1;
            if (p.Emitter == null || !(p.Emitter is OptionsParticleEmitter)) return 1;

            // The squared sine stays between 0 and 1 and peaks every Pi / TwinkleSpeedRatio
            // seconds; the default ratio of 1 gives about 3.14 seconds.
            return (float)Math.Pow(Math.Sin((p.Options as StarFieldOptions).TwinkleSpeedRatio * p.ElapsedTime), 2);
        }


        #endregion



    }

    public class StarFieldOptions : EmitterOptionsTemplate
    {
        #region Constructors

        public StarFieldOptions()
            : base()
        {
            this.AreaType = ZoneType.Box;

            // Region Size
            BoxSize = new Vector3(7000, 7000, 450);
            CircleSize = 500;

            // Lights
            this.TwinkleSpeedRatio = 1f;
            this.MinSize = 18;
            this.MaxSize = 75;
            this.AvgLife = 90;

            // Emission Options
            this.Density = 1.3e-5f;
            this.UseNumberOfParticles = true;
            this.NumberOfParticles = 350;
            this.CreateTime = 1;

            this.DestroyUnowned = true;
        }

        public StarFieldOptions(StarFieldOptions toCopy)
            : base()
        {
            // Lights
            this.TwinkleSpeedRatio = toCopy.TwinkleSpeedRatio;

            // Region Type
            this.CircleSize = toCopy.CircleSize;
            this.BoxSize = toCopy.BoxSize;
            this.AreaType = toCopy.AreaType;
            this.MaxSize = toCopy.MaxSize;
            this.MinSize = toCopy.MinSize;
            this.AvgLife = toCopy.AvgLife;

            // Emission Options
            this.Density = toCopy.Density;
            this.UseNumberOfParticles = toCopy.UseNumberOfParticles;
            this.NumberOfParticles = toCopy.NumberOfParticles;
            this.CreateTime = toCopy.CreateTime;

            this.DestroyUnowned = toCopy.DestroyUnowned;
        }

        #endregion

        #region Public Properties

        private ZoneType _AreaType;
        public ZoneType AreaType
        {
            get { return _AreaType; }
            set { _AreaType = value; }
        }

        private Vector3 _BoxSize;
        public Vector3 BoxSize
        {
            get { return _BoxSize; }
            set { _BoxSize = value; }
        }

        private float _CircleSize;
        public float CircleSize
        {
            get { return _CircleSize; }
            set { _CircleSize = value; }
        }

        private float _TwinkleSpeedRatio;
        public float TwinkleSpeedRatio
        {
            get { return _TwinkleSpeedRatio; }
            set { _TwinkleSpeedRatio = value; }
        }

        /// <summary>
        /// The minimum size a star may be, by default.
        /// </summary>
        [DefaultValue(18f)]
        public float MinSize { get; set; }
        /// <summary>
        /// The maximum size a star may be, by default.
        /// </summary>
        [DefaultValue(75f)]
        public float MaxSize { get; set; }
        public float AvgSize { get { return (this.MinSize + this.MaxSize) / 2.0f; } }

        /// <summary>
        /// Sets or gets the average life span of a star when particle spawned; default of 90 seconds.
        /// </summary>
        [DefaultValue(90f)]
        public float AvgLife { get; set; }

        private float _Density;
        /// <summary>
        /// The density of stars, which is ratio to number per area in square units specified by type.
        /// </summary>
        public float Density
        {
            get { return _Density; }
            set { _Density = value; }
        }

        /// <summary>
        /// Sets or gets the boolean indicator as to whether or not to use the number of particles for star count.
        /// </summary>
        [DefaultValue(true)]
        public bool UseNumberOfParticles { get; set; }

        /// <summary>
        /// The desired number of particles on screen from this emitter.
        /// </summary>
        [DefaultValue(350)]
        public int NumberOfParticles { get; set; }

        /// <summary>
        /// Box zones use the diagonal length, whereas circle zones use radius squared, which is not
        /// the same area measure used in Update.
        /// </summary>
        float SizeForOptions()
        {
            if (this.AreaType != ZoneType.Box)
            {
                return CircleSize * CircleSize;
            }
            return this.BoxSize.Length();
        }

        /// <summary>
        /// The number of particles defined by size of emitter and star density.
        /// </summary>
        [IgnoreDataMember]
        public float NumberOfParticlesDensity
        {
            get
            {
                // A zero size would give a divide by zero, so the density reads as zero instead.
                if (SizeForOptions() == 0) return 0;
                return (float)NumberOfParticles / SizeForOptions();
            }
            // The setter rounds to a whole count; for example, a circle of radius 500 at a density
            // of 0.001 gives 250 particles.
            set { NumberOfParticles = (int)Math.Round(SizeForOptions() * value); }
        }

        private float _CreateTime;
        /// <summary>
        /// When UseNumberOfParticles is true, this controls the time needed to create all particles. Zero or negative are invalid.
        /// </summary>
        [DefaultValue(1f)]
        [Description("When UseNumberOfParticles is true, this controls the time needed to create all particles. Zero or negative are invalid.")]
        public float CreateTime
        {
            get { return _CreateTime; }
            set
            {
                // Written as not greater than zero so that NaN is rejected as well as zero and
                // negative values.
                if (!(value > 0))
                {
                    throw new ArgumentOutOfRangeException("Value must be positive.", "Emitter creation time needed when using bursted particles.");
                }
                _CreateTime = value;
            }
        }

        #endregion

        #region Option Implementation Help

        /// <summary>
        /// Whether or not to destroy the star particles when their emitters are destroyed.
        /// </summary>
        [DefaultValue(true)]
        public bool DestroyUnowned { get; set; }

        /// <summary>
        /// Updates various options independent of emitters to maintain inclusion logic.
        /// </summary>
        /// <param name="fElapsedTimeInSeconds">Elapsed time in seconds for frames.</param>
        public void Update(float fElapsedTimeInSeconds)
        {
            if (this.Emitter == null)
            {
                return;
            }
            float surface_area = 1;
            float performance = 1.0f;

            {
                var ps = this.System as StarFieldPS;
                if (ps != null)
                {
                    performance = ps.performance;
                }
            }

            if (this.AreaType == ZoneType.Box)
            {
                // Only X and Y count towards the area, so box depth does not change the star
                // count.
                surface_area = this.BoxSize.X * this.BoxSize.Y;
            }

            if (this.AreaType == ZoneType.Circle)
            {
                surface_area = MathHelper.Pi * (float)Math.Pow(this.CircleSize, 2);
            }

            if (this.UseNumberOfParticles)
            {
                // Burst mode emits only the shortfall below the target; with the defaults at full
                // performance the target is 350 * 0.2 + 350 * 0.8 = 350.
                this.Emitter.ParticlesPerSecond = this.NumberOfParticles / CreateTime;
                this.Emitter.EmitParticlesAutomatically = false;
                // 20% of the count is always kept, and the other 80% scales with performance; at
                // 0.5 performance, 350 becomes 70 + 140 = 210.
                CountTarget = (int)Math.Round(NumberOfParticles * 0.2f + (NumberOfParticles * CHAOS * performance));
                // Clamped at zero so that a surplus of live stars never requests a negative burst.
                this.Emitter.BurstParticles = Math.Max(0, CountTarget - LapseCount);
            }
            else
            {
                // In density mode the count becomes a rate instead; the default box gives
                // 49,000,000 / 46.5 * 1.3e-5, about 13.7 per second.
                var particleCount = surface_area / this.AvgSize * this.Density;
                particleCount = particleCount * 0.2f + (particleCount * CHAOS * performance);
                this.Emitter.ParticlesPerSecond = particleCount;
            }
        }

        private const float CHAOS = 0.8f;

        /// <summary>
        /// Required method to properly implement options structure copying.
        /// </summary>
        public override IEmitterOptions Copy()
        {
            return new StarFieldOptions(this);
        }

        internal int CountTarget;
        internal int LapseCount;

        #endregion

    }
}
