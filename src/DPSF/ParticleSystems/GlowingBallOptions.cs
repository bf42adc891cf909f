/*
 * Options for one glowing-ball emitter: Update walks a timed list of phases, then sets the
 * emitter's particle rate from Density, a factor for the current phase and, when the owning system
 * is a GlowingBallPS, that system's performance value.
 */
using System;

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics; 
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

using XEL;

namespace DPSF.ParticleSystems
{

	public class GlowingBallOptions : EmitterOptionsLastLocTemplate
	{
		public GlowingBallOptions()
		{
			this.Colors = new Color[] { Color.Cyan, Color.Blue, Color.Magenta, Color.Red };

			this.Radius = 80;
			// Seconds per phase; a -1 entry never ends, so with these values the phases last 2, 1
			// and 2 seconds and the fourth holds for good.
			this.PhaseLength =          new float[]{  2,    1,      2,          -1 };

			
			//default values
			this.Steadiness = .9f;
			this.Phase = 0;
			this.Percent = 0;
			this.PhaseTime = 0;
			
		}

		public float Radius
		{ get; set; }

		public float Density //boost this number a bit to fill in the 'ball'
		{ get; set; }
		
		public float AverageSize
		{ get; set; }

		public Color[] Colors
		{ get; set; }

        public int Phase
		{ get; set; }

		public float Percent
		{ get; set; }

		public float PhaseTime
		{ get; set; }

		public float[] PhaseLength
		{ get; set; }

		public void Update(float time)
		{
			if (PhaseLength.Length > Phase)
			{
				this.PhaseTime += time;
				// At most one phase advances per call and surplus time is dropped, e.g. PhaseTime
				// 2.3 against a length of 2 moves to the next phase at 0, not 0.3.
				if (PhaseTime >= PhaseLength[Phase] && PhaseLength[Phase] != -1)
				{
					Phase++;
					PhaseTime = 0;
				}

				// Percent is the fraction of the current phase done, e.g. 0.5 s into a 1 s phase
				// gives 0.5.
				if (PhaseLength.Length > Phase)
					Percent = PhaseTime / PhaseLength[Phase];
			}

			this.UpdateDensity();
			
		}

		void UpdateDensity()
		{
			if (Emitter == null) return;

			
			

			float density = this.Density;
            // A phase value that matches no case, such as one past the end of the list, keeps
            // Density unchanged.
            switch ((GlowingBallPhaseName)Phase)
            {
                case GlowingBallPhaseName.BuildBall:
                    density *= .9f;
                    break;
                case GlowingBallPhaseName.Ball:
                    density *= .6f;
                    break;
                case GlowingBallPhaseName.ExlodeBall:
                    density *= .9f;
                    break;
                case GlowingBallPhaseName.RushTowardCamera:
                    density *= .6f;
                    break;
                default:
                    break;
            }
			

			var ball = System as GlowingBallPS;
			if (ball != null)
			{
				// A fifth of the rate stays whatever the performance and the rest scales with it,
				// e.g. Density 100 in a 0.6 phase is 60, and performance 0.5 gives 12 + 24 = 36.
				density = (density * .2f + density * .8f * ball.performance);
			}
	
			this.Emitter.ParticlesPerSecond  = density ;
		}

		public override IEmitterOptions Copy()
		{
			var opt = new GlowingBallOptions();
			opt.Radius = this.Radius;
			opt.Density = this.Density;
			opt.AverageSize = this.AverageSize;

            // New arrays let the copy's phase lengths and colours change without touching this
            // instance; Phase, Percent and PhaseTime are not copied, so the copy starts at the
            // first phase.
            opt.PhaseLength = new float[this.PhaseLength.Length];
			PhaseLength.CopyTo(opt.PhaseLength, 0);

			opt.Colors = new Color[this.Colors.Length];
			Colors.CopyTo(opt.Colors, 0);

			return opt;
		}
	}
}
