/*
 * Draws a plasma bolt with sprite particles from several emitters, each set up by its own
 * PlasmaBoltPSOptions, and drives a child RingTrailPS that draws a ring beside each bolt.
 * Initialize sets up this system with the lightning and cloud sprites and LoadBoltEvents, then
 * creates and auto-initializes the ring system. CreateEmitter sets each emitter's rate from the
 * stored performance level and, when UseRings is set, builds ring options and a matching emitter
 * in the ring system. After every update, UpdateRings moves each ring emitter to the bolt's
 * current position. The ring system is then updated with the same camera position and drawn with
 * the same matrices.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;
using DPSF;
using DPSF.ParticleSystems;

using Melnovia;


namespace DPSF.ParticleSystems
{
    [Serializable]
    public class PlasmaBoltPS : MESpritePS<PlasmaBoltPSOptions>, IDPSFParticleSystem, IParentPS
    {
        /// <summary>
        /// Read only in CreateEmitter, where the rate is 48 + 12 * performance; for example, 0
        /// gives 48 particles per second and 2 gives 72.
        /// </summary>
        private float performance;      // Support for different performance levels than quality levels, quality levels may or may not be used

        /// <summary>
        /// The child ring system. This class creates it, updates it, draws it, reinitializes it and
        /// destroys it, so its life follows this system's life.
        /// </summary>
        public RingTrailPS Rings;
        

        /// <summary>
        /// 
        /// </summary>
        /// <param name="cGame"></param>
        public PlasmaBoltPS(Game cGame)
            :  base(cGame)
        {

        }


        /// <summary>
        /// Changes only the rate of emitters created after this call. Emitters that already exist
        /// keep their current ParticlesPerSecond.
        /// </summary>
        public void SetPerformanceLevel(float _performance)
        {
            this.performance = _performance;
        }

        /// <summary>
        /// Exposes the ring system, through ObjectAsEnumerable, as this parent system's children.
        /// </summary>
        public IEnumerable<IDPSFParticleSystem> ChildSystems
        {
            get { return this.Rings.ObjectAsEnumerable(); }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="options"></param>
        public void UpdateRings(IMultipleEmitterPS ps, IEmitterOptions options, ParticleEmitter emitter)
        {
            // Emitters whose options are of another type, or have no ring options, are skipped.
            // RingOptions stays null when UseRings was false at creation.
            PlasmaBoltPSOptions boltOptions = options as PlasmaBoltPSOptions;
            if ((boltOptions == null) || (boltOptions.Emitter == null) || (boltOptions.RingOptions == null) || (boltOptions.RingOptions.Emitter == null))
                return;

            // The ring's normal is the bolt emitter's Right axis rotated by its orientation. This
            // is the side opposite the Left axis that InitializeParticleTrail pushes non-random
            // particles along.
            boltOptions.RingOptions.Normal = Vector3.TransformNormal(Vector3.Right, boltOptions.Emitter.OrientationData.Orientation.ToMatrix());
            // With Radius 40 and identity orientation, the ring emitter sits at the bolt position
            // plus (40, 0, 0).
            boltOptions.RingOptions.Emitter.PositionData.Position = boltOptions.Emitter.PositionData.Position + boltOptions.Radius * boltOptions.RingOptions.Normal;
        }

        #region Standard Private Functions
        /// <summary>
        /// Last locations are recorded first, then the rings are placed from the emitters' current
        /// positions. The ring system is updated last, after it gets this system's camera position
        /// so its billboards face the same camera.
        /// </summary>
        protected override void AfterUpdate(float fElapsedTimeInSeconds)
        {
            this.UpdateMultipleLastLocations();
            this.ForAllEmitters(UpdateRings);

            this.Rings.CameraPosition = base.CameraPosition;
            this.Rings.Update(fElapsedTimeInSeconds);
            
        }

        /// <summary>
        /// The rings are drawn after the bolt with the same world, view and projection, so both
        /// share one camera space.
        /// </summary>
        protected override void AfterDraw()
        {
            this.Rings.SetWorldViewProjectionMatrices(this.World, this.View, this.Projection);
            this.Rings.Draw();
        }

        /// <summary>
        /// The ring system is destroyed only if Initialize got as far as creating it.
        /// </summary>
        protected override void AfterDestroy()
        {
            if (this.Rings != null)
                this.Rings.Destroy();
            
        }

        /// <summary>
        /// After the base reinitializes, the ring system gets this system's current device and
        /// content manager and resets its effect, so it renders on the same device.
        /// </summary>
        public override void Reinitialize()
        {
            base.Reinitialize();

            if (this.Rings != null)
            {
                this.Rings.GraphicsDevice = this.GraphicsDevice;
                this.Rings.ContentManager = this.ContentManager;
                this.Rings.SetDefaultEffect();
            }

        }

        /// <summary>
        /// If a ring system already exists it is kept, but it is auto-initialized again here.
        /// </summary>
        protected override void Initialize()
        {
            
            PerformAutoInit(TextureManager.LightningSpriteName, TextureManager.CloudSpriteName, LoadBoltEvents);

            if (this.Rings == null)
                this.Rings = new RingTrailPS(this.Game);

            this.Rings.AutoInitialize(this.GraphicsDevice, this.ContentManager, this.SpriteBatch);
        }

        /// <summary>
        /// Bolt particles fly out while spinning, follow the bolt, shrink, change colour and fade.
        /// </summary>
        public void LoadBoltEvents()
        {
            // These events run in the order they are added: velocity moves the particle first,
            // then KeepSteady acts on the result, then rotation, size, colour and fade follow.
            this.ParticleInitializationFunction = InitializeParticleTrail;
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionUsingVelocity);
            this.ParticleEvents.AddEveryTimeEvent(this.KeepSteady);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleWidthAndHeightUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);
        }

        /// <summary>
        /// Sets up a particle's properties
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public void InitializeParticleTrail(SpriteParticle p)
        {
            // Fetches the options of the emitter that is creating this particle. If there are
            // none, EndOptionlessParticle returns true and setup stops.
            PlasmaBoltPSOptions childOptions = PHelp.SetUpParticle<PlasmaBoltPSOptions>(this, p);
            if (PHelp.EndOptionlessParticle(this, p, childOptions))
                return;

            // Set up the random direction the particle is going to travel in
            Vector3 normal = Rand.Angle3(-1, 1);
            // The vector is normalized so the later position R * normal lies exactly R from the
            // origin; with Radius 40, R is drawn up to Rand.Float(20). No emitter position is
            // added in this method.
            normal.Normalize();
            Vector3 vel, forward;
            // The speed factor is Radius * 2 * Rand.Float(Length); with the defaults it is 80
            // times the random value. The direction is a random vector when RandomDirection is
            // set, otherwise the emitter's rotated Left axis.
            if (childOptions.RandomDirection)
            {
                vel = Rand.Float3Normal();
                p.Velocity += childOptions.Radius * 2 * Rand.Float(childOptions.Length) * vel;
            }
            else
            {
                forward = Vector3.TransformNormal(Vector3.Left, base.Emitter.OrientationData.Orientation.ToMatrix());
                p.Velocity += childOptions.Radius * 2 * Rand.Float(childOptions.Length) * forward;
            }
            p.Rotation = Rand.Angle();

            // And with the spiraling effect...
            p.RotationalVelocity = Rand.Angle(-1, 1);

            // Now get a random position within the radius
            float R = Rand.Float(childOptions.Radius / 2);
            p.Position = R * normal;      // Now set up the initial position of the particle

            // With Radius 40 the start width falls between 20 and 120. Height is set equal to
            // width, so particles start square.
            p.StartWidth = childOptions.Radius * Rand.Float(0.5f, 3);
            p.StartHeight = p.StartWidth;

            // End width will be size at end of trail
            float MaxEndWidth = MathHelper.Clamp(childOptions.Radius * 0.05f, 1, childOptions.Radius);
            // MaxEndWidth is Radius * 0.05 clamped to [1, Radius]. Radius 40 gives 2; Radius 10
            // gives 0.5, which is raised to 1. End width and height are drawn separately, so the
            // end shape need not be square.
            p.EndWidth = Rand.Float(1, MaxEndWidth);
            p.EndHeight = Rand.Float(1, MaxEndWidth);

            // Set particle's life
            p.Lifetime = Rand.Float(Rand.Float(0.05f, 0.6f), 1.0f);

            // Set up the particle's colors
            Color color = Rand.Color(childOptions.StartColor, childOptions.EndColor);
            // The start colour is a random blend of StartColor and EndColor, then shifted by a
            // random amount in [-0.4, 0.5]. The end colour is EndColor shifted in the same way.
            p.StartColor = ColorHelp.Add(color, Rand.Float(-0.4f, 0.5f));
            p.EndColor = ColorHelp.Add(childOptions.EndColor, Rand.Float(-0.4f, 0.5f));

            // Called last so the helper sees every value set above.
            PHelp.FinishInitializingEmitterFollowingParticle(this, p);
        }

        /// <summary>
        /// The Rings system must already exist when UseRings is true, because a ring emitter is
        /// created in it here; Initialize makes sure of this.
        /// </summary>
        public override ParticleEmitter CreateEmitter(PlasmaBoltPSOptions options)
        {
            ParticleEmitter e = base.CreateEmitter(options);
            e.ParticlesPerSecond = 48 + 12 * performance;

            if (options.UseRings)
            {
                // childOptions refers to the same object as options. The ring radius is four times
                // the bolt radius, so 40 gives 160, and it lasts 0.25 with the bolt's colours. The
                // ring options are stored on the bolt options for UpdateRings and added to its
                // Children.
                var childOptions = options;
                var child = new RingTrailPSOptions();
                child.Radius = options.Radius * 4;
                child.Duration = 0.25f;
                child.StartColor = options.StartColor;
                child.EndColor = options.EndColor;
                childOptions.RingOptions = child;
                options.Children.Add(childOptions.RingOptions);
                this.Rings.CreateEmitter(options.RingOptions);
            }

            return e;
        }

        #endregion

    }
}
