/*
 * Spawns very short-lived flashing sparks at the emitter's exact position, sized around the size
 * field and coloured between color1 and color2, each with a random roll and turned to face the
 * camera. SetupDefaultEventsForPlasmaBallFlashingSparks copies size and the colours into
 * InitialProperties when it is called, so changes to those fields made afterwards only apply once
 * it runs again. Each update, the particles shift by how far the emitter moved since the previous
 * update, scaled by maintainEffectWhileMovingRatio. AfterUpdate keeps the emitter position that
 * this shift is measured from.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace DPSF.ParticleSystems
{
    #region PlasmaBallFlashingSparkParticleSystem
    /// <summary>
    /// KEYWORDS: Emitter
    /// </summary>
    [System.Serializable]
    internal sealed class PlasmaBallFlashingSparkParticleSystem : DefaultTexturedQuadParticleSystem
    {
        #region Private Member Variables

        /// <summary>
        /// Flipped by ToggleAdditiveAlphaBlending; the flipped value decides which blend state gets
        /// assigned.
        /// </summary>
        private bool mbUseAdditiveBlending;
        /// <summary>
        /// Emitter position saved at the end of each update; subtracting it from the current
        /// position gives the emitter's movement since that update.
        /// </summary>
        private Vector3 lastEmitterPos = new Vector3();

        public float speed = 30;
        /// <summary>
        /// Centre of the particle size range, widened by 10 either side at setup; the default 90
        /// gives sizes from 80 to 100.
        /// </summary>
        public float size = 90;
        /// <summary>
        /// The two colours are swapped between the start and end ranges, so a particle can shift
        /// from one towards the other over its life.
        /// </summary>
        public Color color1 = Color.Yellow;
        public Color color2 = Color.Cyan;
        /// <summary>
        /// When true, every particle moves with the emitter; a ratio of 1 keeps them fixed relative
        /// to it, and 0.5 lets them drift back by half of each move.
        /// </summary>
        public bool maintainEffectWhileMoving = true;
        public float maintainEffectWhileMovingRatio = 1f;        
        #endregion

        // ***********************************************************
        #region Constructor
        public PlasmaBallFlashingSparkParticleSystem(Game game)
            : base(game)
        {
        }
        #endregion


        // ***********************************************************
        #region Destroy, Reset, & InitializeParticleSystem
        protected override void InitializeRenderProperties()
        {
	        // Runs before the blend choice below, so the blend state assigned here is the one
	        // kept.
	        base.InitializeRenderProperties();

	        // Setting false and then toggling leaves the system on additive blending.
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
            // Saved after each update, so the next update's tracking step measures only movement
            // made since this one.
            lastEmitterPos = Emitter.PositionData.Position;
        }

        protected override void AfterDraw()
        {
        }
        #endregion


        // ***********************************************************
        #region Particle Events Setup
        public void SetupDefaultEventsForPlasmaBallFlashingSparks()
        {
            //Set which method will be responsible for initializing every particle
            ParticleInitializationFunction = InitializeParticleFlashingSpark;


	        //Set the particle events that will occur at specific times during a particle's update
	        ParticleEvents.RemoveAllEvents();
	        // Fade, size and colour run first, then the emitter-tracking shift, with camera facing
	        // last so it uses the final position.
	        ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
	        ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            // Same shift as UpdateParticleToTrackEmitterMovement: emitter moving from (0,0,0) to
            // (10,0,0) with ratio 1 moves each particle +10 in X.
            ParticleEvents.AddEveryTimeEvent((p, dt) =>
            {
                if (maintainEffectWhileMoving)
                {
                    var distanceMoved = Emitter.PositionData.Position - lastEmitterPos;
                    p.Position += distanceMoved * maintainEffectWhileMovingRatio;
                }
            });
            ParticleEvents.AddEveryTimeEvent(UpdateParticleToFaceTheCamera);


	        ///////////////////////////////////////////////////////////////////////////////
            //Set the default initial properties for all particles of this particle system
	        ///////////////////////////////////////////////////////////////////////////////
            
            Emitter.PositionData.Position = new Vector3(0f, 0f, 0f);

            // Lifetimes of 0.05 to 0.1 seconds mean a spark lasts 3 to 6 updates at 60 updates per
            // second.
            InitialProperties.LifetimeMin = .05f;
            InitialProperties.LifetimeMax = .1f;

            // Left at zero because InitializeParticleFlashingSpark overwrites the position with
            // the emitter's.
            InitialProperties.PositionMin = Vector3.Zero;
            InitialProperties.PositionMax = Vector3.Zero;

            // The int cast drops any fraction, so size 110.5 gives a range of 100 to 120.
            InitialProperties.StartSizeMin = (int)size - 10;
            InitialProperties.StartSizeMax = (int)size + 10;
            InitialProperties.EndSizeMin = (int)size - 10;
            InitialProperties.EndSizeMax = (int)size + 10;

            InitialProperties.StartColorMin = color1;
            InitialProperties.StartColorMax = color2;
            InitialProperties.EndColorMin = color2;
            InitialProperties.EndColorMax = color1;
            InitialProperties.InterpolateBetweenMinAndMaxColors = false;

            InitialProperties.RotationMin = Vector3.Zero;
            // Only Z gets a full-turn maximum, giving each flat spark a random roll.
            InitialProperties.RotationMax.Z = MathHelper.TwoPi;

            // No velocity or acceleration; the only movement comes from the emitter-tracking step.
            InitialProperties.VelocityMin = Vector3.Zero;
            InitialProperties.VelocityMax = Vector3.Zero;
            InitialProperties.AccelerationMin = Vector3.Zero;
            InitialProperties.AccelerationMax = Vector3.Zero;

            InitialProperties.RotationalVelocityMin = Vector3.Zero;
            InitialProperties.RotationalVelocityMax = Vector3.Zero;
        }

        public void InitializeParticleFlashingSpark(DefaultTexturedQuadParticle particle)
        {
            // Orientation is saved and set to identity so the shared initializer runs against an
            // unrotated emitter, then restored so the emitter is unchanged afterwards.
            var orientation = Emitter.OrientationData.Orientation;
            Emitter.OrientationData.Orientation = Quaternion.Identity;

            InitializeParticleUsingInitialProperties(particle);

            Emitter.OrientationData.Orientation = orientation;

            // Placed exactly on the emitter, overriding whatever position the initial properties
            // produced.
            particle.Position = Emitter.PositionData.Position;
        }

        /// <summary>
        /// Shrinks size linearly over the lifetime: StartSize 100 at normalized time 0.25 gives 75,
        /// and 0 at the end.
        /// </summary>
        protected void UpdateParticleSizeUsingNormalizedElapsedTimeAsScaler(DefaultTexturedQuadParticle p, float fElapsedTimeInSeconds)
        {
            float fNormalizedElapsedTime = p.NormalizedElapsedTime;
            p.Size = (1 - fNormalizedElapsedTime) * p.StartSize;
        }

        /// <summary>
        /// Same shift as the event registered in setup, measured against the position saved in
        /// AfterUpdate.
        /// </summary>
        public void UpdateParticleToTrackEmitterMovement(DefaultTexturedQuadParticle p, float dt)
        {
            if (maintainEffectWhileMoving)
            {
                var distanceMoved = Emitter.PositionData.Position - lastEmitterPos;
                p.Position += distanceMoved * maintainEffectWhileMovingRatio;
            }
        }
        #endregion Particle Events Setup


        // ***********************************************************
        #region Public Methods
        /// <summary>
        /// Toggles between using either additive or alpha blending for this particle system.
        /// </summary>
        public void ToggleAdditiveAlphaBlending()
        {
            // Each call switches mode, so calling it twice returns to the original blend state.
            mbUseAdditiveBlending = !mbUseAdditiveBlending;

            if (mbUseAdditiveBlending == true)
                RenderProperties.BlendState = BlendState.Additive;
            else
                RenderProperties.BlendState = BlendState.AlphaBlend;
        }
        #endregion Public Methods
    }
    #endregion PlasmaBallFlashingSparkParticleSystem
}
