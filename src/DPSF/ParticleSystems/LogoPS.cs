using br=Yargis.ByteReplace;
using DPSF;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XEL;

namespace DPSF.ParticleSystems
{
	public class LogoOptions : EmitterOptionsLastLocTemplate
	{
		Vector2 _Scale;

		LogoPSState _State;
		float _FlareDuration;
		float _FlareElapsed;
		float _ChanceOfFlare;

		float _SinceFlareElapsed;//private 

		float _TimeBetweenFlares;//private

		float _AppliedScale = 1f;//private

		public LogoOptions()
		{
			Scale = Vector2.One;
			LastLoc = Vector3.Zero;
			Steadiness = 0.6f;
			State = LogoPSState.Dead;
			FlareDuration = 0.1f;
			FlareElapsed = 0;
			ChanceOfFlare = 0.005f;
			SinceFlareElapsed = 0;
			TimeBetweenFlares = 3;
		}

		public Vector2 Scale
		{
			get { return _Scale; }
			set { _Scale = value; }
		}

		public LogoPSState State
		{
			get { return _State; }
			set { _State = value; }
		}

		public float FlareDuration
		{
			get { return _FlareDuration; }
			set { _FlareDuration = value; }
		}

		public float FlareElapsed
		{
			get { return _FlareElapsed; }
			set { _FlareElapsed = value; }
		}

		public float ChanceOfFlare
		{
			get { return _ChanceOfFlare; }
			set { _ChanceOfFlare = value; }
		}

		public float SinceFlareElapsed
		{
			get { return _SinceFlareElapsed; }
			set { _SinceFlareElapsed = value; }
		}

		public float TimeBetweenFlares
		{
			get { return _TimeBetweenFlares; }
			set { _TimeBetweenFlares = value; }
		}

		/// <summary>
		/// Runs once per frame as a state machine: Normal holds 850 per second, Flare ramps up by
		/// 100 per frame to 3000, Flared holds 3000 for FlareDuration, UnFlare ramps down by 50 per
		/// frame back to Normal, and Die ramps down by 40 per frame to Dead.
		/// </summary>
		public void Update(float fElapsedTimeInSeconds)
		{
			Emitter.ParticlesPerSecond /= _AppliedScale;
			_AppliedScale = 1f;
			if (State == LogoPSState.Dead)
			{
				Emitter.ParticlesPerSecond = 0;
			}
			else if (State == LogoPSState.Flared)
			{
				Emitter.ParticlesPerSecond = 3000;
				FlareElapsed += fElapsedTimeInSeconds;
				if (FlareElapsed > FlareDuration)
				{
					FlareElapsed = 0;
					State = LogoPSState.UnFlare;
				}
			}
			else if (State == LogoPSState.Normal)
			{
				Emitter.ParticlesPerSecond = 850;
				SinceFlareElapsed += fElapsedTimeInSeconds;
				if (SinceFlareElapsed > TimeBetweenFlares)
				{
					SinceFlareElapsed = 0;
					State = LogoPSState.Flare;
				}
			}
			else if (State == LogoPSState.Die)
			{
				// The ramps step per call, not per second, so their speed depends on frame rate.
				Emitter.ParticlesPerSecond -= 40;
				// The rate ends below zero before Dead is set, which is why the Dead branch resets
				// it to 0.
				if (Emitter.ParticlesPerSecond < 0)
				{
					State = LogoPSState.Dead;
				}
			}
			else if (State == LogoPSState.Flare)
			{
				Emitter.ParticlesPerSecond += 100;
				if (Emitter.ParticlesPerSecond > 3000)
				{
					Emitter.ParticlesPerSecond = 3000;
					State = LogoPSState.Flared;
				}
			}
			else if (State == LogoPSState.UnFlare)
			{
				Emitter.ParticlesPerSecond -= 50;
				// Leaves the rate just under 850 for one frame; the Normal branch restores it on
				// the next update.
				if (Emitter.ParticlesPerSecond < 850)
				{
					State = LogoPSState.Normal;
				}
			}

			//Add performance control factor
			LogoPS ps = this.System as LogoPS;
			if (ps != null)
			{
				// Keeps 20% of the rate whatever the performance level, so at performance 0.5 a
				// Normal rate of 850 becomes 170 + 340 = 510.
				float scaledRate = Emitter.ParticlesPerSecond * 0.2f + Emitter.ParticlesPerSecond * 0.8f * ps.performance;
				// This writes back into the same value the ramps read, so the scale is undone at
				// the start of the next update before the ramps step.
				_AppliedScale = 0.2f + 0.8f * ps.performance;
				Emitter.ParticlesPerSecond = scaledRate;
			}

		}

