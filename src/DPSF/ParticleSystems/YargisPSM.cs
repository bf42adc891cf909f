/*
 * Manages the game's fixed set of particle effects on top of the DPSF ParticleSystemManager.
 * InitializeAll builds each system, registers it through AddParticleSystem and gives it the stored
 * simulation speed, while ReinitializeAll rebinds the systems already registered to the current
 * graphics device and content. Type lookups search the registered systems first, then child
 * systems recorded in ChildSystemMap, and finally build a new instance by reflection. Performance
 * and particle-cap changes walk the registered list and push a level or a scaled cap into each
 * system. YInitialProperties holds emitter min/max ranges and copies them into a DPSF
 * CInitialProperties object.
 */
using br=Yargis.ByteReplace;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Color = Microsoft.Xna.Framework.Color;
using XEL;

namespace DPSF.ParticleSystems
{
    public class YargisPSM : ParticleSystemManager
    {
        #region Systems ---------------------------------------------------------------------------------
        public List<Yargis.ParticleEffect> Effects = new List<Yargis.ParticleEffect>();

        /// <summary>
        /// Each field stays null until InitializeAll assigns it. Explode and Sparks check for null
        /// and do nothing before then, but showText has no check, so Text must be initialized
        /// before it is called.
        /// </summary>
        public ExplosionPS Explosion = null;
        public FlyingSparksPS FlyingSparks = null;
        public ShockwavePS Shockwave = null;
        public TextPS Text = null;
        public GlowPS Glow = null;
        public ZonePS Zone = null;
        public FireBallPS SolarBurst = null;
        public PlasmaBoltPS PlasmaBolt = null;
        public PlasmaBallPS PlasmaBall = null;
        public DamageFirePS DeathFire = null;
        public EngineTrailPS EngineTrail = null;
        public IceTrailPS IceTrail = null;
        public SwirlBallPS SwirlBall = null;
        public SpiralPS Spiral = null;
        public BlackHolePS BlackHole = null;
        public BlackHoleCenterPS BlackHoleCenter = null;
        public BarrierPS Barrier = null;
        public StarFieldPS StarField = null;
        public FlashingLightPS FlashingLight = null;
        public FireworksPS Fireworks = null;
        public SmokePS Smoke = null;
        public GlowingBallPS GlowingBall = null;
        public LogoPS LogoFire = null;
        public LogoBurstPS LogoBurst = null;

        /// <summary>
        /// Keys are exact child types, such as typeof(SparkBallPS) mapped to PlasmaBall.Sparks, so
        /// GetSystemOfType can reach child systems no registered system matches. Dictionary.Add
        /// throws on a duplicate key, which is why InitializeAll clears the map before adding to it
        /// again.
        /// </summary>
        public Dictionary<Type, IDPSFParticleSystem> ChildSystemMap = new Dictionary<Type, IDPSFParticleSystem>();
        #endregion

        #region Performance Manipulation ---------------------------------------------------------------------------------
        /// <summary>
        /// Holds each system's original MaxNumberOfParticlesAllowed, recorded the first time
        /// SetMaxParticlesCoeff sees that system. Later coefficients scale from this baseline
        /// instead of from the current cap. It stays null until the first call.
        /// </summary>
        Dictionary<IDPSFParticleSystem, int> maxParticleMap;

        /// <summary>
        /// InitPS copies this value into every system it creates. Only InitializeAll and
        /// ReinitializeAll set it, through the private setter.
        /// </summary>
        public float InternalSimulationSpeed
        {
            get { return internalSpeed; }
            private set { internalSpeed = value; }
        }
        float internalSpeed;

        /// <summary>
        /// Passes the level only to systems that implement IPerformanceTunablePS and skips the
        /// others. No range check is made here; UpdateAutoPerformance always passes a value from 0
        /// to 1.
        /// </summary>
        public void SetPerformance(float performance)
        {
            foreach (var ps in ParticleSystems)
            {
                var tunablePs = ps as IPerformanceTunablePS;

                if (tunablePs == null)
                    continue;

                tunablePs.SetPerformanceLevel(performance);
            }
        }

        public void UpdateAutoPerformance(Yargis.FrameCounter counter)
        {
            // Maps the draw rate linearly onto 0..1. For example, 30 draws per second becomes (30
            // - 15) / 30 = 0.5, 10 is clamped to 15 and gives 0, and 60 is clamped to 45 and gives
            // 1.
            float perf = MathHelper.Clamp(counter.DrawsPerSecond, 15, 45);

            perf -= 15;
            perf /= 30;
            SetPerformance(perf);
        }
        #endregion

