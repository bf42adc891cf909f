/*
 * Produces a ball of small spinning sparks. Each spark is spawned at a random point within radius
 * on a circle, turned by the emitter's orientation and offset to the emitter's position.
 * SetupDefaultEventsForSparkBall derives size and velocity ranges from radius and reads the
 * colours when it is called, so those fields need to be set before it runs. Particles drift, spin,
 * change size and colour, fade, and shift by emitter movement scaled by 0.9. AfterUpdate saves the
 * emitter position that this shift is measured from.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace DPSF.ParticleSystems
{
    #region PlasmaBallSparkBallParticleSystem
    /// <summary>
    /// KEYWORDS: Events
    /// </summary>
    [System.Serializable]
    internal sealed class PlasmaBallSparkBallParticleSystem : DefaultTexturedQuadParticleSystem
    {
        #region Private Member Variables
        /// <summary>
        /// Flipped by ToggleAdditiveAlphaBlending to choose the blend state.
        /// </summary>
        private bool mbUseAdditiveBlending;
        /// <summary>
        /// Emitter position saved each update; the tracking step subtracts it from the current
        /// position.
        /// </summary>
        private Vector3 lastEmitterPos = new Vector3();
        #endregion

        /// <summary>
        /// Spawn-circle radius, which also sets the maximum size and the speed range at setup.
        /// </summary>
        public float radius = 90;
        public float densityFactor = .11f;
        /// <summary>
        /// color1 and color2 are swapped between the start and end colour ranges.
        /// </summary>
        public Color color1 = Color.Indigo;
        public Color color2 = Color.Cyan;

        public bool maintainEffectWhileMoving = true;
        /// <summary>
        /// Ratio 0.9 makes sparks follow 90% of each emitter move, so after a 10-unit move they
        /// trail by 1 unit.
        /// </summary>
        public float maintainEffectWhileMovingRatio = .9f;
        

        // ***********************************************************
        #region Constructor
        public PlasmaBallSparkBallParticleSystem(Game game)
            : base(game)
        {
        }
        #endregion


        // ***********************************************************
        #region Destroy, Reset, & InitializeParticleSystem
        protected override void InitializeRenderProperties()
        {
	        // Runs first so the blend state chosen below is the one kept.
	        base.InitializeRenderProperties();

	        // False and then toggled leaves additive blending on.
	        mbUseAdditiveBlending = false;			    //Set to false to use Alpha blending, true for Additive
	        ToggleAdditiveAlphaBlending();			    //Toggles the current blending mode between additive and alpha blending
        }

        protected override void AfterInitialize()
        {
        }

        protected override void AfterDestroy()
        {
        }

        #endregion


        // ***********************************************************
        #region Update, Draw, and Handle Window Size Changes
        protected override void AfterUpdate(float fElapsedTimeInSeconds)
        {
            // Saved after each update so the next tracking step measures movement since this one.
            lastEmitterPos = Emitter.PositionData.Position;
        }

        protected override void AfterDraw()
        {
        }
        #endregion


        // ***********************************************************
        #region Particle Events Setup
        public void SetupDefaultEventsForSparkBall()
        {
            //Set which method will be responsible for initializing every particle
            ParticleInitializationFunction = particle =>
                {
                    // Orientation is set to identity during the shared initializer and restored
                    // after it, leaving the emitter unchanged.
                    var orientation = Emitter.OrientationData.Orientation;
                    Emitter.OrientationData.Orientation = Quaternion.Identity;

                    InitializeParticleUsingInitialProperties(particle);

                    Emitter.OrientationData.Orientation = orientation;

                    // Random spawn point within radius, before orientation and emitter offset are
                    // applied.
                    particle.Position = PHelp.GetRandomCoorsInsideCircle(RandomNumber, radius);
                    // Rotating by the restored orientation tilts the spawn circle with the
                    // emitter.
                    particle.Position = Vector3.Transform(particle.Position, Emitter.OrientationData.Orientation);
                    particle.Position += Emitter.PositionData.Position;
                };

	        //Set the particle events that will occur at specific times during a particle's update
	        ParticleEvents.RemoveAllEvents();
	        // Motion, rotation, size and colour run first, then tracking and fade, with camera
	        // facing last on the final position.
	        ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAndVelocityUsingAcceleration);
	        ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
            ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionUsingVelocity);
	        ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
	        ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleToTrackEmitterMovement);
	        ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut);
	        ParticleEvents.AddEveryTimeEvent(UpdateParticleToFaceTheCamera);


	        ///////////////////////////////////////////////////////////////////////////////
            //Set the default initial properties for all particles of this particle system
	        ///////////////////////////////////////////////////////////////////////////////
            
            Emitter.PositionData.Position = new Vector3(0f, 0f, 0f);

            // Each spark lives 0.1 to 0.5 seconds.
            InitialProperties.LifetimeMin = .1f;
            InitialProperties.LifetimeMax = .5f;

            InitialProperties.PositionMin = Vector3.Zero;
            InitialProperties.PositionMax = Vector3.Zero;

            // Maximum size is the mean of 100 and radius: radius 90 gives 95, and radius 50 gives
            // 75.
            InitialProperties.StartSizeMin = 5f;
            InitialProperties.StartSizeMax = (100f + radius ) / 2f; ;
            InitialProperties.EndSizeMin = 5f;
            InitialProperties.EndSizeMax = (100f + radius) / 2f;

            InitialProperties.StartColorMin = color1;
            InitialProperties.StartColorMax = color2;
            InitialProperties.EndColorMin = color2;
            InitialProperties.EndColorMax = color1;
            // True here, unlike the flashing-spark system.
            InitialProperties.InterpolateBetweenMinAndMaxColors = true;

            InitialProperties.RotationMin.Z = 0;
            InitialProperties.RotationMax.Z = MathHelper.TwoPi;

            // Each velocity axis ranges over plus or minus a quarter of radius: ±22.5 for radius
            // 90.
            InitialProperties.VelocityMin = new Vector3(-radius * .25f);
            InitialProperties.VelocityMax = new Vector3(radius * .25f);
            InitialProperties.AccelerationMin = Vector3.Zero;
            InitialProperties.AccelerationMax = Vector3.Zero;

            // Spin up to two full turns per second in either direction.
            InitialProperties.RotationalVelocityMin.Z = -MathHelper.TwoPi * 2f;
            InitialProperties.RotationalVelocityMax.Z = MathHelper.TwoPi * 2;
        }


        /// <summary>
        /// Same steps as the initializer installed in SetupDefaultEventsForSparkBall.
        /// </summary>
        public void InitializeParticleCirclePS(DefaultTexturedQuadParticle particle)
        {
            var orientation = Emitter.OrientationData.Orientation;
            Emitter.OrientationData.Orientation = Quaternion.Identity;

            InitializeParticleUsingInitialProperties(particle);

            Emitter.OrientationData.Orientation = orientation;

            particle.Position = PHelp.GetRandomCoorsInsideCircle(RandomNumber, radius);
            particle.Position = Vector3.Transform(particle.Position, Emitter.OrientationData.Orientation);
            particle.Position += Emitter.PositionData.Position;
        }

        /// <summary>
        /// Shifts by the emitter's movement since the last update times the ratio, only while
        /// maintainEffectWhileMoving is true.
        /// </summary>
        public void UpdateParticleToTrackEmitterMovement(DefaultTexturedQuadParticle p, float dt)
        {
            if (maintainEffectWhileMoving)
            {
                var distanceMoved = Emitter.PositionData.Position - lastEmitterPos;
                p.Position += distanceMoved * maintainEffectWhileMovingRatio;
            }
        }

        /// <summary>
        /// Linear shrink: StartSize 40 at normalized time 0.5 gives 20.
        /// </summary>
        protected void UpdateParticleSizeUsingNormalizedElapsedTimeAsScaler(DefaultTexturedQuadParticle p, float fElapsedTimeInSeconds)
        {
            float fNormalizedElapsedTime = p.NormalizedElapsedTime;
            p.Size = (1 - fNormalizedElapsedTime) * p.StartSize;
        }
        #endregion Particle Events Setup

        #region Public Methods
        /// <summary>
        /// Toggles between using either additive or alpha blending for this particle system.
        /// </summary>
        public void ToggleAdditiveAlphaBlending()
        {
            // Each call switches modes, so two calls restore the original blend state.
            mbUseAdditiveBlending = !mbUseAdditiveBlending;

            if (mbUseAdditiveBlending == true)
                RenderProperties.BlendState = BlendState.Additive;
            else
                RenderProperties.BlendState = BlendState.AlphaBlend;
        }
        #endregion Public Methods
    }
    #endregion PlasmaBallSparkBallParticleSystem
}