		/// <summary>
		/// Copies every setting, timer and the current state (not the applied performance
		/// scale), so a copy carries on mid-cycle rather than restarting.
		/// </summary>
		public override IEmitterOptions Copy()
		{
			var o = new LogoOptions();
			o.LastLoc = this.LastLoc;
			o.Steadiness = this.Steadiness;
			o.Scale = this.Scale;
			o.State = this.State;
			o.FlareDuration = this.FlareDuration;
			o.FlareElapsed = this.FlareElapsed;
			o.ChanceOfFlare = this.ChanceOfFlare;
			o.SinceFlareElapsed = this.SinceFlareElapsed;
			o.TimeBetweenFlares = this.TimeBetweenFlares;
			return o;
		}
	}

	public partial class LogoPS : MESpriteTexCoordsPS<LogoOptions>, IDPSFParticleSystem, IPerformanceTunablePS
	{
		Vector3 burstAxis = Vector3.Up;
		Vector2[] logoMask = null;
		long particlesSincePick = 0;
		int chosenMaskIndex;
		int width;
		int height;

		internal float performance = 1f;

		public int Width
		{
			get { return width; }
			private set { width = value; }
		}

		public int Height
		{
			get { return height; }
			private set { height = value; }
		}

		public LogoPS(Game cGame) :
			base(cGame)
		{
			var xT = Xel.Assets.Sprites[br.vc(1083378920)];
			// The mask is built once here, so every spark position comes from these sampled logo
			// pixels.
			logoMask = PHelp.GetPixelCoordMask(xT, 200, true);
			Width = xT.Width;
			Height = xT.Height;
		}

		public void SetPerformanceLevel(float _performance)
		{
			performance = _performance;//we'll start here and then we'll adjust the value in our logoOptions
		}

		protected override void InitializeRenderProperties()
		{
			//Be sure and call the base function
			base.InitializeRenderProperties();

			RenderProperties.BlendState = BlendState.Additive;
		}

		protected override void AfterInitialize()
		{
		}

		protected override void AfterDestroy()
		{
		}

		protected override void AfterUpdate(float fElapsedTimeInSeconds)
		{
			//Update this sysytem
			this.ForAllEmitters(delegate (IMultipleEmitterPS system, IEmitterOptions options, ParticleEmitter eEmitter)
			 {
				 var logoOptions = options as LogoOptions;
				 // LastLoc is set to the current position before Update, so particle drift in
				 // UpdateParticle reads the offset against this frame's position.
				 logoOptions.LastLoc = eEmitter.PositionData.Position;
				 logoOptions.Update(fElapsedTimeInSeconds);
				 // Disabling the emitter in Dead stops emission, while the state machine keeps
				 // running on later frames.
				 eEmitter.Enabled = !(logoOptions.State == LogoPSState.Dead);
			 });
		}

		protected override void AfterDraw()
		{
		}

		public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
		{
			InitializeSpriteParticleSystem(cGraphicsDevice, cContentManager, 1000, 25000, "Sprites/Title/braintxt");

			Name = "Power Logo";

			LoadLogoEvents();
		}