        #region Initialization ---------------------------------------------------------------------------------

        /// <summary>
        /// Works on the systems already registered and creates none. The speed is stored after the
        /// loop, so only systems created later through InitPS take the new value.
        /// </summary>
        public void ReinitializeAll(float internalSimulationSpeed)
        {
            var device = XEL.Xel.Graphics.Device;

            // The shared effects are pointed at the device before the loop, ahead of each system's
            // SetDefaultEffect call.
            DPSFDefaultSettings.SetGraphicsDeviceForSharedEffectsForAllParticleSystems(device);

            // Loop through all particle systems
            foreach (var ps in ParticleSystems)
            {
                // The property name comes from br.vc and is looked up on the runtime type of each
                // system, then set by reflection to the current device.
                var property = ps.GetType().GetProperty(br.vc(1083379550));
                property.SetValue(ps, device, null);
                ps.ContentManager = XEL.Xel.Assets.Content;
                // Runs after the device and content manager are assigned, so the default effect is
                // set up against the current ones.
                ps.SetDefaultEffect();

                // Only systems that implement IReinitializablePS get the extra Reinitialize step;
                // the rest only get the device, content and effect updates above.
                var reinitializable = ps as IReinitializablePS;

                if (reinitializable == null)
                    continue;

                reinitializable.Reinitialize();
            }

            InternalSimulationSpeed = internalSimulationSpeed;
        }
        
        /// <summary>
        /// Destroys every existing system before building the set again. InternalSimulationSpeed is
        /// stored first because InitPS copies it into each new system. ChildSystemMap is
        /// cleared too, so a second call registers the new child systems afresh.
        /// </summary>
        public void InitializeAll(float internalSimulationSpeed)
        {
            InternalSimulationSpeed = internalSimulationSpeed;
            DestroyAndRemoveAllParticleSystems();
            ChildSystemMap.Clear();

            var graphicsDevice = XEL.Xel.Graphics.Device;
            var content = XEL.Xel.Assets.Content;
            var spriteBatch = XEL.Xel.Graphics.SpriteBatch;
            // These globals are read once and passed to the two helper initializers; InitPS reads
            // the same globals itself.
            var game = XEL.Xel.Game;

            //Initialize Flying Sparks PS
            initFlyingSparksPS(graphicsDevice, content, spriteBatch, game, InternalSimulationSpeed);

            //Initialize TextBillboard PS
            initTextPS(graphicsDevice, content, spriteBatch, game, InternalSimulationSpeed * 3);

            // Shockwave
            InitPS(Shockwave = new ShockwavePS(game));

            // Explosion
            InitPS(Explosion = new ExplosionPS(game));
            // Runs after InitPS, where Explosion has just been assigned, so that its Flash child
            // can be found by GetSystemOfType(typeof(ExplosionFlashPS)).
            ChildSystemMap.Add(typeof(ExplosionFlashPS), Explosion.Flash);

            // FireBall
            InitPS(SolarBurst = new FireBallPS(game));

            // PlasmaBall
            InitPS(PlasmaBall = new PlasmaBallPS(game));
            ChildSystemMap.Add(typeof(SparkBallPS), PlasmaBall.Sparks);
            ChildSystemMap.Add(typeof(PlasmaCloudPS), PlasmaBall.Cloud);

            // PlasmaBolt
            InitPS(PlasmaBolt = new PlasmaBoltPS(game));
            ChildSystemMap.Add(typeof(RingTrailPS), PlasmaBolt.Rings);

            // SwirlBall
            InitPS(SwirlBall = new SwirlBallPS(game));

            // IceTrail
            InitPS(IceTrail = new IceTrailPS(game));

            // EngingeTrail
            InitPS(EngineTrail = new EngineTrailPS(game));

            // Spiral
            InitPS(Spiral = new SpiralPS(game));

            // Zone
            InitPS(Zone = new ZonePS(game));

            // DeathFire
            InitPS(DeathFire = new DamageFirePS(game));

            // Glow
            InitPS(Glow = new GlowPS(game));

            // LogoFire
            InitPS(LogoFire = new LogoPS(game));

            // LogoBurst
            InitPS(LogoBurst = new LogoBurstPS(game));

            // GlowingBall
            InitPS(GlowingBall = new GlowingBallPS(game));

            // BlackHole
            InitPS(BlackHole = new BlackHolePS(game));
            // Gives BlackHole a DrawOrder below BlackHoleCenter's 200, so the center ranks after
            // the hole. StarField at -1000 ranks before both.
            BlackHole.DrawOrder = 150;

            // BlackHoleCenter
            InitPS(BlackHoleCenter = new BlackHoleCenterPS(game));
            BlackHoleCenter.DrawOrder = 200;

            // Barrier
            InitPS(Barrier = new BarrierPS(game));

            // StarField
            InitPS(StarField = new StarFieldPS(game));
            StarField.DrawOrder = -1000;

            // FlashingLight
            InitPS(FlashingLight = new FlashingLightPS(game));

            // Fireworks
            InitPS(Fireworks = new FireworksPS(game));

            // Smoke
            InitPS(Smoke = new SmokePS(game));
        }

