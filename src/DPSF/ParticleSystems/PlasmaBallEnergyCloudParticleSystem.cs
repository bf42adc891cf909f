#region Using Statements
//XNA Framework
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

//DPSF
using DPSF;

//XEL
using XEL;
#endregion



namespace DPSF.ParticleSystems
{
	/// <summary>
	/// DPSF "Plasma Ball Energy Cloud" particle system.
	/// </summary>
	[Serializable]
	sealed class PlasmaBallEnergyCloudParticleSystem : DefaultTexturedQuadParticleSystem
	{
		//Whether or not to use additive blending
		bool mbUseAdditiveBlending;

		//Particle properties
		public float radius = 90f;
		public float densityFactor = 0.07f;
		public bool maintainEffectWhileMoving = true;
		public float maintainEffectWhileMovingRatio = 0.9f;

		Vector3 lastEmitterPos;

		//The constructor
		public PlasmaBallEnergyCloudParticleSystem(Game game) :
			base(game)
		{
		}

		//Initializes the particle system prior to loading it so we can change any custom properties if needed.
		protected override void InitializeRenderProperties()
		{
			//Be sure and call the base function
			base.InitializeRenderProperties();

			// Set to false so the toggle just below flips it to true, which makes additive
			// blending the starting state.
			mbUseAdditiveBlending = false;
			ToggleBlendState();
		}

		//Update/Draw Event Functions (since we are passing FunctionPointers during initialization)
		#region Update/Draw Event Functions
		protected override void AfterInitialize() {}
		protected override void AfterDestroy() {}
		protected override void AfterUpdate(float fElapsedTimeInSeconds) 
		{
			// Saved after the particle events have run, so next frame's delta is the emitter's
			// movement since this frame.
			lastEmitterPos = this.Emitter.PositionData.Position;
		}
		protected override void AfterDraw() {}
		#endregion

		/// <summary>
		/// Auto or manual initializes this particle system.
		/// </summary>
		public void AutoInitialize()
		{
			//Set our default some properties
			InitialProperties.PositionMin = Vector3.Zero;
			InitialProperties.PositionMax = Vector3.Zero;

			//Set our particle initialization function (to define our own distribution)
			this.ParticleInitializationFunction = InitializePointParticle;

			//Add the particle events we want to use
			this.ParticleEvents.RemoveAllEvents();
			this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticlePositionAndVelocityUsingAcceleration);
			this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticleRotationUsingRotationalVelocity);
			this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticlePositionUsingVelocity);
			this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticleWidthAndHeightUsingLerp);
			this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticleColorUsingLerp);
			this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut);
			this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticleToFaceTheCamera);
			// Carries every live particle along by 90% of the emitter's per-frame movement, so the
			// cloud follows a moving emitter instead of trailing behind.
			this.ParticleEvents.AddEveryTimeEvent(delegate(DefaultTexturedQuadParticle particle, float elapsedTimeInSeconds)
			{
				if (maintainEffectWhileMoving)
				{
					//Move this new particle's position at the emitter's last location * the track factor
					Vector3 emitterMovement = this.Emitter.PositionData.Position - lastEmitterPos;
					particle.Position += emitterMovement * maintainEffectWhileMovingRatio;
				}
			});

			//Configure the emitter
			this.Emitter.PositionData.Position = new Vector3(0, 0, 0);

			//Set our initial properties
			InitialProperties.LifetimeMin = 0.1f;
			InitialProperties.LifetimeMax = 0.5f;

			// The radius is read here, so changing it later leaves the sizes unchanged until
			// AutoInitialize runs again.
			InitialProperties.StartSizeMin = radius / 10;
			InitialProperties.StartSizeMax = radius;
			InitialProperties.EndSizeMin = radius / 10;
			InitialProperties.EndSizeMax = radius;

			InitialProperties.StartColorMin = Color.Cyan;
			InitialProperties.StartColorMax = Color.Yellow;
			InitialProperties.EndColorMin = Color.Yellow;
			InitialProperties.EndColorMax = Color.Cyan;
			// False picks one of the two colours rather than blending between them.
			InitialProperties.InterpolateBetweenMinAndMaxColors = false;

			InitialProperties.RotationMin.Z = 0;
			InitialProperties.RotationMax.Z = MathHelper.TwoPi;

			InitialProperties.VelocityMin = new Vector3(-15f, -15f, -15f);
			InitialProperties.VelocityMax = new Vector3(15f, 15f, 15f);

			InitialProperties.AccelerationMin = Vector3.Zero;
			InitialProperties.AccelerationMax = Vector3.Zero;

			InitialProperties.RotationalVelocityMin.Z = -MathHelper.TwoPi * 2;
			InitialProperties.RotationalVelocityMax.Z = MathHelper.TwoPi * 2;
		}

		/// <summary>
		/// Initializes a particle.
		/// Marked public so it can be serialized through ToConfig().
		/// </summary>
		public void InitializePointParticle(DefaultTexturedQuadParticle particle)
		{
			//Rotation needs this to be set otherwise everything is offset to the orientation of the particle system ...irk
			Quaternion QuatBackup = this.Emitter.OrientationData.Orientation;
			this.Emitter.OrientationData.Orientation = Quaternion.Identity;

			//Initialize our particle using the properties set above
			this.InitializeParticleUsingInitialProperties(particle);

			//Restore the emitter's orientation
			this.Emitter.OrientationData.Orientation = QuatBackup;

			// Replaces whatever position the initial properties set; the disc is then rotated by
			// the emitter orientation and moved to the emitter.
			particle.Position = PHelp.GetRandomCoorsInsideCircle(RandomNumber, radius);

			//Now rotate it randomly about the center
			particle.Position = Vector3.Transform(particle.Position, this.Emitter.OrientationData.Orientation);

			//Now add the center of the emitter to start the particle from the correct location
			particle.Position = particle.Position + this.Emitter.PositionData.Position;
		}

		public void UpdateParticlePositionWhileMoving(DefaultTexturedQuadParticle particle, float elapsedTimeInSeconds)
		{
			if (maintainEffectWhileMoving)
			{
				Vector3 emitterMovement = this.Emitter.PositionData.Position - lastEmitterPos;
				particle.Position += emitterMovement * maintainEffectWhileMovingRatio;
			}
		}

		public void AdjustValues(Color startMaxColor, Color startMinColor, Color endMaxColor, Color endMinColor)
		{
		}

		//Toggles the blend state between Alpha and Additive
		public void ToggleBlendState()
		{
			mbUseAdditiveBlending = !mbUseAdditiveBlending;
			if(mbUseAdditiveBlending)
				RenderProperties.BlendState = BlendState.Additive;
			else
				RenderProperties.BlendState = BlendState.AlphaBlend;
		}
	}
}
