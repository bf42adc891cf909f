/*
 * Drives a textured-quad particle system that forms a glowing ball around each emitter. How each
 * new particle starts depends on the phase held in that emitter's GlowingBallOptions. AfterUpdate
 * passes the elapsed time to every emitter's options. InitializeParticleGlow reads Phase and
 * Percent to pick one of the Init methods, then assigns colors and turns the local offset into a
 * world position. LoadBoltEvents registers per-frame events that apply acceleration, move
 * particles, keep them steady relative to the emitter, lerp their size, face the camera and apply
 * the glow fade.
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
    /// <summary>
    /// This particle system creates a blob-like image that has its particles grow and shrink in random ways.
    /// </summary>
    [Serializable]
    public partial class GlowingBallPS
        : METexQuadPS<GlowingBallOptions>
        , IDPSFParticleSystem
        , IPerformanceTunablePS
    {
        // fields
        internal float performance = 1f;

        public GlowingBallPS(Game cGame) : base(cGame)
        {

        }

        protected override void AfterUpdate(float fElapsedTimeInSeconds)
        {
            // Update is called on every emitter's options once per system update, with the same
            // elapsed seconds.
            this.ForAllEmitters((ps, options, emitter) =>
            {
                var opts = options as GlowingBallOptions;
                opts.Update(fElapsedTimeInSeconds);
            });
        }

        protected override void AfterDraw()
        {
            base.AfterDraw();
        }

        protected override void InitializeRenderProperties()
        {
            base.InitializeRenderProperties();

            // CullMode.None turns off back-face culling, so each quad is drawn whichever side
            // faces the viewer.
            RenderProperties.RasterizerState.CullMode = CullMode.None;
        }

        #region IPerformanceTunablePS

        public void SetPerformanceLevel(float _performance)
        {
            this.performance = _performance;
        }

        #endregion IPerformanceTunablePS

        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            // Initialize the textured quad particle system using either AlphaBlendedColoredTexturedQuadParticleVertex or AdditiveColoredTexturedQuadParticleVertex.
            this.InitializeTexturedQuadParticleSystem(cGraphicsDevice, cContentManager, 500, 2000, UpdateVertexProperties, br.vc(1083378732));
            // The next line is only necessary if you are creating multiple particle systems and you want a way to distinguish them from others.
            this.Name = br.vc(1083378896);


            LoadBoltEvents();
        }
        /// <summary>
        /// Initializes the particle with the specified parameters
        /// </summary>
        protected void InitRushToCamera(GlowingBallOptions ops, TexQuadParticle p)
        {
            // The start position is a random sideways offset, vecTrack, plus a point on the far
            // side of the emitter from the camera, so particles begin behind the emitter and head
            // toward the viewer.
            var vecFlat = Rand.Angle3(-1, 1);
            vecFlat.Normalize();
            var cameraVector = CameraPosition - Emitter.PositionData.Position;
#pragma warning disable 219
            float cameraDistance;
            // cameraVector becomes the unit direction from the emitter to the camera, and
            // cameraDistance gets the distance.
            cameraVector = cameraVector.NormalizeSafelyAndLength(out cameraDistance);

            var vecTrack = ops.Radius * Rand.Float(30f) * vecFlat;
            // The lower bound grows with the sideways offset: with Radius 2 and a vecTrack of
            // length 20, the factor is drawn from 16 to 60, so particles farther out sideways
            // start farther behind.
            var vecGoToCam = ops.Radius * Rand.Float(6f + vecTrack.Length() / ops.Radius, 60f) * -cameraVector;

            p.Position = vecTrack + vecGoToCam;
            p.Lifetime = Rand.Float(.6f, 4f);


            var inOutDirection = Vector3.Normalize(Rand.Angle3(-1, 1));
            var vecStraightTolCam = ops.Radius * Rand.Float(30f) * cameraVector;
            var vecInOut = ops.Radius * Rand.Float(1.5f) * inOutDirection;
            p.Velocity =
                            vecStraightTolCam
                            + vecInOut;

            // Acceleration repeats the camera-ward part of the velocity, so these particles keep
            // speeding up toward the camera, minus a pull of 2 along inOutDirection.
            p.Acceleration = vecStraightTolCam - inOutDirection * 2f;

            cameraDistance = (CameraPosition - p.Position + ops.Emitter.PositionData.Position).Length();


            // The upper bound for the start size is itself random, between .5 and 1.5, before
            // scaling by Radius.
            var startSize = Rand.Float(.05f, Rand.Float(0.5f, 1.5f)) * ops.Radius;
            p.StartSize = p.Size = startSize;
            p.EndSize = Rand.Float(.1f, 1f) * ops.Radius;
#pragma warning restore 219
        }
        /// <summary>
        /// Initializes the particle with the specified parameters
        /// </summary>
        protected static void InitOutward(GlowingBallOptions ops, TexQuadParticle p)
        {
            var direction = Rand.Angle3(-1, 1);
            direction.Normalize();
            var distance = ops.Radius * Rand.Float();
            p.Position = distance * direction;
            p.Lifetime = Rand.Float(.05f, 4);

                var speed = Rand.Float(.05f, 2);
                // Speed is Radius / Lifetime times a factor of .5 to 3, so at that speed a
                // particle covers about .5 to 3 radii over its life; with Radius 10 and Lifetime
                // .5 the base speed is 20.
                p.Velocity = 1f /p.Lifetime * ops.Radius * direction * Rand.Float(.5f, 3);
            p.Size = p.StartSize = Rand.Float(.05f, .5f) * ops.Radius;
            p.EndSize = Rand.Float(.1f, 1f) * ops.Radius;
        }
        /// <summary>
        /// Initializes the particle with the specified parameters
        /// </summary>
        protected static void InitInward(GlowingBallOptions ops, TexQuadParticle p)
        {
            var direction = Rand.Angle3(-1, 1);
            direction.Normalize();
            // Inward particles start exactly Radius from the center and move at Radius / Lifetime
            // toward it, so by velocity alone they reach the emitter center as their life ends.
            var distance = ops.Radius* 1;
            p.Position = distance * direction;
            p.Lifetime = Rand.Float(.05f, 2);

            p.Velocity = 1f / p.Lifetime * ops.Radius * -direction;
            p.Size = p.StartSize = Rand.Float(.05f, .5f) * ops.Radius;
            p.EndSize = Rand.Float(.1f, 1f) * ops.Radius;
        }

        /// <summary>
        /// Initializes the particle with the specified parameters
        /// </summary>
        protected static void InitBall(GlowingBallOptions ops, TexQuadParticle p)
        {
            var direction = Rand.Angle3(-1, 1);
            direction.Normalize();
            var length = ops.Radius * Rand.Float();
            p.Position = length * direction;
            // Scaling X by .9 to 1.3 stretches the ball slightly along X.
            p.Position.X *= Rand.Float(.9f, 1.3f);
            p.Lifetime = Rand.Float(.2f, 2);


            direction = Rand.Angle3(-1, 1);
            direction.Normalize();
            length = ops.Radius * Rand.Float();
            // Adding p.Position biases the velocity outward in proportion to how far from the
            // center the particle starts.
            p.Velocity = length * direction + p.Position;

            p.Size = p.StartSize = Rand.Float(.1f, 2) * ops.Radius;
            p.EndSize = Rand.Float(.1f, 2) * ops.Radius;
        }

        /// <summary>
        /// Initializes the particle with the specified parameters
        /// </summary>
        public void InitializeParticleGlow(TexQuadParticle p)
        {
            GlowingBallOptions ops = PHelp.SetUpParticle<GlowingBallOptions>(this, p);
            if (PHelp.EndOptionlessParticle(this, p, ops)) return;


            // Worked case for BuildBall: with Percent .3, a roll under 30 makes a ball particle
            // and any other roll makes an inward one.
            var roll = Rand.Int(100);
            switch ((GlowingBallPhaseName)ops.Phase)
            {
                case GlowingBallPhaseName.BuildBall:
                    // The share of ball particles versus inward ones grows with ops.Percent. For
                    // example, Percent .5 gives about half when roll is drawn from 100.
                    if (roll < (ops.Percent * 100))
                        InitBall(ops, p);
                    else
                        InitInward(ops, p);
                    break;
                case GlowingBallPhaseName.Ball:
                    InitBall(ops, p);
                    break;
                case GlowingBallPhaseName.ExlodeBall:
                    // ExlodeBall multiplies Percent by 10, so with Percent .5 only rolls under 5
                    // make a ball particle and the rest fly outward.
                    if (roll < (ops.Percent * 10))
                        InitBall(ops, p);
                    else
                        InitOutward(ops, p);
                    break;
                case GlowingBallPhaseName.RushTowardCamera:
                    InitRushToCamera(ops, p);
                break;
                // A phase matching no case leaves position, velocity and size as SetUpParticle
                // left them; colors are still assigned below.
                default:
                    break;
            }



            var colorIndex = Rand.Int(Rand.Index(ops.Colors));
            var endColorIndex = Rand.Int(Rand.Index(ops.Colors));
            p.Color = ops.Colors[colorIndex];
            p.EndColor = ops.Colors[endColorIndex];
            // StartColor and EndColor are both built from p.Color plus random offsets. Red and
            // blue get Rand.Float(.3f). The green offset's lower bound is the negative of the
            // color's own green from ToFloat, so green can drop by about as much as it holds.
            p.StartColor = ColorHelp.Add(p.Color
                ,Rand.Float(.3f)
                ,Rand.Float(-p.Color.G.ToFloat(), .2f)
                ,Rand.Float(.3f)
                );
            p.EndColor = ColorHelp.Add(p.Color
                ,Rand.Float(.3f)
                ,Rand.Float(-p.Color.G.ToFloat() - .1f, .2f)
                ,Rand.Float(.3f)
                );
            p.Visible = true;


            // VectorFromEmitter is stored before the emitter position is added, so it holds the
            // local offset rather than the world position.
            p.VectorFromEmitter = p.Position;
            p.Position += Emitter.PositionData.Position;
        }
        /// <summary>
        /// Particles move from their place around the emitter while following it by Steadiness,
        /// face the camera, change size and glow in and out.
        /// </summary>
        public void LoadBoltEvents()
        {
            this.ParticleInitializationFunction = InitializeParticleGlow;
            this.ParticleEvents.RemoveAllEvents();
            // Velocity gains Acceleration × dt each frame; of the initializers here, only
            // InitRushToCamera sets Acceleration.
            this.ParticleEvents.AddEveryTimeEvent((p, dt) => p.Velocity += p.Acceleration * dt);
            this.ParticleEvents.AddEveryTimeEvent(this.MoveParticle);
            this.ParticleEvents.AddEveryTimeEvent(this.KeepSteadyDistanceBased);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleToFaceTheCamera);
            this.ParticleEvents.AddEveryTimeEvent(ParticleUpdateGlow, 100);
        }

        ///<summary>
        /// Update colors
        ///</summary>
        private void ParticleUpdateGlow(DPSFDefaultBaseParticle particle, float fElapsedTimeInSeconds)
        {
            base.UpdateParticleColorUsingLerp(particle, fElapsedTimeInSeconds);
            // fadeIn × fadeOut × 2 equals 2t(1−t). It is 0 at birth and at death and peaks at .5
            // when t = .5, and t = .25 gives .375, so a particle is brightest mid-life at half its
            // lerped color.
            var fadeIn = MathHelper.Lerp(0f, 1f, particle.NormalizedElapsedTime);
            var fadeOut = MathHelper.Lerp(1f, 0f, particle.NormalizedElapsedTime);
            particle.Color = particle.Color * (fadeIn * fadeOut * 2);
        }
    }
}