        /// <summary>
        /// Delegates to GetSystemOfType, so indexing with a type that has no match can build a new
        /// system by reflection.
        /// </summary>
        public IDPSFParticleSystem this[Type t]
        {
            get
            {
                return GetSystemOfType(t);
            }
        }

        #endregion

        #region PS-related --------------------------------------------------------------------------------

        /// <summary>
        /// Returns null if the type is not an IDPSFParticleSystem, is abstract, or has no public
        /// constructor taking a single Game. A system that is returned is only constructed with
        /// XEL.Xel.Game; it is neither initialized nor registered here.
        /// </summary>
        public static IDPSFParticleSystem ReflectSystemOfType(Type t)
        {
            IDPSFParticleSystem ps = null;

            if (typeof(IDPSFParticleSystem).IsAssignableFrom(t) && !t.IsAbstract)
            {
                var constructor = t.GetConstructor(new Type[] { typeof(Game) });

                if (constructor != null)
                    ps = (IDPSFParticleSystem)constructor.Invoke(new object[] { XEL.Xel.Game });
            }

            return ps;
        }

        /// <summary>
        /// Returns null for a null type. A null result can also come from the reflection fallback
        /// when the type cannot be constructed.
        /// </summary>
        public IDPSFParticleSystem GetSystemOfType(Type t)
        {
            if (t == null)
                return null;

            IDPSFParticleSystem ps;

            // IsInstanceOfType also matches subclasses, so asking for a base type returns the
            // first registered system of any derived type, in list order.
            ps = ParticleSystems.FirstOrDefault(a => t.IsInstanceOfType(a));

            // The map is only consulted when no registered system matches, and the key must be the
            // exact type.
            if (ps == null && ChildSystemMap.ContainsKey(t))
                ps = ChildSystemMap[t];

            if (ps == null)
            {
                // The instance built here is AutoInitialized but not added through
                // AddParticleSystem. It therefore does not appear in ParticleSystems, and a later
                // call for the same type builds another one.
                ps = ReflectSystemOfType(t);

                if (ps != null)
                {
                    ps.AutoInitialize(XEL.Xel.Graphics.Device, XEL.Xel.Assets.Content, XEL.Xel.Graphics.SpriteBatch);
                }
            }

            return ps;
        }

        /// <summary>
        /// Applies the same memory-management mode to every registered system.
        /// </summary>
        public void MemoryAllocationSettingForAll(AutoMemoryManagerModes mode)
        {
            for (int i = 0; i < ParticleSystems.Count; i++)
            {
                ParticleSystems[i].AutoMemoryManagerSettings.MemoryManagementMode = mode;
            }

        }

        public void ForEachPS(Action<IDPSFParticleSystem> action)
        {
            for (int i = 0; i < ParticleSystems.Count; i++)
            {
                action(ParticleSystems[i]);
            }
        }

        /// <summary>
        /// The index passed to the action is the system's position in ParticleSystems.
        /// </summary>
        public void ForEachPS(Action<IDPSFParticleSystem, int> action)
        {
            for (int i = 0; i < ParticleSystems.Count; i++)
            {
                action(ParticleSystems[i], i);
            }
        }
        #endregion

