/*
 * Spawns plumes of particles that rise from random points of a logo outline and move with their
 * emitter. Each LogoBurstOptions keeps a list of live plumes: its Update randomly starts a new
 * plume at a scaled logo point, raises the emitter rate by that plume's rate, ages every plume and
 * removes finished ones, lowering the rate again. LogoBurstPS.AfterUpdate drives this for every
 * emitter after the particles are updated, stores the emitter position as LastLoc and enables the
 * emitter only while State is not Dead. New particles are handed to a random live plume for setup,
 * and ParticleUpdateLogo shifts every particle by part of the emitter's movement since the last
 * update.
 */
using br=Yargis.ByteReplace;
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;

using XEL;

namespace DPSF.ParticleSystems
{
    public class LogoBurstOptions : EmitterOptionsLastLocTemplate
    {
        public LogoBurstOptions()
            : base()
        {
            Scale = Vector2.One;

            LastLoc = Vector3.Zero;

            Steadiness = .6f;

            // Starts Dead, so an emitter stays disabled until State is changed.
            State = LogoPSState.Dead;
            ChanceOfPlume = .2f;
        }
        Vector2 scale;
        public Vector2 Scale
        {
            get { return scale; }
            set { scale = value; }
        }
        LogoPSState _State;
        public LogoPSState State
        {
            get { return _State; }
            set { _State = value; }
        }
        float _ChanceOfPlume;
        public float ChanceOfPlume
        {
            get { return _ChanceOfPlume; }
            set { _ChanceOfPlume = value; }
        }

        /// <summary>
        /// Bounds between which Plume.Random picks each new plume's settings.
        /// </summary>
        public Plume MaxPlume = Plume.GetMax(), MinPlume = Plume.GetMin();

        public List<Plume> Plumes = new List<Plume>();

        public void Update(float time)
        {
            // The chance applies once per Update call, so the number of plumes started per second
            // depends on the frame rate.
            if (Rand.Float() < ChanceOfPlume)
            {
                var logoBurstPS = this.System as LogoBurstPS;
                // Without a LogoBurstPS owner, Update returns before aging plumes, so existing
                // plumes neither finish nor give back their rate.
                if (logoBurstPS == null) return;

                var index = Rand.Index(logoBurstPS.GetLogoPoints());
                var point = logoBurstPS.GetLogoPoints()[index];
                point *= Scale;
                // Logo points are 2D; scaling by Scale places them on the emitter, and a random
                // depth of plus or minus 3 spreads them slightly.
                var source = new Vector3(point, Rand.Float(-3, 3));
                var plume = Plume.Random(MinPlume, MaxPlume, source);

                this.Emitter.ParticlesPerSecond += plume.ParticlesPerSecond;
                Plumes.Add(plume);
            }
            // Walks backwards so RemoveAt does not shift entries that are still to be visited.
            for (int i = Plumes.Count - 1; i > -1; i--)
            {
                var plume = Plumes[i];
                plume.Age += time;
                // Reads the plume, ages it and writes it back, so the new age is kept even if
                // Plume is a value type.
                Plumes[i] = plume;
                var p = Plumes[i];
                if (p.IsOver)
                {
                    // Subtracts the same amount that was added when the plume started, keeping the
                    // emitter rate equal to the sum of live plume rates.
                    this.Emitter.ParticlesPerSecond -= Plumes[i].ParticlesPerSecond;
                    Plumes.RemoveAt(i);
                }
            }
        }

        public float CountPlumeParticles()
        {
            float sum = 0f;
            for (int i = Plumes.Count - 1; i > -1; i--)
                sum += Plumes[i].ParticlesPerSecond;
            return sum;
        }

        public override IEmitterOptions Copy()
        {
            // The copy starts with an empty plume list and default plume bounds; only the five
            // settings below carry over.
            var op = new LogoBurstOptions();
            op.LastLoc = LastLoc;
            op.Steadiness = Steadiness;
            op.Scale = Scale;
            op.State = State;
            op.ChanceOfPlume = ChanceOfPlume;
            return op;
        }
    }