		public void InitParticleUnderLogo(SpriteTexCoordsParticle cParticle)
		{
			var op = this.SetUpParticle<LogoOptions>(cParticle);
			if (this.EndOptionlessParticle(cParticle, op)) return;

			//Initialize our particle
			cParticle.StartColor = Rand.Color(Color.Cyan, Rand.Color(Color.Blue, Color.AliceBlue));
			cParticle.EndColor = Rand.Color(Color.Blue, Rand.Color(Color.DarkMagenta, Color.Indigo));
			cParticle.Visible = true;

			Vector2 point;
			float roll = Rand.Float(100);

			//Alright, parts of the logo will shoot out masked stuff - getting us something closer to the spin of the preview.
			//The sprite should NEVER be able to shoot past it's intended mask
			particlesSincePick++;
			// The threshold is drawn again on each call, so the same mask point and axis are
			// reused for roughly 2 to 25 particles before a new one is picked.
			if (particlesSincePick > Rand.Float(2,Rand.Float(8, 25)))
			{
				particlesSincePick = 0;
				burstAxis = Vector3.Normalize(Rand.Float3(-30, 30));//so much larger due to the aspect ratio
				chosenMaskIndex = Rand.Int(logoMask.Length);
				// Rand.Int(n) may return n, so the clamp keeps the index inside the mask.
				chosenMaskIndex = (int)MathHelper.Clamp(chosenMaskIndex, 0, logoMask.Length - 1);//set the range
			}

			// Only hit when the mask is empty, in which case the particle is left without a
			// position.
			if (chosenMaskIndex >= logoMask.Length) return;
			point = logoMask[chosenMaskIndex];

			//Logo is a variable scale
			point *= op.Scale;//width,height

			cParticle.Position = new Vector3(point, Rand.Float(-3, 3));

			if (roll < 50)
			{
				cParticle.Lifetime = Rand.Float(0.2f, 1.2f);
				cParticle.StartWidth = RandomNumber.Between(5, RandomNumber.Between(10f, 70f));
				cParticle.StartHeight = RandomNumber.Between(1f, 5f);
				cParticle.EndWidth = RandomNumber.Between(1f, 20f);
				cParticle.EndHeight = RandomNumber.Between(1f, 5f);
				Vector3 dir = new Vector3(point, 0);
				//go ahead and normalize this out
				dir.X *= Width / Height;//aspect ratio
				dir = Vector3.Normalize(dir);//sorta normal

				int streakAxis = Rand.Int(2);

				cParticle.Rotation = streakAxis == 0 ? 0 : MathHelper.PiOver2;

				if (streakAxis == 0)
				{
					cParticle.Velocity = Vector3.Left * Rand.Float(-30f, 30f);
					cParticle.Acceleration = Vector3.Left * Rand.Float(-50f, 50f);
				}
				else
				{
					cParticle.Velocity = Vector3.Up * Rand.Float(-5f, 30f);
					cParticle.Acceleration = Vector3.Up * Rand.Float(-40f, 50f);
				}
			}
			else
			{
				cParticle.Lifetime = Rand.Float(0.3f, 2.2f);
				cParticle.StartWidth = RandomNumber.Between(10f, 40f);
				cParticle.StartHeight = cParticle.StartWidth * RandomNumber.Between(0.5f, 1.2f);
				cParticle.EndWidth = RandomNumber.Between(2f, 8f);
				cParticle.EndHeight = RandomNumber.Between(cParticle.EndWidth * 0.5f, cParticle.EndWidth * 1.2f);

				//This should slightly emit along the x axis and the y axis as well.  It should be akin to an exploding firework
				cParticle.Velocity = (burstAxis * Rand.Float(20) + Rand.Float3(-5, 5, -5, 20, -2, 2)) / 2f * MathHelper.Lerp(0.5f, 1f, cParticle.StartWidth / 60f);
				cParticle.Acceleration = cParticle.Velocity * Rand.Float(-1f,0.5f);
				cParticle.Rotation = Rand.Angle();
				cParticle.RotationalVelocity = Rand.Angle(-0.2f, 0.2f);
				cParticle.RotationalAcceleration = Rand.Angle(-0.6f, 0.6f);
			}
			cParticle.Position += this.Emitter.PositionData.Position;

			//Use a random texture coordinate so different messages or images can be used
			int frame = Rand.Int(7); 
			// Assumes the texture holds seven 256 by 256 frames in a single row.
			cParticle.SetTextureCoordinates(new Rectangle(frame * 256, 0, 256, 256));
		}

		/// <summary>
		/// Streaks and sparks fly from the logo's shape and follow it by Steadiness, changing
		/// size and colour and fading.
		/// </summary>
		public void LoadLogoEvents()
		{
			this.ParticleInitializationFunction = InitParticleUnderLogo;
			this.ParticleEvents.RemoveAllEvents();
			this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAndVelocityUsingAcceleration);
			this.ParticleEvents.AddEveryTimeEvent(UpdateParticle);
			this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
			this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
			this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
			this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);
		}

		void UpdateParticle(SpriteTexCoordsParticle particle, float fElapsedTimeInSeconds)
		{
			var op = particle.Options as LogoOptions;
			if (this.EndOptionlessParticle(particle, op)) return;

			//Move this new particle at the emitter's last location + a steady factor of the movement
			particle.Position += (Emitter.PositionData.Position - op.LastLoc) * op.Steadiness;
		}
	}
}