        #region Draw & Remove
        /// <summary>
        /// Catches every exception from drawing, so a failing system does not propagate to the
        /// caller. The exception text is written to the console after a prefix produced by br.vc.
        /// </summary>
        public void DrawAll()
        {

            try
            {
                DrawAllParticleSystems();
            }
            catch (Exception e)
            {
                Console.WriteLine(br.vc(1083378141) + e.ToString());

            }
        }

        /// <summary>
        /// A null argument is ignored. Otherwise the system is unregistered from the manager first
        /// and then destroyed.
        /// </summary>
        public void Remove(IDPSFParticleSystem particleSystemToRemove)
        {
            if (particleSystemToRemove != null)
            {
                RemoveParticleSystem(particleSystemToRemove);
                particleSystemToRemove.Destroy();
                particleSystemToRemove = null;
            }
        }
        #endregion

        #region Internal Common Helpers
        /// <summary>
        /// Order of steps: AutoInitialize with the XEL globals, then register the system, then copy
        /// InternalSimulationSpeed into it. The same instance is returned, which lets InitializeAll
        /// assign the field and initialize it in one statement. Unlike the two helper initializers,
        /// this does no UpdateForced(0).
        /// </summary>
        public IDPSFParticleSystem InitPS(IDPSFParticleSystem ps)
        {
            ps.AutoInitialize(Xel.Graphics.Device, Xel.Assets.Content, Xel.Graphics.SpriteBatch);
            AddParticleSystem(ps);
            ps.InternalSimulationSpeed = InternalSimulationSpeed;
            return ps;
        }

        /// <summary>
        /// Initializes the flying Sparks PS.
        /// </summary>
        /// <param name="graphicsDevice"> Graphic Device from XEL class.</param>
        /// <param name="content"> Content Manager from XEL class. </param>
        /// <param name="spriteBatch"> sprite Batch from XEL class. </param>
        /// <param name="simulationSpeed"> Speed of sparks.</param>
        public void initFlyingSparksPS(GraphicsDevice graphicsDevice,
            ContentManager content,
            SpriteBatch spriteBatch,
            Game game,
            float simulationSpeed)
        {
            // Create new Flying Sparks particle system
            FlyingSparks = new FlyingSparksPS(game);

            // Uses the device, content manager and sprite batch passed in, not the XEL globals.
            FlyingSparks.AutoInitialize(graphicsDevice, content, spriteBatch);

            // Initial Sparks Settings
            FlyingSparks.Intensity = 15;
            // Color and Color2 become the defaults; the Sparks method supplies its own colors for
            // each burst.
            FlyingSparks.Color = Color.IndianRed;
            FlyingSparks.Color2 = Color.Magenta;
            FlyingSparks.InternalSimulationSpeed = simulationSpeed;

            // Need force an update here first so that the Vertex and Index buffers are created before use
            FlyingSparks.UpdateForced(0);
            
            // Registered only after the forced update, so the buffers already exist when the
            // manager first updates or draws this system.
            AddParticleSystem(FlyingSparks);
        }

        /// <summary>
        /// Does nothing when Explosion is null; otherwise the location, size, duration, intensity
        /// and both colors go straight to Explosion.Explode.
        /// </summary>
        public void Explode(Matrix view, Matrix projection, Vector3 location, float size, float duration, float intensity, Color color, Color color2)
        {
            if (Explosion == null)
                return;

            Explosion.Explode(location, size, duration, intensity, color, color2);
        }

        public void Explode(Matrix view, Matrix projection, Vector3 location, float size, float duration, float intensity)
        {
            // Supplies the default colors. For example, Explode(view, projection, location) goes
            // through the overloads with size 100, duration 0.8, intensity 12, red and yellow.
            Explode(view, projection, location, size, duration, intensity,
                Color.Red, Color.Yellow);
        }

        public void Explode(Matrix view, Matrix projection, Vector3 location, float size)
        {
            Explode(view, projection, location, size, 0.8f, 12);
        }

        public void Explode(Matrix view, Matrix projection, Vector3 location)
        {
            Explode(view, projection, location, 100);
        }

        /// <summary>
        /// Sets the matrices with an identity world matrix and runs a zero-time forced update
        /// before each burst.
        /// </summary>
        public void Sparks(Matrix view, Matrix projection, Vector3 location, float size, float duration, float intensity, Color color, Color color2)
        {
            if (FlyingSparks == null)
                return;

            FlyingSparks.SetWorldViewProjectionMatrices(Matrix.Identity, view, projection);
            FlyingSparks.UpdateForced(0);
            FlyingSparks.Explode(location, size, duration, intensity, color, color2);
        }

