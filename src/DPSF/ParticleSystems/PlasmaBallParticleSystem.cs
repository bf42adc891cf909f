/*
 * Invisible parent particle system that owns four plasma-ball child systems and runs them through
 * its own ParticleSystemManager. AutoInitialize creates the children, sizes them from radius and
 * initializes them all. Each update copies the camera position and the emitter position to every
 * child before updating the manager. Each draw passes on the world, view and projection matrices
 * before drawing the children. AfterDestroy removes the manager and destroys and clears each
 * child.
 */
using System;

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace DPSF.ParticleSystems
{
    #region PlasmaBallParticleSystem
    [Serializable]
    public class PlasmaBallParticleSystem : DefaultNoDisplayParticleSystem
    {
        /// <summary>
        /// Created in AutoInitializeAllParticleSystems and cleared in AfterDestroy; update and draw
        /// use it without a null check, so AutoInitialize must have run first.
        /// </summary>
        ParticleSystemManager _particleSystemManager;
        PlasmaBallSphereParticleSystem spherePS;
        PlasmaBallEnergyCloudParticleSystem cloudPS;
        PlasmaBallSparkBallParticleSystem sparkBallPS;
        PlasmaBallFlashingSparkParticleSystem bigSparkPS;
        /// <summary>
        /// Default 50 is applied to the children through setSize during AutoInitialize.
        /// </summary>
        public float radius = 50;

        // ***********************************************************
        #region Constructor
        public PlasmaBallParticleSystem(Game game)
            : base(game)
        {
        }
        #endregion Constructor
        
        
        // ***********************************************************
        #region Properties
        public override int TotalNumberOfParticlesAllocatedInMemory
        {
            // Reports the children's allocations through the manager, or 0 before initialization
            // or after destroy.
            get
            {
                if (_particleSystemManager != null)
                    return _particleSystemManager.TotalNumberOfParticlesAllocatedInMemory;
                else
                    return 0;
            }
        }
        /// <summary>
        /// Stored here and copied to every child in AfterUpdate.
        /// </summary>
        public Vector3 CameraPosition { get; set; }
        public override void SetCameraPosition(Vector3 cameraPosition)
        {
            CameraPosition = cameraPosition;
        }
        #endregion
        
        
        // ***********************************************************
        #region RenderProperties Initialization
		protected override void AfterAddParticle()
		{
			base.AfterAddParticle();
		}
        #endregion


        //***********************************************************
        #region Destroy & Dispose
        protected override void AfterDestroy()
        {
            // The manager is emptied before the children are destroyed; each child is then set to
            // null so a second destroy skips it.
            base.AfterDestroy();
            if (_particleSystemManager != null)
            {
                _particleSystemManager.RemoveAllParticleSystems();
                _particleSystemManager = null;
            }

            if (cloudPS != null)
            {
                cloudPS.Destroy();
                cloudPS = null;
            }
            if (sparkBallPS != null)
            {
                sparkBallPS.Destroy();
                sparkBallPS = null;
            }
            if (spherePS != null)
            {
                spherePS.Destroy();
                spherePS = null;
            }
            if (bigSparkPS != null)
            {
                bigSparkPS.Destroy();
                bigSparkPS = null;
            }
        }
        #endregion Destroy & Dispose


        // ***********************************************************
        #region Update
        protected override void AfterUpdate(float fElapsedTimeInSeconds)
        {
			// Camera and emitter position are copied before the manager update so the children use
			// this frame's values.
			base.AfterUpdate(fElapsedTimeInSeconds);

            //Store the camera position so if a particle system needs it, it will have it
            bigSparkPS.CameraPosition = CameraPosition;
            spherePS.CameraPosition = CameraPosition;
            sparkBallPS.CameraPosition = CameraPosition;
            cloudPS.CameraPosition = CameraPosition;

            // All four child emitters follow this system's emitter, which lets their tracking
            // steps see the movement.
            bigSparkPS.Emitter.PositionData.Position = Emitter.PositionData.Position;
            sparkBallPS.Emitter.PositionData.Position = Emitter.PositionData.Position;
            spherePS.Emitter.PositionData.Position = Emitter.PositionData.Position;
            cloudPS.Emitter.PositionData.Position = Emitter.PositionData.Position;

            _particleSystemManager.UpdateAllParticleSystems(fElapsedTimeInSeconds);
        }

        #endregion

        // ***********************************************************
        #region Draw
        protected override void AfterDraw()
        {
			base.AfterDraw();

            // Children get this system's matrices on every draw, so they render in the same space.
            _particleSystemManager.SetWorldViewProjectionMatricesForAllParticleSystems(World, View, Projection);
            _particleSystemManager.DrawAllParticleSystems();
        }        
        #endregion Draw



        #region Initialization Properties, Methods, and Events

        // ***********************************************************
        #region AutoInitialize
        void AutoInitializeAllParticleSystems()
        {
            // A fresh manager each time, holding only the four children created below.
            _particleSystemManager = new ParticleSystemManager();
            
            // Create the particle system instances
            sparkBallPS = new PlasmaBallSparkBallParticleSystem(Game);
            bigSparkPS = new PlasmaBallFlashingSparkParticleSystem(Game);
            cloudPS = new PlasmaBallEnergyCloudParticleSystem(Game);
            spherePS = new PlasmaBallSphereParticleSystem(Game);

            // Set the draw order of the particle systems
            sparkBallPS.DrawOrder = 100;
            // Relative order set here is 100 spark ball, 200 cloud, 300 flashing spark and 400
            // sphere.
            bigSparkPS.DrawOrder = 300;
            cloudPS.DrawOrder = 200;
            spherePS.DrawOrder = 400;

            // Must come after the children are created because setSize writes into all four.
            setSize(radius);
            

            // Both children get 0.015 in place of their own defaults.
            sparkBallPS.densityFactor = .015f;
            cloudPS.densityFactor = .015f;
            // Add the particle systems into the Particle System Manager and intialize them all
            _particleSystemManager.AddParticleSystem(sparkBallPS);
            _particleSystemManager.AddParticleSystem(bigSparkPS);
            _particleSystemManager.AddParticleSystem(cloudPS);
            _particleSystemManager.AddParticleSystem(spherePS);
            _particleSystemManager.AutoInitializeAllParticleSystems(this.GraphicsDevice, this.ContentManager, null);
        }
        public override void AutoInitialize(GraphicsDevice graphicsDevice, ContentManager contentManager, SpriteBatch spriteBatch)
        {
            // Set up before the children because their initialization uses the device and content
            // manager assigned next.
            InitializeNoDisplayParticleSystem(10, 100);
            SetGraphicsDevice(graphicsDevice);
            ContentManager = contentManager;
            AutoInitializeAllParticleSystems();

            Name = "PS_PlasmaBall";
            
            LoadEvents();
        }
        #endregion AutoInitialize


        // ***********************************************************
        #region LoadEvents & LoadParticleInitializationMethod
        /// <summary>
        /// KEYWORDS: Events, InitializationFunction
        /// </summary>
        public void LoadEvents()
        {
            // Installs the initializer and clears any events.
            ParticleInitializationFunction = InitializeParticlePlasmaBall;

            ParticleEvents.RemoveAllEvents();
            
            // The emitter starts at the origin and emits 1000 particles per second automatically.
            Emitter.PositionData.Position = new Vector3(0f, 0f, 0f);
            Emitter.ParticlesPerSecond = 1000;
            Emitter.EmitParticlesAutomatically = true;
            
        }

        public void InitializeParticlePlasmaBall(DefaultNoDisplayParticle particle)
        {
            // Each particle is created with normalized elapsed time already at 1, the end of its
            // lifetime.
            particle.Lifetime = 1f;
            particle.NormalizedElapsedTime = 1f;
        }
	    #endregion
        
        #endregion Initialization Properties, Methods, and Events

        /// <summary>
        /// For s = 50, cloud and spark-ball radius become 50 and the flashing-spark and sphere
        /// sizes become 110.
        /// </summary>
        public void setSize(float s)
        {
            cloudPS.radius = s;
            sparkBallPS.radius = s;
            bigSparkPS.size = s * 2.2f;
            spherePS.size = s* 2.2f;
        }
    }
    #endregion PlasmaBallParticleSystem
}
