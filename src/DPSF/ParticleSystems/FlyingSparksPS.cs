using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using XEL;

namespace DPSF.ParticleSystems
{
	// A demo Particle System.
	// Note: This particle system has no IEmitterOptions implemented, so particle fields must be passed into the Emitter as regular parameters.
	[Serializable]
	public class FlyingSparksPS : DefaultTexturedQuadParticleSystem, IDPSFParticleSystem, IPerformanceTunablePS
	{
        public FlyingSparksPS(Game game)
            : base(game)
		{
		}

		// ---------- V V V  P R O P E R T I E S  V V V ---------- //
		public Color Color
		{ get; set; }

		public Color Color2
		{ get; set; }

		public float Radius
		{ get; set; }

		public int Intensity
		{ get; set; }

		public bool ImplodeMode
		{ get; set; }
		// ---------- ^ ^ ^  P R O P E R T I E S  ^ ^ ^ ---------- //

        protected override void InitializeRenderProperties()
        {
            base.InitializeRenderProperties();
            // Additive blending makes overlapping sparks brighter. Turning off culling keeps quads
            // visible from both sides.
            RenderProperties.BlendState = BlendState.Additive;
            RenderProperties.RasterizerState.CullMode = CullMode.None;
        }

        private float performance = 1;
        public void SetPerformanceLevel(float _performance)
        {
            // Scales the spark count in Explode. 1 gives the full Intensity.
            performance = _performance;
        }