        /// <summary>
        /// Unlike Sparks, this moves the emitter to the location, sets Radius to size and calls the
        /// parameterless Explode, so intensity, duration and colors come from the values already
        /// set on the system.
        /// </summary>
        public void CreateFlyingSparks(Matrix view, Matrix projection, Vector3 explosionLocation, float size)
        {
            if (FlyingSparks != null)
            {
                FlyingSparks.Emitter.PositionData.Position = explosionLocation;
                FlyingSparks.SetWorldViewProjectionMatrices(Matrix.Identity, view, projection);
                FlyingSparks.Radius = size;
                FlyingSparks.Explode();
            }
        }

        /// <summary>
        /// Initializes text damage indicators.
        /// </summary>
        /// <param name="graphicsDevice"> Graphic Device from XEL class.</param>
        /// <param name="content">Content Manager from XEL class</param>
        /// <param name="spriteBatch">sprite Batch from XEL class</param>
        /// <param name="simulationSpeed"> Speed of text.</param>
        public void initTextPS(GraphicsDevice graphicsDevice,
            ContentManager content,
            SpriteBatch spriteBatch,
            Game game,
            float simulationSpeed)
        {
            // The font is fetched from the XEL font cache by a name produced by br.vc, at size 42
            // in the regular style.
            Text = new TextPS(game, XEL.Xel.Assets.Fonts[br.vc(1083378162), 42, XEL.FontStyle.Regular]);
            Text.AutoInitialize(graphicsDevice, content, spriteBatch);
            // InitializeAll passes three times its own speed here, so a base speed of 1 runs the
            // text at 3.
            Text.InternalSimulationSpeed = simulationSpeed;

            // Need force an update here first so that the Vertex and Index buffers are created before use
            Text.UpdateForced(0);

            AddParticleSystem(Text);
        }

        public void showText(string txt, Vector3 location, Color color, float scale)
        {
            // Only the X and Y of location are passed on; Z is dropped. Every string uses the
            // floatUp effect.
            Text.DisplayString(txt, location.X, location.Y, scale, textEffect.floatUp, color);
        }
        #endregion

        #region Misc

        /// <summary>
        /// Scales each system's cap from its recorded baseline. For example, with a baseline of
        /// 1000, f = 0.5 sets 500, and a later f = 1 restores 1000. The int cast truncates, so a
        /// baseline of 100 with f = 0.335 gives 33.
        /// </summary>
        public void SetMaxParticlesCoeff(float f)
        {
            // The check rejects any f outside 0..1 with ArgumentOutOfRangeException, whose two
            // arguments are strings produced by br.vc.
            if (f < 0 || f > 1)
                throw new ArgumentOutOfRangeException(br.vc(1083378156), br.vc(1083378075));

            bool first = false;

            if (maxParticleMap == null)
            {
                maxParticleMap = new Dictionary<IDPSFParticleSystem, int>();
                first = true;
            }

            // change max particles
            for (int i = 0; i < ParticleSystems.Count; i++)
            {
                IDPSFParticleSystem ips = ParticleSystems[i];
                
                // A system registered after the first call has its current cap recorded as its
                // baseline the first time it is seen here.
                if (first || !maxParticleMap.ContainsKey(ips))
                    maxParticleMap[ips] = ips.MaxNumberOfParticlesAllowed;

                ips.MaxNumberOfParticlesAllowed = (int)(maxParticleMap[ips] * f);
            }

        }
        #endregion
    }


    /// <summary>
    /// Stores min/max ranges and flags for new particles, independently of any particle system, and
    /// writes them into a DPSF CInitialProperties object on request.
    /// </summary>
    [Newtonsoft.Json.JsonNoToStringAttribute]
    public class YInitialProperties
    {
        private float _LifetimeMin;
        private float _LifetimeMax;
        private Vector3 _PositionMin;
        private Vector3 _PositionMax;
        private Vector3 _VelocityMin;
        private Vector3 _VelocityMax;
        private Vector3 _AccelerationMin;
        private Vector3 _AccelerationMax;
        private Vector3 _ExternalForceMin;
        private Vector3 _ExternalForceMax;
        private float _FrictionMin;
        private float _FrictionMax;
        private Color _StartColorMin;
        private Color _StartColorMax;
        private Color _EndColorMin;
        private Color _EndColorMax;
        private bool _InterpolateBetweenMinAndMaxPosition;
        private bool _InterpolateBetweenMinAndMaxVelocity;
        private bool _InterpolateBetweenMinAndMaxAcceleration;
        private bool _InterpolateBetweenMinAndMaxExternalForce;
        private bool _InterpolateBetweenMinAndMaxColors;
        private bool _PositionIsAffectedByEmittersPosition;
        private bool _VelocityIsAffectedByEmittersOrientation;