    public partial class LogoBurstPS : MESpriteTexCoordsPS<LogoBurstOptions>
    {
        private Vector2[] logoPoints;
        public LogoBurstPS(Game cGame)
            : base(cGame)
        {
            // Width and Height come from the logo sprite, while the outline points are loaded
            // separately as a Vector2 array.
            var logoTexture = Xel.Assets.Sprites[br.vc(1083378920)];
            SetLogoPoints(Game.Content.Load<Vector2[]>(br.vc(1083378839)));
            Width = logoTexture.Width;
            Height = logoTexture.Height;
        }

        internal Vector2[] GetLogoPoints()
        {
            return logoPoints;
        }

        private void SetLogoPoints(Vector2[] value)
        {
            this.logoPoints = value;
        }
        public int Width
        {
            get; private set;
        }
        public int Height
        {
            get; private set;
        }

        protected override void InitializeRenderProperties()
        {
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
            float time = fElapsedTimeInSeconds;
            this.ForAllEmitters((ps, options, emitter) =>
                {
                    var opts = options as LogoBurstOptions;
                    // Runs after the particle events for this frame, so ParticleUpdateLogo sees
                    // the previous frame's position in LastLoc.
                    opts.LastLoc = emitter.PositionData.Position;
                    opts.Update(time);
                    emitter.Enabled = !(opts.State == LogoPSState.Dead);
                }
                );
        }

        protected override void AfterDraw()
        {
        }

        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            this.InitializeSpriteParticleSystem(cGraphicsDevice, cContentManager, 1000, 50000, br.vc(1083378868));

            // The next line is only necessary if you are creating multiple particle systems and you want a way to distinguish them from others.
            this.Name = br.vc(1083378504);

			LoadLogoEvents();
        }

        /// <summary>
        /// Initializes the particle with the specified parameters
        /// </summary>
        public void InitParticleUnderLogo(SpriteTexCoordsParticle cParticle)
        {
            LogoBurstOptions ops = PHelp.SetUpParticle<LogoBurstOptions>(this, cParticle);
            if (PHelp.EndOptionlessParticle(this, cParticle, ops)) return;

            cParticle.StartColor = Rand.Color(Color.Cyan, Rand.Color(Color.Blue, Color.AliceBlue));
            cParticle.EndColor = Rand.Color(Color.Blue, Rand.Color(Color.DarkMagenta, Color.Indigo));
            cParticle.Visible = true;

            // With no live plume the particle keeps the setup from SetUpParticle and only gains
            // the emitter position and a frame.
            if (ops.Plumes.Count > 0)
            {
                int plumeIndex = Rand.Index(ops.Plumes);
                // Clamps the index so it stays inside the list.
                if (plumeIndex >= ops.Plumes.Count)
                    plumeIndex = ops.Plumes.Count - 1;
                ops.Plumes[plumeIndex].InitializeParticle(cParticle);
            }
            // Plume setup gives a position relative to the emitter; adding the emitter position
            // moves it into world space.
            cParticle.Position += this.Emitter.PositionData.Position;
            // Picks one of the 256-pixel frames laid out in a row in the texture.
            var frame = Rand.Int(7);
            cParticle.SetTextureCoordinates(new Rectangle(frame * 256, 0, 256, 256));
        }

        /// <summary>
        /// Plume particles rise from the logo and follow it by Steadiness, turning, changing size
        /// and colour and fading.
        /// </summary>
        public void LoadLogoEvents()
        {
            this.ParticleInitializationFunction = InitParticleUnderLogo;
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionUsingVelocity);
            this.ParticleEvents.AddEveryTimeEvent(ParticleUpdateLogo);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);
        }

        private void ParticleUpdateLogo(SpriteTexCoordsParticle particle, float fElapsedTimeInSeconds)
        {
            var opts = particle.Options as LogoBurstOptions;
            if (PHelp.EndOptionlessParticle(this, particle, opts)) return;

            // Moves the particle by Steadiness times the emitter's movement since the last update;
            // if the emitter moved 10 units with Steadiness 0.6, the particle moves 6, so it
            // partly follows and partly lags behind.
            particle.Position += (this.Emitter.PositionData.Position - opts.LastLoc) * opts.Steadiness;
        }
    }
}
