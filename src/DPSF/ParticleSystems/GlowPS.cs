using br=Yargis.ByteReplace;
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using XEL;

namespace DPSF.ParticleSystems
{
	/// <summary>
	/// (Multi-emitter(s))
	/// </summary>
	[Serializable] // This is important if you want to serialize this particle system.
	public partial class GlowPS : MESpritePS<GlowPSOptions>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GlowPS" /> class.
		/// </summary>
		/// <param name="cGame">The c game.</param>
		public GlowPS(Game cGame)
			: base(cGame)
		{
		}

		/// <summary>
		/// Records emitter positions so particles can follow their emitter by Steadiness.
		/// </summary>
		protected override void AfterUpdate(float fElapsedTimeInSeconds)
		{
            this.UpdateMultipleLastLocations();
		}


		/// <summary>
		/// Automatics the initialize.
		/// </summary>
		/// <param name="cGraphicsDevice">The c graphics device.</param>
		/// <param name="cContentManager">The c content manager.</param>
		/// <param name="cSpriteBatch">The c sprite batch.</param>
		public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
		{
			this.InitializeSpriteParticleSystem(cGraphicsDevice, cContentManager, 1000, 2000, br.vc(1083378732));
			// The next line is only necessary if you are creating multiple particle systems and you want a way to distinguish them from others.
			this.Name = br.vc(1083378896);


			LoadBoltEvents();
		}

        public void InitializeParticleGlow(SpriteParticle p)
		{
			var ops = PHelp.SetUpParticle<GlowPSOptions>(this, p);
			if (PHelp.EndOptionlessParticle(this, p, ops)) return;

			var roll = Rand.Int(20);

			// Glow particles grow from size 1. With Radius 80, EndSize ranges from 120 to 720.
			p.StartSize = 1;
            p.EndSize = ops.Radius * Rand.Float(.75f, 1.5f) * Rand.Float(2, 6);
			p.Lifetime = ops.Life * Rand.Float(1, 3);


			var color = Rand.Color(ops.StartColor, ops.EndColor);
            p.StartColor = ColorHelp.Add(color, Rand.Float(-.4f, .4f));
            p.EndColor = ColorHelp.Add(ops.EndColor, Rand.Float(-.4f, .4f));


            // Most particles (roll above 2) become shrinking sparks. The rest stay growing glows,
            // dimmed by .9.
            if (roll > 2)
            {
                // StartSize is 1 here, so this sets it. With Radius 80, that is about 6 to 360.
                p.StartSize *= ops.Radius * Rand.Float(.75f, 1.5f) * Rand.Float(2, 6) * Rand.Float(.05f, .5f);
                p.EndSize = 1;

                var speed = Rand.Float(.25f, 2);
                // This reads Velocity before it is replaced on the next line, so keep this order.
                p.Acceleration = (Rand.Float3Normal() - p.Velocity);
                p.Velocity = Rand.Float3Normal() * ops.Radius * speed;
                // Faster sparks live shorter. Speed 2 halves the life before the .6 to 1.1 factor.
                p.Lifetime *= 1 / speed * Rand.Float(.6f, 1.1f);
            }
			else
			{
                p.StartColor *= .9f;
                p.EndColor *= .9f;
			}

            
            // A random brightness factor on both ends varies the glow intensity per particle.
            p.StartColor *= Rand.Float(.3f, 1);
            p.EndColor *= Rand.Float(.3f, 1);
            p.Visible = true;


            p.VectorFromEmitter = p.Position;
            p.Position += Emitter.PositionData.Position;
		}


        /// <summary>
        /// Glows and sparks move away from the emitter while still following it by Steadiness,
        /// change size and colour, and fade.
        /// </summary>
        public void LoadBoltEvents()
        {
            this.ParticleInitializationFunction = InitializeParticleGlow;
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent((p, dt) => p.Velocity += p.Acceleration * dt);
            this.ParticleEvents.AddEveryTimeEvent(this.MoveParticle);
            this.ParticleEvents.AddEveryTimeEvent(this.KeepSteadyDistanceBased);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);
        }

	    public override ParticleEmitter CreateEmitter(GlowPSOptions options)
	    {
	        var emitter = base.CreateEmitter(options);
            // A fixed rate of 20 per second replaces whatever the base emitter set.
            emitter.ParticlesPerSecond = 20;

	        return emitter;
	    }
	}


    public class GlowPSOptions : EmitterOptionsLastLocTemplate
    {
        /// <summary>
        /// Defaults, including Steadiness .9. The sized constructor chains here, so it keeps that
        /// Steadiness.
        /// </summary>
        public GlowPSOptions()
            : base()
        {
            StartColor = Color.Green;
            EndColor = Color.Cyan;
            Radius = 80;
            Life = 1;
            Steadiness = .9f;
        }

        public GlowPSOptions(Color c1, Color c2, float radius, float life)
            : this()
        {
            StartColor = c1;
            EndColor = c2;
            Radius = radius;
            Life = life;
        }

        Color _StartColor;
        public Color StartColor
        {
            get { return _StartColor; }
            set { _StartColor = value; }
        }
        Color _EndColor;
        public Color EndColor
        {
            get { return _EndColor; }
            set { _EndColor = value; }
        }
        float _Radius;
        public float Radius
        {
            get { return _Radius; }
            set { _Radius = value; }
        }
        float _Life;
        public float Life
        {
            get { return _Life; }
            set { _Life = value; }
        }

        /// <summary>
        /// The copy carries LastLoc and Steadiness as well as the glow settings.
        /// </summary>
        public override IEmitterOptions Copy()
        {
            var op = new GlowPSOptions();
            op.StartColor = StartColor;
            op.EndColor = EndColor;
            op.Radius = Radius;
            op.Life = Life;
            op.LastLoc = LastLoc;
            op.Steadiness = Steadiness;
            return op;
        }
    }
}
