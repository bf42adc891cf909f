/*
 * Emits a glowing trail of ice crystals around each emitter, each crystal cut from a horizontal
 * strip of 256-pixel frames and drawn additively. The static constructor builds a shared colour
 * list and a frame table. InitializeParticleTrail picks a frame, size, spin and two colours per
 * particle, and the update events registered in LoadIceTrailEvents then move, turn, resize,
 * recolour and fade it. CreateEmitter sets the emission rate from the last value passed to
 * SetPerformanceLevel, so that value should be set before emitters are created.
 */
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
	[Serializable] // This is important if you want to serialize this particle system.
	public partial class IceTrailPS : MESpriteTexCoordsPS<IceTrailPSOptions>
        , IDPSFParticleSystem
		, IPerformanceTunablePS
    {
		/// <summary>
		/// Read only in CreateEmitter, so a later change affects new emitters and leaves existing
		/// ones at their rate; it stays 0 until SetPerformanceLevel is called.
		/// </summary>
		private float performance;
        public static readonly Color[] color; 
        public static readonly Rectangle[] textures;
		public IceTrailPS(Game cGame) : base(cGame)
        {

        }

        static IceTrailPS()
        {
            color = new Color[]
            {
                Color.White,
                Color.AliceBlue,
                Color.LightBlue,
                Color.PowderBlue,
                Color.SlateBlue,
                Color.Blue,
                Color.MidnightBlue,
                Color.SkyBlue,
            };
            // Nine entries over five distinct frames: entries 0 to 4 hold frames 0 to 4, entries 5
            // and 6 repeat frames 3 and 4, and entries 7 and 8 repeat them again, so a uniform
            // pick lands on frame 3 or 4 six times in nine.
            textures = new Rectangle[9];
            for (int i = 0; i < 5; i++)
            {
                textures[i] = new Rectangle(i* 256, 0,256, 256);;
            }
            for (int i = 3; i < 5; i++)
            {
                textures[i + 2] = new Rectangle(i* 256, 0, 256, 256);;
            }
            for (int i = 3; i < 5; i++)
            {
                textures[i + 4] = new Rectangle(i* 256, 0, 256, 256);;
            }
        }
		#region IPerformanceTunablePS

		public void SetPerformanceLevel(float _performance)
		{
			performance = _performance;
		}

		#endregion IPerformanceTunablePS

        protected override void InitializeRenderProperties()
        {
            base.InitializeRenderProperties();

            RenderProperties.BlendState = BlendState.Additive;
        }

        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            this.InitializeSpriteParticleSystem(cGraphicsDevice, cContentManager, 1000, 5000, br.vc(1083378895));

            // The next line is only necessary if you are creating multiple particle systems and you want a way to distinguish them from others.
            this.Name = br.vc(1083379445);

			LoadIceTrailEvents();
        }

        /// <summary>
        /// Initializes the particle with the specified parameters
        /// </summary>
        public void InitializeParticleTrail(SpriteTexCoordsParticle p)
        {
            IceTrailPSOptions ops = PHelp.SetUpParticle<IceTrailPSOptions>(this, p);
            if (PHelp.EndOptionlessParticle(this, p, ops)) return;

            // Half the time an entry is drawn from the frame table; otherwise entry 4 (frame 4) is
            // used directly.
            var texIndex = Rand.Int(2) == 0 ? Rand.Int(textures.Length) : 4;

            p.Lifetime = ops.MaxLife * Rand.Float(.5f, 1.3f);

            p.Position = Emitter.PositionData.Position;
            p.Position += Rand.Float3(-ops.Radius, ops.Radius);

            var size = ops.Radius;
            // Entries 3 and up (frames 3 and 4) become large crystals, 1 to 3 times Radius; others
            // are half Radius. With Radius 30, entry 6 gives 30 to 90 and entry 1 gives 15, before
            // the further 0.5 to 1.2 factor.
            if (texIndex >= 3)
                size *= Rand.Float(1, 3);
            else
                size *= .5f;

            p.StartSize = size* Rand.Float(.5f, 1.2f);
            p.EndSize = p.StartSize * Rand.Float(.5f, 1.2f);
            // Drift is scaled by Radius, so with Radius 30 each axis moves at most 3 units per
            // second.
            p.Velocity = ops.Radius * Rand.Float3(-.1f, .1f);
            p.Rotation = RandomNumber.Between(0, MathHelper.TwoPi);
            p.RotationalVelocity = RandomNumber.Between(-MathHelper.PiOver2 / 1.5f, MathHelper.PiOver2 / 1.5f);

            // Texture coordinates are set only when the index falls inside the table.
            if (texIndex < textures.Length)
            {
                p.SetTextureCoordinates(textures[texIndex]);
            }

            int startColorIndex = RandomNumber.Next(IceTrailPS.color.Length);
            if (startColorIndex < IceTrailPS.color.Length)
                p.StartColor = IceTrailPS.color[startColorIndex];
            // Each channel gets its own shift within plus or minus ColorVariance, then a single
            // shift within plus or minus BrightVariance is applied to the colour.
            p.StartColor = ColorHelp.Add(p.StartColor
                , RandomNumber.Between(-ops.ColorVariance, ops.ColorVariance)
                , RandomNumber.Between(-ops.ColorVariance, ops.ColorVariance)
                , RandomNumber.Between(-ops.ColorVariance, ops.ColorVariance)
                );
            p.StartColor = ColorHelp.Add(p.StartColor
                , RandomNumber.Between(-ops.BrightVariance, ops.BrightVariance)
                );
            int endColorIndex = RandomNumber.Next(IceTrailPS.color.Length);
            if (endColorIndex < IceTrailPS.color.Length)
                p.EndColor = IceTrailPS.color[endColorIndex];
            p.EndColor = ColorHelp.Add(p.EndColor
                , RandomNumber.Between(-ops.ColorVariance, ops.ColorVariance)
                , RandomNumber.Between(-ops.ColorVariance, ops.ColorVariance)
                , RandomNumber.Between(-ops.ColorVariance, ops.ColorVariance)
                );
            p.EndColor = ColorHelp.Add(p.EndColor
                , RandomNumber.Between(-ops.BrightVariance, ops.BrightVariance)
                );
        }


        /// <summary>
        /// Ice crystals stay in the trail, drift slowly, turn, change size and colour and fade.
        /// </summary>
        public void LoadIceTrailEvents()
        {
            this.ParticleInitializationFunction = InitializeParticleTrail;
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionUsingVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            // Runs with an order value of 100, so fading can be ordered relative to the events
            // added above.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut, 100);
        }

        public override ParticleEmitter CreateEmitter(IceTrailPSOptions ops)
        {
            var em = base.CreateEmitter(ops);
            // Performance 0 gives 56 particles per second and 1 gives 80.
            em.ParticlesPerSecond = 56 + 24*performance;
            return em;
        }

    }

    public class IceTrailPSOptions : EmitterOptionsTemplate
    {
        public IceTrailPSOptions()
        {
            Radius = 30;
            MaxLife = 1.2f;
            ColorVariance = .3f;
            BrightVariance = .6f;
        }

        public IceTrailPSOptions(IceTrailPSOptions ops)
        {
            Radius = ops.Radius;
            MaxLife = ops.MaxLife;
            ColorVariance = ops.ColorVariance;
            BrightVariance = ops.BrightVariance;
        }
        float _radius;
        public float Radius
        {
            get { return _radius; }
            set { _radius = value; }
        }
        float _maxLife;
        public float MaxLife
        {
            get { return _maxLife; }
            set { _maxLife = value; }
        }
        float _colorVariance;
        public float ColorVariance
        {
            get { return _colorVariance; }
            set { _colorVariance = value; }
        }
        float _brightVariance;
        public float BrightVariance
        {
            get { return _brightVariance; }
            set { _brightVariance = value; }
        }

        public override IEmitterOptions Copy()
        {
            // Copies all four settings through the copy constructor.
            return new IceTrailPSOptions(this);
        }
    }

    [Serializable]
    public class LetterParticle2 : DefaultSpriteParticle
    {
    }
}
