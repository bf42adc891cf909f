/*
 * Draws a particle trail whose head follows a smooth looping path around its emitter. LocQueue
 * holds four control points. Each update advances a timer, and every 1/speed seconds a new point
 * on a sphere of the given radius is pushed in while the oldest is dropped. The head position is
 * interpolated between the middle two points with Catmull-Rom. LoadSwirlBall must be called to
 * install the particle initializer and the update events. Particles spawn at the moving head, and
 * all of them fade in together through fadeInAlpha.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DPSF;
using DPSF.ParticleSystems;
using XEL;

using br=Yargis.ByteReplace;

namespace Yargis
{
	[Serializable]
	public class OrbitalTrailPS : DPSF.ParticleSystems.SeamlessTrailQuadParticleSystem
	{

		/// <summary>
		/// Radius of the sphere that Pushback places each new control point on.
		/// </summary>
		public float radius = 150;
		public float radiusRate = 1.25f;
		public float cRadius = 50;

		Vector2 angleRate = Vector2.One * MathHelper.Pi/20;
		Vector2 angleAccel = Vector2.One * MathHelper.Pi/80;
		Vector2 angleAccelRate = Vector2.One * MathHelper.Pi/100;
		Vector2 angleAccelMax = Vector2.One * MathHelper.Pi/30;
		Vector2 angleAccelMin = -Vector2.One * MathHelper.Pi/30;

		/// <summary>
		/// Segments per second: a new control point is pushed every 1/speed seconds, so 0.5 gives
		/// 2-second segments.
		/// </summary>
		public float speed = 0.5f;

		/// <summary>
		/// Four Catmull-Rom control points, oldest first. All start at the origin, so the head
		/// stays on the emitter until points are pushed.
		/// </summary>
		Vector3[] LocQueue;

		float totalElapsed = 0f;
		float elapsed = 0f;

		/// <summary>
		/// Shared fade factor that rises from 0 by about one per second with random jitter. It
		/// stops growing once it reaches 1, though it can pass 1 slightly on the last step.
		/// </summary>
		float fadeInAlpha = 0f;

		public OrbitalTrailPS(Game cGame) : base(cGame)
		{
			LocQueue = new Vector3[4];
			TrailStartColor = ColorHelp.Average(Color.AliceBlue, Color.Cyan);
			TrailEndColor = ColorHelp.Average(Color.Blue, Color.Indigo);
			TrailStartSize = 16;
			TrailEndSize = 2;
		}


		/// <summary>
		/// Progress through the current segment, from 0 to 1. With speed 0.5 and 1.5 s elapsed, 1.5
		/// / 2 gives 0.75.
		/// </summary>
		private float GetNormalizedIndex() { return elapsed / (1/speed); }

		protected override void AfterUpdate(float fElapsedTimeInSeconds)
		{
			base.AfterUpdate(fElapsedTimeInSeconds);

			if(fadeInAlpha < 1)
				fadeInAlpha += fElapsedTimeInSeconds * Rand.Float(0.8f, 1.2f);
		}

		public void InitializeSwirlTrail(DefaultTexturedQuadParticle cParticle)
		{
			cParticle.Lifetime = 3.0f;
			cParticle.Visible = true;

			// The start point's offset from the emitter is rotated by the emitter orientation.
			cParticle.Position = Vector3.Transform(this.Position - Emitter.PositionData.Position, Emitter.OrientationData.Orientation.ToMatrix()) + Emitter.PositionData.Position;

			cParticle.StartSize = cParticle.Size = TrailStartSize;
			cParticle.EndSize = TrailEndSize;

			cParticle.StartColor = cParticle.Color = TrailStartColor;
			cParticle.EndColor = TrailEndColor;

			cParticle.Velocity = Vector3.Zero;
			cParticle.Acceleration = Vector3.Zero;
		}

		public void LoadSwirlBall()
		{
			this.ParticleInitializationFunction = InitializeSwirlTrail;
			this.ParticleEvents.RemoveAllEvents();
			this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
			this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
			this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut);
			this.ParticleEvents.AddEveryTimeEvent(UpdateParticleToFaceTheCamera);

			this.ParticleSystemEvents.AddEveryTimeEvent(UpdateParticleSystemDynamicallyUpdateParticlesEmittedBasedOnSpeed);
			this.ParticleSystemEvents.AddEveryTimeEvent(AdvanceSegment);
			// The curve is built relative to the emitter, so the emitter's position is added
			// afterwards to place the head in world space.
			this.ParticleSystemEvents.AddEveryTimeEvent((float elapsedTime) =>
				{
					this.Position = Vector3.CatmullRom(LocQueue[0], LocQueue[1], LocQueue[2], LocQueue[3], GetNormalizedIndex());
					this.Position = this.Position + this.Emitter.PositionData.Position;
				});
			this.ParticleEvents.AddEveryTimeEvent(OnUpdate);

			// The emitter's own rate is set to zero; NumberOfParticlesToEmitScale below scales the
			// speed-based emission event added above.
			this.Emitter.ParticlesPerSecond = 0;
			SetTexture(br.vc(1083421059));

			NumberOfParticlesToEmitScale = 0.05f;
		}

		/// <summary>
		/// Multiplies each particle's color by the shared fade factor, so the whole trail fades in
		/// together.
		/// </summary>
		void OnUpdate(DPSF.DPSFDefaultBaseParticle p, float dt)
		{
			p.Color *= fadeInAlpha;
		}

		void AdvanceSegment(float elapsedTime)
		{
			elapsed += elapsedTime;
			totalElapsed += elapsedTime;

			// When a segment ends, the timer resets to zero instead of carrying the overshoot into
			// the next segment, and exactly one new point is pushed.
			if(elapsed >= (1/speed))
			{
				elapsed = 0;
				Pushback();
			}
		}

		/// <summary>
		/// Shifts every point one slot toward the front, which drops LocQueue[0], then stores the
		/// new point in the last slot.
		/// </summary>
		private void Push(Vector3 val)
		{
			for(int i = 1; i < LocQueue.Length; i++)
				LocQueue[i-1] = LocQueue[i];
			LocQueue[3] = val;
		}

		private void Slope(float elapsedTime)
		{
			Position = Vector3.CatmullRom(LocQueue[0], LocQueue[1], LocQueue[2], LocQueue[3], GetNormalizedIndex());
			Position += Emitter.PositionData.Position;
		}

		void Pushback()
		{
			// sweep = sin²(totalElapsed/12) moves between 0 and 1 with a period of 12π seconds,
			// about 37.7 s. Both sphere angles are lerped to the same value between 0 and 2π, so
			// the control points sweep out and back along one path over that period.
			float sweep = (float)Math.Pow(Math.Sin(totalElapsed / 12), 2);
			Push(DPSF.DPSFHelper.PointOnSphere(MathHelper.Lerp(0, MathHelper.TwoPi, sweep), MathHelper.Lerp(0, MathHelper.TwoPi, sweep), radius));
		}
	}
}