		// Loads the default Particle System Events (always called when particle system is initialized).
		public void LoadEvents()
		{
			this.ParticleInitializationFunction = InitSparkRandom;

			this.ParticleEvents.RemoveAllEvents();

			this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticlePositionAndVelocityUsingAcceleration);
			// The numbers give these two events their order relative to each other.
			this.ParticleEvents.AddEveryTimeEvent(LerpHSLColor, 50);
			this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);
			this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticleWidthAndHeightUsingLerp);

			// Default the emitter position to be 50 units up in the Y direction
			this.Emitter.PositionData.Position = new Vector3(0, 50, 0);

            // The rate only needs to be above zero. With automatic emission off, particles appear
            // only through AddParticles in Explode.
            this.Emitter.ParticlesPerSecond = 10000; // Some number > 0
            this.Emitter.EmitParticlesAutomatically = false;
		}
		//-------------------------
		public void SetupToAutoExplodeEveryInterval(float intervalInSeconds)
		{
            // Clears group 1 first so that repeated calls do not stack explode events. Because the
            // lifetime restarts, the time-0 event fires once per interval.
            this.ParticleSystemEvents.RemoveAllEventsInGroup(1);
            this.ParticleSystemEvents.LifetimeData.EndOfLifeOption = EndOfLifeOptions.Restart;
            this.ParticleSystemEvents.LifetimeData.Lifetime = intervalInSeconds;
            this.ParticleSystemEvents.AddTimedEvent(0, UpdateParticleSystemToExplode, 0, 1);
		}
		// ---------- V V V  E V E N T S  V V V ---------- //
		// Particle Initializers
		//✸✹✺-------------------------
		public void InitSparkLifeColorSize(DefaultTexturedQuadParticle particle)
		{
			// Lifetime is 40% to 120% of Duration.
			particle.Lifetime = this.Duration * Rand.Float(.4f, 1.2f);
			particle.StartColor = this.Color; //lerped with hsl
			particle.EndColor = this.Color2; //lerped with hsl
			particle.Width = Rand.Float(4, 8);
			particle.Height = 1;

			// Order matters here. The first scaling sets the end size, 0.9 to 1.2 × Radius wide,
			// and stores it. The second rescales to 0.2 × Radius for the start size, which is also
			// made 4 times taller.
			particle.ScaleToWidth(this.Radius * Rand.Float(.9f, 1.2f));

			particle.EndWidth = particle.Width;
			particle.EndHeight = particle.Height * Rand.Float(1, 2);
			particle.ScaleToWidth(this.Radius * .2f);
			particle.StartWidth = particle.Width;
			particle.StartHeight = particle.Height * 4;

			particle.Position += this.Emitter.PositionData.Position;	
		}

		public void InitSparkInDirection(DefaultTexturedQuadParticle particle, Vector3 dir)
		{
			// Starts up to 15% of Radius out along dir and moves at 0.6 to 1.4 × Radius per
			// second.
			particle.Position = dir * this.Radius * Rand.Float(0f, .15f);

			particle.Velocity = dir * this.Radius * Rand.Float(.6f, 1.4f);

			particle.Normal = Vector3.Backward;
			particle.Right = dir;

			InitSparkLifeColorSize(particle);

			// Places the spark where the explosion would have ended and reverses its velocity, so
			// the sparks converge on the emitter and arrive as their lifetime ends.
			if (ImplodeMode)
			{
				particle.Position += particle.Velocity * particle.Lifetime;
				particle.Velocity = -particle.Velocity;
				particle.Right = -particle.Right;
			}
		}

		public void InitSparkRandom(DefaultTexturedQuadParticle particle)
		{
			InitSparkInDirection(particle, Rand.Float3Normal());
		}

		public void InitSparkCustom(DefaultTexturedQuadParticle particle)
		{
			InitSparkInDirection(particle, Vector3.Zero);
		}
		// Particle Updaters
          public void LerpHSLColor(DPSFDefaultBaseParticle p, float time)
        {
            var start = ColorHelp.ToHSL(p.StartColor);
            var end = ColorHelp.ToHSL(p.EndColor);

            var hsl = ColorHelp.Lerp(start, end, p.NormalizedElapsedTime);
            
            p.Color = (Color)hsl;
        }
		
		// Particle System Updaters
		protected void UpdateParticleSystemToExplode(float elapsedTimeInSeconds)
		{
			this.Explode();
		}
		
		// ---------- ^ ^ ^  E V E N T S  ^ ^ ^ ---------- //


		// ---------- V V V  I N T E R A C T I O N  V V V ---------- //

		// (Ex. for calling of an Exlosion or starting/stopping the system)
		//✸✹✺-------------------------
		public void Explode()
		{
            // Keeps a 20% floor whatever the performance level. For example, intensity 12 at
            // performance 0.5 gives 2.4 + 4.8 = 7.2, which rounds to 7.
            int numberOfParticlesToAdd = (int)System.Math.Round(this.Intensity * .2f + this.Intensity * .8f * this.performance);
            
            
			  this.AddParticles(numberOfParticlesToAdd);			//Add Particles - Called with amount here because we don't actually care about 'when' they are added (All at one time)
			
		}

		public void Explode(Vector3 location)
		{
			Explode(location, 200f);
		}

		public void Explode(Vector3 location, float size)
		{
			Explode(location, size, .8f, 12);
		}

		public void Explode(Vector3 location, float size, float duration, float intensity)
		{
			Explode(location, size, duration, intensity, Color.IndianRed, Color.Magenta);
		}

		public void Explode(Vector3 location, float size, float duration, float intensity, Color color, Color color2)
		{
			this.Color = color;
			this.Color2 = color2;
            // The colors are stored even when there is no emitter to explode.
            if (this.Emitter == null) return;

			this.Emitter.PositionData.Position = location;
			// The spark radius is three times size. The default size of 200 gives 600.
			this.Radius = size * 3;
			this.Duration = duration;
			this.Intensity = (int)intensity;
			this.ImplodeMode = false;

			Explode();
		}

		public void Implode(Vector3 location, float size, float duration, float intensity, Color color, Color color2)
		{
			this.Color = color;
			this.Color2 = color2;
            if (this.Emitter == null) return;

			this.Emitter.PositionData.Position = location;
			this.Radius = size * 3;
			this.Duration = duration;
			this.Intensity = (int)intensity;
			this.ImplodeMode = true;

			Explode();
		}

		public float Duration
		{ get; set; }
		
		// ---------- ^ ^ ^  I N T E R A C T I O N  ^ ^ ^ ---------- //
	}
}