        #region Constructors

        /// <summary>
        /// Construct a default structure of initial properties
        /// </summary>
        public YInitialProperties()
        {
            // Lifetime 1, white colors and both emitter flags true are set explicitly; every other
            // range stays at zero and every interpolation flag stays false.
            LifetimeMin = 1.0f;
            LifetimeMax = 1.0f;
            StartColorMin = Color.White;
            StartColorMax = Color.White;
            EndColorMin = Color.White;
            EndColorMax = Color.White;
            PositionIsAffectedByEmittersPosition = true;
            VelocityIsAffectedByEmittersOrientation = true;
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        public YInitialProperties(YInitialProperties toCopy)
        {
            // Copies all 23 properties. All of them are value types, so the copy shares no state
            // with toCopy. A null toCopy throws NullReferenceException.
            LifetimeMin = toCopy.LifetimeMin;
            LifetimeMax = toCopy.LifetimeMax;
            PositionMin = toCopy.PositionMin;
            PositionMax = toCopy.PositionMax;
            VelocityMin = toCopy.VelocityMin;
            VelocityMax = toCopy.VelocityMax;
            AccelerationMin = toCopy.AccelerationMin;
            AccelerationMax = toCopy.AccelerationMax;
            ExternalForceMin = toCopy.ExternalForceMin;
            ExternalForceMax = toCopy.ExternalForceMax;
            FrictionMin = toCopy.FrictionMin;
            FrictionMax = toCopy.FrictionMax;
            StartColorMin = toCopy.StartColorMin;
            StartColorMax = toCopy.StartColorMax;
            EndColorMin = toCopy.EndColorMin;
            EndColorMax = toCopy.EndColorMax;
            InterpolateBetweenMinAndMaxPosition = toCopy.InterpolateBetweenMinAndMaxPosition;
            InterpolateBetweenMinAndMaxVelocity = toCopy.InterpolateBetweenMinAndMaxVelocity;
            InterpolateBetweenMinAndMaxAcceleration = toCopy.InterpolateBetweenMinAndMaxAcceleration;
            InterpolateBetweenMinAndMaxExternalForce = toCopy.InterpolateBetweenMinAndMaxExternalForce;
            InterpolateBetweenMinAndMaxColors = toCopy.InterpolateBetweenMinAndMaxColors;
            PositionIsAffectedByEmittersPosition = toCopy.PositionIsAffectedByEmittersPosition;
            VelocityIsAffectedByEmittersOrientation = toCopy.VelocityIsAffectedByEmittersOrientation;
        }

        #endregion

        #region Properties

        public float LifetimeMin
        {
            get { return _LifetimeMin; }
            set { _LifetimeMin = value; }
        }

        public float LifetimeMax
        {
            get { return _LifetimeMax; }
            set { _LifetimeMax = value; }
        }

        public Vector3 PositionMin
        {
            get { return _PositionMin; }
            set { _PositionMin = value; }
        }

        public Vector3 PositionMax
        {
            get { return _PositionMax; }
            set { _PositionMax = value; }
        }

        public Vector3 VelocityMin
        {
            get { return _VelocityMin; }
            set { _VelocityMin = value; }
        }

        public Vector3 VelocityMax
        {
            get { return _VelocityMax; }
            set { _VelocityMax = value; }
        }

        public Vector3 AccelerationMin
        {
            get { return _AccelerationMin; }
            set { _AccelerationMin = value; }
        }

        public Vector3 AccelerationMax
        {
            get { return _AccelerationMax; }
            set { _AccelerationMax = value; }
        }

        public Vector3 ExternalForceMin
        {
            get { return _ExternalForceMin; }
            set { _ExternalForceMin = value; }
        }

        public Vector3 ExternalForceMax
        {
            get { return _ExternalForceMax; }
            set { _ExternalForceMax = value; }
        }

        public float FrictionMin
        {
            get { return _FrictionMin; }
            set { _FrictionMin = value; }
        }

        public float FrictionMax
        {
            get { return _FrictionMax; }
            set { _FrictionMax = value; }
        }

        public Color StartColorMin
        {
            get { return _StartColorMin; }
            set { _StartColorMin = value; }
        }

        public Color StartColorMax
        {
            get { return _StartColorMax; }
            set { _StartColorMax = value; }
        }

        public Color EndColorMin
        {
            get { return _EndColorMin; }
            set { _EndColorMin = value; }
        }

        public Color EndColorMax
        {
            get { return _EndColorMax; }
            set { _EndColorMax = value; }
        }

        public bool InterpolateBetweenMinAndMaxPosition
        {
            get { return _InterpolateBetweenMinAndMaxPosition; }
            set { _InterpolateBetweenMinAndMaxPosition = value; }
        }

        public bool InterpolateBetweenMinAndMaxVelocity
        {
            get { return _InterpolateBetweenMinAndMaxVelocity; }
            set { _InterpolateBetweenMinAndMaxVelocity = value; }
        }

        public bool InterpolateBetweenMinAndMaxAcceleration
        {
            get { return _InterpolateBetweenMinAndMaxAcceleration; }
            set { _InterpolateBetweenMinAndMaxAcceleration = value; }
        }

        public bool InterpolateBetweenMinAndMaxExternalForce
        {
            get { return _InterpolateBetweenMinAndMaxExternalForce; }
            set { _InterpolateBetweenMinAndMaxExternalForce = value; }
        }

        public bool InterpolateBetweenMinAndMaxColors
        {
            get { return _InterpolateBetweenMinAndMaxColors; }
            set { _InterpolateBetweenMinAndMaxColors = value; }
        }

        public bool PositionIsAffectedByEmittersPosition
        {
            get { return _PositionIsAffectedByEmittersPosition; }
            set { _PositionIsAffectedByEmittersPosition = value; }
        }

        public bool VelocityIsAffectedByEmittersOrientation
        {
            get { return _VelocityIsAffectedByEmittersOrientation; }
            set { _VelocityIsAffectedByEmittersOrientation = value; }
        }

        #endregion

        #region Interface Functions

        /// <summary>
        /// Converts the current yargis initial properties to a DPSF
        /// </summary>
        public DPSFDefaultBaseParticleSystem<Particle, Vertex>.CInitialProperties ToCInitialPropetries<Particle, Vertex>(DPSFDefaultBaseParticleSystem<Particle, Vertex>.CInitialProperties props)
         where Particle : DPSFParticle, new()
         where Vertex : struct, IDPSFParticleVertex
        {
            // Writes all 23 properties into the props object passed in and returns that same
            // object, so the caller's instance is modified rather than a new one created.
            props.LifetimeMin = LifetimeMin;
            props.LifetimeMax = LifetimeMax;
            props.PositionMin = PositionMin;
            props.PositionMax = PositionMax;
            props.VelocityMin = VelocityMin;
            props.VelocityMax = VelocityMax;
            props.AccelerationMin = AccelerationMin;
            props.AccelerationMax = AccelerationMax;
            props.ExternalForceMin = ExternalForceMin;
            props.ExternalForceMax = ExternalForceMax;
            props.FrictionMin = FrictionMin;
            props.FrictionMax = FrictionMax;
            props.StartColorMin = StartColorMin;
            props.StartColorMax = StartColorMax;
            props.EndColorMin = EndColorMin;
            props.EndColorMax = EndColorMax;
            props.InterpolateBetweenMinAndMaxPosition = InterpolateBetweenMinAndMaxPosition;
            props.InterpolateBetweenMinAndMaxVelocity = InterpolateBetweenMinAndMaxVelocity;
            props.InterpolateBetweenMinAndMaxAcceleration = InterpolateBetweenMinAndMaxAcceleration;
            props.InterpolateBetweenMinAndMaxExternalForce = InterpolateBetweenMinAndMaxExternalForce;
            props.InterpolateBetweenMinAndMaxColors = InterpolateBetweenMinAndMaxColors;
            props.PositionIsAffectedByEmittersPosition = PositionIsAffectedByEmittersPosition;
            props.VelocityIsAffectedByEmittersOrientation = VelocityIsAffectedByEmittersOrientation;
            return props;
        }

        #endregion
    }
}
