/*
 * Emits glowing quads behind a ship's engines, streaming along a direction set in each emitter's
 * options. Before each update, any emitter whose options hold a NaN last location has it set to
 * the emitter's current position. After the update, the last locations are advanced and each
 * EngineTrailPSOptions updates its trail. New particles may start at one of several trail offsets,
 * and while the options still hold boost particles, most come out faster and in orange-to-gold
 * colours. Emitters start at zero particles per second.
 */
using br=Yargis.ByteReplace;
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using DPSF.ParticleSystems;
using XEL;
using Yargis;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// The fiery trail left behind the engines of a ship
    /// </summary>
    [Serializable]
    public partial class EngineTrailPS : METexQuadPS<EngineTrailPSOptions>, IPerformanceTunablePS
    {
        public EngineTrailPS(Game cGame) : base(cGame) { }

        public void SetPerformanceLevel(float _performance)
        {
            performance = _performance;
        }

        protected override void BeforeUpdate(float fElapsedTimeInSeconds)
        {
            this.ForAllEmitters((ps, options, emitter) =>
            {
                IEmitterOptionsLastLocation opl = options as IEmitterOptionsLastLocation;
                // An unset (NaN) last location is replaced with the emitter's current position
                // before the update runs.
                if (opl != null && opl.LastLoc.HasNaN())
                {
                    opl.LastLoc = emitter.PositionData.Position;
                }
            });
        }

        protected override void AfterUpdate(float fElapsedTimeInSeconds)
        {
            this.UpdateMultipleLastLocations();
            for (int i = 0; i < Emitters.Count; i++)
            {
                // Options are looked up by the emitter ID at index i, and the cast expects every
                // emitter here to hold EngineTrailPSOptions.
                EngineTrailPSOptions etops = Options[Emitters.IDs[i]] as EngineTrailPSOptions;
                etops.UpdateTrail();
            }
        }

        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            // Pass all the modified data to the base class which will do the rest of the initialization process and create the
            // Vertex and Index buffers.  It will also load the Effect file and find all the Techniques that are in it.
            base.InitializeTexturedQuadParticleSystem(cGraphicsDevice, cContentManager, 1000, 50000, this.UpdateVertexProperties, br.vc("FeldsparNeon.sae12.xnb"));

            this.Name = br.vc("Engine Trail");

            // Automatically Load The Fire Ring Effect Events
            this.LoadFireRingEvents();
        }
        
        public void InitializeParticleTrail(TexQuadParticle p)
        {
            EngineTrailPSOptions ops = PHelp.SetUpParticle<EngineTrailPSOptions>(this, p);
            if (PHelp.EndOptionlessParticle(this, p, ops)) return;

            bool boost = false;
            // Each boosted particle uses up one of BoostParticles, so a burst ends when the count
            // reaches zero. The Rand.Int(100) < 85 test still leaves some particles normal during
            // a burst.
            if (ops.BoostParticles > 0 && XEL.Rand.Int(100) < 85)
            {
                boost = true;
                ops.BoostParticles--;
            }
            Vector3 move = Vector3.Zero;
            // The offset is chosen in emitter-local space and is rotated by the emitter's
            // orientation below before being added to the position. When there are no offsets, the
            // particle stays at the emitter point.
            if (ops.MultipleTrailPositions.Count > 0) move = ops.MultipleTrailPositions[XEL.Rand.Index(ops.MultipleTrailPositions)];
            // For example, a MaxLife of 2 gives lifetimes between 0.1 and 2 seconds.
            p.Lifetime = Rand.Float(ops.MaxLife / 20, ops.MaxLife);

            // TransformNormal rotates the stream direction by the emitter's orientation without
            // translating it, so the trail points out of the engines whichever way the ship faces.
            Vector3 pdir = Vector3.TransformNormal(ops.StreamDirection, Emitter.OrientationData.Orientation.ToMatrix());

            p.Velocity = pdir * ops.CurrentSpeed;
            p.Orientation = (Vector3.Backward * Rand.Angle()).ToQuaternion();
            p.StartSize = Rand.Float(ops.MaxSize / 5, ops.MaxSize);
            // Particles shrink to a twentieth of their start size.
            p.EndSize = p.StartSize / 20;
            p.Position += Vector3.Transform(move, Emitter.OrientationData.Orientation.ToMatrix());

            if (boost)
            {
                p.Velocity = pdir * ops.BoostSpeed;
                Color scol = XEL.Rand.Color(Color.OrangeRed, Color.Gold);
                p.StartColor = scol.Add(Rand.Float(-0.4f, 0.5f));
                p.EndColor = XEL.Rand.Color(Color.OrangeRed, Color.Gold).Add(Rand.Float(-0.4f, 0.5f));
            }
            else
            {
                var scol = XEL.Rand.Color(ops.StartColor, ops.EndColor);
                p.StartColor = scol.Add(Rand.Float(-0.4f, 0.5f));
                p.EndColor = ops.EndColor.Add(Rand.Float(-0.4f, 0.5f));
            }
            PHelp.FinishInitializingEmitterFollowingParticle(this, p);
        }

        /// <summary>
        /// Trail particles stay where they were emitted and drift along the stream, shrinking,
        /// changing colour, facing the camera and fading out.
        /// </summary>
        public void LoadFireRingEvents()
        {
            this.ParticleInitializationFunction = InitializeParticleTrail;
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionUsingVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleToFaceTheCamera);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut, 100);
        }

        public override ParticleEmitter CreateEmitter(EngineTrailPSOptions options)
        {
            ParticleEmitter e = base.CreateEmitter(options);
            e.ParticlesPerSecond = 0;
            return e;
        }

        /// <summary>
        /// Set by SetPerformanceLevel.
        /// </summary>
        internal float performance;
    }
}
