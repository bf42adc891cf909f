#region Using Statements
using System;

using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using DPSF;
#endregion

namespace DPSF.ParticleSystems
{
    // --------------------------------------------------------------------------------------------------------------------------------
    // **** Demo Particle System
    // --------------------------------------------------------------------------------------------------------------------------------

	[System.Serializable]
    internal sealed class PlasmaBallSphereParticleSystem :
        DefaultSprite3DBillboardParticleSystem,
        IDPSFParticleSystem, IReinitializablePS
    {
		#region Private Member Variables
		// Bools
        private bool mbUseAdditiveBlending;

		// Vectors
        private Vector3 lastEmitterPos;

        // Creation Options
        public float speed = 100;
        /// <summary>
        /// color1 and color2 are read only when ResetDefaultProperties runs, so changing them
        /// afterwards has no effect until it is called again.
        /// </summary>
        public Color color1 = Color.Yellow;
        public Color color2 = Color.Aqua;
        public float size = 90.0f;

        /// <summary>
        /// When true, every live particle is shifted by part of the emitter's movement each frame,
        /// so the sphere trails its source instead of being left behind.
        /// </summary>
        public bool maintainEffectWhileMoving = true;
        /// <summary>
        /// Fraction of the emitter's per-frame movement added to each particle; 0.5 moves a
        /// particle 5 units when the emitter moves 10.
        /// </summary>
        public float maintainEffectWhileMovingRatio = 0.5f;
		#endregion


		#region Constructor(s) and Deconstructor
        /// <summary>
        /// Demo Particle System
        /// </summary>
        /// <param name="cGame">Handle to the game that owns this particle system</param>
		public PlasmaBallSphereParticleSystem(Game cGame)
			:
			base(cGame)
        {
            // Note: default constructor does not set any member variables
		}
        #endregion


		#region Standard Publicly Accessed Functions
        /// <summary>
        /// Sets the default render properties of this particle system
        /// </summary>
        protected override void InitializeRenderProperties()
        {
            // The base call must come first, or it would overwrite the blend state chosen below.
            base.InitializeRenderProperties();

            // Set the particle system to use Alpha Blending
            this.mbUseAdditiveBlending = false;
            // ToggleBlendState flips the flag before applying it, so setting false here ends up
            // selecting additive blending.
            this.ToggleBlendState();
        }

        /// <summary>
        /// Reapplies the render properties of this particle system
        /// </summary>
        public void Reinitialize()
        {
            this.InitializeRenderProperties();
        }
        #endregion

		#region Standard Private Functions
        /// <summary>
        /// Called directly after the Initialize() function completes
        /// </summary>
        protected override void AfterInitialize()
        {
        }

        /// <summary>
        /// Called directly after the Destroy() function completes
        /// </summary>
        protected override void AfterDestroy()
        {
        }

        /// <summary>
        /// Called directly after the Update() function completes
        /// </summary>
        /// <param name="fElapsedTimeInSeconds">Elapsed time since last call</param>
        protected override void AfterUpdate(float fElapsedTimeInSeconds)
        {
            // Recorded after all particle events have run, so during the next update the follow
            // delta covers exactly one frame of emitter movement.
            this.lastEmitterPos = this.Emitter.PositionData.Position;
        }

        /// <summary>
        /// Called directly after the Draw() function completes
        /// </summary>
        protected override void AfterDraw()
        {
        }
		#endregion



        public override void AutoInitialize(GraphicsDevice graphicsDevice, ContentManager contentManager, SpriteBatch spriteBatch)
        {
            // Perform the automatic initialization
            this.InitializeSpriteParticleSystem(graphicsDevice, contentManager, 1000, 50000, TextureManager.CloudSpriteName);

            // Set the name of this particle system
            this.Name = "PlasmaBallSphere";

            this.ResetDefaultProperties();


            // Emission rate is read from speed only here; changing speed later needs another
            // AutoInitialize.
            this.Emitter.ParticlesPerSecond = speed;
        }

        public void ResetDefaultProperties()
        {
            // Set the function responsible for initializing particles in this particle system
            this.ParticleInitializationFunction = InitializeStandardParticle;

            // Set all the particle event functions
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(base.UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut);
            this.ParticleEvents.AddEveryTimeEvent(base.UpdateParticlePositionUsingVelocity);
            this.ParticleEvents.AddEveryTimeEvent(base.UpdateParticleRotationUsingRotationalVelocity);
            this.ParticleEvents.AddEveryTimeEvent(base.UpdateParticleWidthAndHeightUsingLerp);

            // Same as FollowEmitter, inlined as a delegate; it runs after velocity integration, so
            // the follow offset adds to each particle's own drift.
            this.ParticleEvents.AddEveryTimeEvent(delegate(DefaultSprite3DBillboardParticle particle, float elapsedTimeInSeconds)
            {
                if (this.maintainEffectWhileMoving)
                {
                    Vector3 deltaPos = this.Emitter.PositionData.Position - this.lastEmitterPos;
                    particle.Position += deltaPos * (this.maintainEffectWhileMovingRatio);
                }
            });

            this.ParticleEvents.AddEveryTimeEvent(base.UpdateParticleColorUsingLerp);

            // This line fixes the particle intersection problems
            this.ParticleEvents.AddEveryTimeEvent(base.UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut);


            // Set the default position of the emitter
            this.Emitter.PositionData.Position = new Vector3(0, 0, 0);

            // Set the default initialization properties for particles in this particle system
            this.InitialProperties.LifetimeMin = 0.02f;
            this.InitialProperties.LifetimeMax = 0.06f;

            this.InitialProperties.PositionMin = Vector3.Zero;
            this.InitialProperties.PositionMax = Vector3.Zero;

            // Sizes span size plus or minus 30, so the default 90 gives 60 to 120; a size below 30
            // makes the minimum negative.
            this.InitialProperties.StartSizeMin = (int)(this.size - 30);
            this.InitialProperties.StartSizeMax = (int)(this.size + 30);
            this.InitialProperties.EndSizeMin = (int)(this.size - 30);
            this.InitialProperties.EndSizeMax = (int)(this.size + 30);

            // Start runs from color1 to color2 and end runs from color2 back to color1, so each
            // particle drifts between the two colours rather than all moving the same way.
            this.InitialProperties.StartColorMin = this.color1;
            this.InitialProperties.StartColorMax = this.color2;
            this.InitialProperties.EndColorMin = this.color2;
            this.InitialProperties.EndColorMax = this.color1;
            this.InitialProperties.InterpolateBetweenMinAndMaxColors = true;

            this.InitialProperties.RotationMin = 0;
            this.InitialProperties.RotationMax = MathHelper.TwoPi;

            this.InitialProperties.VelocityMin = new Vector3(-40, -40, -40);
            this.InitialProperties.VelocityMax = new Vector3(40, 40, 40);

            this.InitialProperties.AccelerationMin = Vector3.Zero;
            this.InitialProperties.AccelerationMax = Vector3.Zero;

            this.InitialProperties.RotationalVelocityMin = -4.0f * MathHelper.Pi;
            this.InitialProperties.RotationalVelocityMax = 4.0f * MathHelper.Pi;
        }

        /// <summary>
        /// The emitter orientation is cleared while initial properties are applied and restored
        /// afterwards, so velocities are not rotated by the emitter.
        /// </summary>
        public void InitializeStandardParticle(DefaultSprite3DBillboardParticle particle)
        {
            Quaternion orientation = this.Emitter.OrientationData.Orientation;
            this.Emitter.OrientationData.Orientation = Quaternion.Identity;

            this.InitializeParticleUsingInitialProperties(particle);

            this.Emitter.OrientationData.Orientation = orientation;

            // Overrides any position offset from the initial properties; each particle starts
            // exactly at the emitter.
            particle.Position = this.Emitter.PositionData.Position;
        }

        protected static void VarySpriteSize(DefaultSprite3DBillboardParticle particle, float elapsedTimeInSeconds)
        {
            // Shrinks linearly to zero over the lifetime; at half-life a particle is half its
            // start size.
            particle.Size = ((1.0f - particle.NormalizedElapsedTime) / 1.0f) * particle.StartSize;
        }

        public void FollowEmitter(DefaultSprite3DBillboardParticle particle, float elapsedTimeInSeconds)
        {
            if (this.maintainEffectWhileMoving)
            {
                Vector3 deltaPos = this.Emitter.PositionData.Position - this.lastEmitterPos;
                particle.Position += deltaPos * (this.maintainEffectWhileMovingRatio);
            }
        }

        public void ToggleBlendState()
        {
            // Flips before applying, so each call switches mode and two calls leave it unchanged.
            this.mbUseAdditiveBlending = !this.mbUseAdditiveBlending;

            if (this.mbUseAdditiveBlending)
                this.RenderProperties.BlendState = BlendState.Additive;
            else
                this.RenderProperties.BlendState = BlendState.AlphaBlend;
        }
	}
}
