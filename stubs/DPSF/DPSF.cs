// Stand-in for DPSF's DPSF<Particle, Vertex> base: particles really emitted, aged, updated, removed; draws nothing.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
    public abstract class DPSF<Particle, Vertex> : IDPSFParticleSystem
        where Particle : DPSFParticle, new()
        where Vertex : struct, IDPSFParticleVertex
    {
        public delegate void InitializeParticleDelegate(Particle cParticle);
        public delegate void UpdateParticleDelegate(Particle cParticle, float fElapsedTimeInSeconds);
        public delegate void UpdateParticleSystemDelegate(float fElapsedTimeInSeconds);
        public delegate void UpdateVertexDelegate(ref Vertex[] cVertexBuffer, int iIndex, DPSFParticle cParticle);

        private readonly Game _game;
        private GraphicsDevice _graphicsDevice;
        private ContentManager _contentManager;
        private SpriteBatch _spriteBatch;
        private Texture2D _texture;
        private Matrix _world = Matrix.Identity;
        private Matrix _view = Matrix.Identity;
        private Matrix _projection = Matrix.Identity;
        private string _name = "";
        private int _drawOrder;
        private float _internalSimulationSpeed = 1f;
        private int _maxNumberOfParticlesAllowed;
        private bool _isInitialized;
        private UpdateVertexDelegate _vertexUpdateFunction;

        private ParticleEmitter _emitter;
        // The emitter every system starts with; it is not in Emitters and emits only while it is Emitter.
        private ParticleEmitter _defaultEmitter;
        private readonly ParticleEmitterCollection _emitters = new ParticleEmitterCollection();
        private readonly RandomNumbers _randomNumber = new RandomNumbers();
        private RenderProperties _renderProperties = new RenderProperties();
        private readonly AutoMemoryManagerSettings _autoMemoryManagerSettings = new AutoMemoryManagerSettings();
        private readonly CParticleEvents _particleEvents = new CParticleEvents();
        private readonly CParticleSystemEvents _particleSystemEvents = new CParticleSystemEvents();
        private InitializeParticleDelegate _particleInitializationFunction;

        // Live particles, particles kept for reuse, and a scratch list for the update loop.
        private readonly List<Particle> _activeParticles = new List<Particle>();
        private readonly Stack<Particle> _inactiveParticles = new Stack<Particle>();
        private readonly List<Particle> _updateBuffer = new List<Particle>();

        protected DPSF(Game cGame)
        {
            _game = cGame;
            _emitter = _defaultEmitter = new ParticleEmitter();
        }

        #region Properties

        public Game Game
        {
            get { return _game; }
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return _graphicsDevice; }
            set { _graphicsDevice = value; }
        }

        public ContentManager ContentManager
        {
            get { return _contentManager; }
            set { _contentManager = value; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return _spriteBatch; }
            set { _spriteBatch = value; }
        }

        public Texture2D Texture
        {
            get { return _texture; }
            set { _texture = value; }
        }

        public Matrix World
        {
            get { return _world; }
            set { _world = value; }
        }

        public Matrix View
        {
            get { return _view; }
            set { _view = value; }
        }

        public Matrix Projection
        {
            get { return _projection; }
            set { _projection = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>The name of the particle system's class.</summary>
        public string ClassName
        {
            get { return GetType().Name; }
        }

        /// <summary>Systems with a lower DrawOrder are drawn first by the ParticleSystemManager.</summary>
        public int DrawOrder
        {
            get { return _drawOrder; }
            set { _drawOrder = value; }
        }

        /// <summary>Every elapsed time given to Update is multiplied by this.</summary>
        public float InternalSimulationSpeed
        {
            get { return _internalSimulationSpeed; }
            set { _internalSimulationSpeed = value; }
        }

        public int MaxNumberOfParticlesAllowed
        {
            get { return _maxNumberOfParticlesAllowed; }
            set { _maxNumberOfParticlesAllowed = value; }
        }

        public int NumberOfActiveParticles
        {
            get { return _activeParticles.Count; }
        }

        /// <summary>Live particles plus those kept for reuse.</summary>
        public virtual int TotalNumberOfParticlesAllocatedInMemory
        {
            get { return _activeParticles.Count + _inactiveParticles.Count; }
        }

        /// <summary>
        /// The current emitter. While particles are being emitted it is the emitter emitting them, so
        /// initialisation functions can read it. Setting an emitter adds it to Emitters. A system starts
        /// with a default emitter that is not in Emitters and emits only while it is the current one.
        /// </summary>
        public ParticleEmitter Emitter
        {
            get { return _emitter; }
            set
            {
                _emitter = value;
                if (value != null)
                    _emitters.Add(value);
            }
        }

        /// <summary>The emitters that emit into this system on each update (with the default emitter while it is Emitter).</summary>
        public ParticleEmitterCollection Emitters
        {
            get { return _emitters; }
        }

        public RandomNumbers RandomNumber
        {
            get { return _randomNumber; }
        }

        public RenderProperties RenderProperties
        {
            get { return _renderProperties; }
            set { _renderProperties = value; }
        }

        public AutoMemoryManagerSettings AutoMemoryManagerSettings
        {
            get { return _autoMemoryManagerSettings; }
        }

        /// <summary>Called on every new particle (after Reset) to set it up.</summary>
        public InitializeParticleDelegate ParticleInitializationFunction
        {
            get { return _particleInitializationFunction; }
            set { _particleInitializationFunction = value; }
        }

        /// <summary>Functions run on every live particle on each update.</summary>
        public CParticleEvents ParticleEvents
        {
            get { return _particleEvents; }
        }

        /// <summary>Functions run on the system itself on each update.</summary>
        public CParticleSystemEvents ParticleSystemEvents
        {
            get { return _particleSystemEvents; }
        }

        #endregion

        #region Initialization

        /// <summary>Override to initialise the system by calling one of the Initialize...ParticleSystem methods.</summary>
        public virtual void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
        }

        public void InitializeSpriteParticleSystem(GraphicsDevice cGraphicsDevice, ContentManager cContentManager,
            int iNumberOfParticlesToAllocateMemoryFor, int iMaxNumberOfParticlesToAllow, string sTexture)
        {
            InitializeParticleSystem(cGraphicsDevice, cContentManager, iNumberOfParticlesToAllocateMemoryFor, iMaxNumberOfParticlesToAllow, sTexture);
        }

        public void InitializeTexturedQuadParticleSystem(GraphicsDevice cGraphicsDevice, ContentManager cContentManager,
            int iNumberOfParticlesToAllocateMemoryFor, int iMaxNumberOfParticlesToAllow,
            UpdateVertexDelegate cVertexUpdateFunction, string sTexture)
        {
            _vertexUpdateFunction = cVertexUpdateFunction;
            InitializeParticleSystem(cGraphicsDevice, cContentManager, iNumberOfParticlesToAllocateMemoryFor, iMaxNumberOfParticlesToAllow, sTexture);
        }

        /// <summary>A system whose particles are never drawn (no device or texture needed).</summary>
        public void InitializeNoDisplayParticleSystem(int iNumberOfParticlesToAllocateMemoryFor, int iMaxNumberOfParticlesToAllow)
        {
            InitializeParticleSystem(null, null, iNumberOfParticlesToAllocateMemoryFor, iMaxNumberOfParticlesToAllow, null);
        }

        private void InitializeParticleSystem(GraphicsDevice cGraphicsDevice, ContentManager cContentManager,
            int iNumberOfParticlesToAllocateMemoryFor, int iMaxNumberOfParticlesToAllow, string sTexture)
        {
            if (cGraphicsDevice != null)
                _graphicsDevice = cGraphicsDevice;
            if (cContentManager != null)
                _contentManager = cContentManager;

            RemoveAllParticles();
            _maxNumberOfParticlesAllowed = iMaxNumberOfParticlesToAllow;
            int toAllocate = System.Math.Min(iNumberOfParticlesToAllocateMemoryFor, iMaxNumberOfParticlesToAllow);
            while (_inactiveParticles.Count < toAllocate)
                _inactiveParticles.Push(new Particle());

            InitializeRenderProperties();
            if (sTexture != null)
                SetTexture(sTexture);

            _isInitialized = true;
            AfterInitialize();
        }

        /// <summary>Sets the default render states; override to change them.</summary>
        protected virtual void InitializeRenderProperties()
        {
            _renderProperties.BlendState = BlendState.AlphaBlend;
            _renderProperties.DepthStencilState = DepthStencilState.DepthRead;
            _renderProperties.RasterizerState = new RasterizerState();
        }

        /// <summary>Loads the texture asset through the system's ContentManager.</summary>
        public void SetTexture(string sTextureAssetName)
        {
            if (_contentManager != null)
                _texture = _contentManager.Load<Texture2D>(sTextureAssetName);
        }

        public void SetGraphicsDevice(GraphicsDevice cGraphicsDevice)
        {
            _graphicsDevice = cGraphicsDevice;
        }

        /// <summary>Would rebuild the drawing effect on the current device; nothing is drawn here.</summary>
        public virtual void SetDefaultEffect()
        {
        }

        public void SetWorldViewProjectionMatrices(Matrix cWorld, Matrix cView, Matrix cProjection)
        {
            _world = cWorld;
            _view = cView;
            _projection = cProjection;
        }

        /// <summary>Systems that need the camera position override this.</summary>
        public virtual void SetCameraPosition(Vector3 cameraPosition)
        {
        }

        protected virtual void AfterInitialize()
        {
        }

        #endregion

        #region Particles

        /// <summary>Adds a new particle set up by ParticleInitializationFunction; false when the system is full.</summary>
        public bool AddParticle()
        {
            Particle particle = TakeParticle();
            if (particle == null)
                return false;
            if (_particleInitializationFunction != null)
                _particleInitializationFunction(particle);
            _activeParticles.Add(particle);
            AfterAddParticle();
            return true;
        }

        /// <summary>Adds a new particle that is a copy of the given one; false when the system is full.</summary>
        public bool AddParticle(Particle cParticleToAdd)
        {
            Particle particle = TakeParticle();
            if (particle == null)
                return false;
            particle.CopyFrom(cParticleToAdd);
            _activeParticles.Add(particle);
            AfterAddParticle();
            return true;
        }

        /// <summary>Adds a copy of the given particle, which must be of this system's particle type.</summary>
        bool IDPSFParticleSystem.AddParticle(DPSFParticle cParticleToAdd)
        {
            return AddParticle((Particle)cParticleToAdd);
        }

        /// <summary>Adds up to the given number of particles; returns how many were added.</summary>
        public int AddParticles(int iNumberOfParticlesToAdd)
        {
            int added = 0;
            while (added < iNumberOfParticlesToAdd && AddParticle())
                added++;
            return added;
        }

        private Particle TakeParticle()
        {
            if (!_isInitialized || _activeParticles.Count >= _maxNumberOfParticlesAllowed)
                return null;
            Particle particle = _inactiveParticles.Count > 0 ? _inactiveParticles.Pop() : new Particle();
            particle.Reset();
            return particle;
        }

        protected virtual void AfterAddParticle()
        {
        }

        public void RemoveAllParticles()
        {
            foreach (Particle particle in _activeParticles)
                _inactiveParticles.Push(particle);
            _activeParticles.Clear();
        }

        #endregion

        #region Update, Draw, Destroy

        public void Update(float fElapsedTimeInSeconds)
        {
            UpdateForced(fElapsedTimeInSeconds);
        }

        /// <summary>
        /// One step of the simulation: BeforeUpdate and the system events run, every particle ages and runs the particle
        /// events (those past their Lifetime are removed), then each emitter adds its particles.
        /// </summary>
        public void UpdateForced(float fElapsedTimeInSeconds)
        {
            if (!_isInitialized)
                return;

            float elapsed = fElapsedTimeInSeconds * _internalSimulationSpeed;

            BeforeUpdate(elapsed);
            _particleSystemEvents.Update(elapsed);

            _updateBuffer.Clear();
            _updateBuffer.AddRange(_activeParticles);
            foreach (Particle particle in _updateBuffer)
            {
                particle.ElapsedTime += elapsed;
                if (particle.IsActive)
                    _particleEvents.Update(particle, elapsed);
            }
            _updateBuffer.Clear();
            _activeParticles.RemoveAll(RecycleIfDead);

            EmitParticles(elapsed);

            AfterUpdate(elapsed);
        }

        protected virtual void BeforeUpdate(float fElapsedTimeInSeconds)
        {
        }

        private bool RecycleIfDead(Particle particle)
        {
            if (particle.IsActive)
                return false;
            _inactiveParticles.Push(particle);
            return true;
        }

        private void EmitParticles(float elapsed)
        {
            ParticleEmitter current = _emitter;
            List<ParticleEmitter> emitters = new List<ParticleEmitter>(_emitters.Emitters);
            if (current != null && current == _defaultEmitter && !_emitters.Contains(current))
                emitters.Add(current);

            foreach (ParticleEmitter emitter in emitters)
            {
                int count = emitter.TakeNumberOfParticlesToEmit(elapsed);
                if (count > 0)
                {
                    // While lerping, each particle sees the emitter at its place along the way moved.
                    bool lerp = emitter.LerpsThisUpdate;
                    Vector3 position = emitter.PositionData.Position;
                    Quaternion orientation = emitter.OrientationData.Orientation;
                    _emitter = emitter;
                    for (int i = 0; i < count; i++)
                    {
                        if (lerp)
                            emitter.MoveToEmitPlace(i, count, position, orientation);
                        if (!AddParticle())
                            break;
                    }
                    if (lerp)
                    {
                        emitter.PositionData.Position = position;
                        emitter.OrientationData.Orientation = orientation;
                    }
                    _emitter = current;
                }
                emitter.FinishUpdate();
            }
        }

        protected virtual void AfterUpdate(float fElapsedTimeInSeconds)
        {
        }

        /// <summary>Nothing is drawn; AfterDraw still runs (systems draw their children there).</summary>
        public void Draw()
        {
            if (!_isInitialized)
                return;
            AfterDraw();
        }

        protected virtual void AfterDraw()
        {
        }

        /// <summary>
        /// Drops all particles and emitters (Emitter becomes a new default emitter); the system must be
        /// initialised again to be used.
        /// </summary>
        public void Destroy()
        {
            RemoveAllParticles();
            _inactiveParticles.Clear();
            _emitters.RemoveAll();
            _emitter = _defaultEmitter = new ParticleEmitter();
            _texture = null;
            _isInitialized = false;
            AfterDestroy();
        }

        protected virtual void AfterDestroy()
        {
        }

        #endregion

        #region Events

        /// <summary>The functions run on each live particle on every update, in execution order.</summary>
        public class CParticleEvents
        {
            private readonly List<EventEntry<UpdateParticleDelegate>> _everyTimeEvents = new List<EventEntry<UpdateParticleDelegate>>();
            private EventEntry<UpdateParticleDelegate>[] _snapshot = new EventEntry<UpdateParticleDelegate>[0];

            public void AddEveryTimeEvent(UpdateParticleDelegate cFunctionToCall)
            {
                AddEveryTimeEvent(cFunctionToCall, 0);
            }

            /// <summary>Lower execution orders run first; equal ones in the order they were added.</summary>
            public void AddEveryTimeEvent(UpdateParticleDelegate cFunctionToCall, int iExecutionOrder)
            {
                EventEntry<UpdateParticleDelegate>.Insert(_everyTimeEvents, new EventEntry<UpdateParticleDelegate>(cFunctionToCall, 0f, iExecutionOrder, 0));
                _snapshot = _everyTimeEvents.ToArray();
            }

            public void RemoveAllEvents()
            {
                _everyTimeEvents.Clear();
                _snapshot = _everyTimeEvents.ToArray();
            }

            internal void Update(Particle cParticle, float fElapsedTimeInSeconds)
            {
                foreach (EventEntry<UpdateParticleDelegate> entry in _snapshot)
                    entry.Function(cParticle, fElapsedTimeInSeconds);
            }
        }

        /// <summary>The functions run on the particle system itself: every update, or once its age passes a time.</summary>
        public class CParticleSystemEvents
        {
            private readonly List<EventEntry<UpdateParticleSystemDelegate>> _everyTimeEvents = new List<EventEntry<UpdateParticleSystemDelegate>>();
            private readonly List<EventEntry<UpdateParticleSystemDelegate>> _timedEvents = new List<EventEntry<UpdateParticleSystemDelegate>>();
            private readonly CParticleSystemLifetimeData _lifetimeData = new CParticleSystemLifetimeData();

            /// <summary>The particle system's own age and lifetime.</summary>
            public CParticleSystemLifetimeData LifetimeData
            {
                get { return _lifetimeData; }
            }

            public void AddEveryTimeEvent(UpdateParticleSystemDelegate cFunctionToCall)
            {
                EventEntry<UpdateParticleSystemDelegate>.Insert(_everyTimeEvents, new EventEntry<UpdateParticleSystemDelegate>(cFunctionToCall, 0f, 0, 0));
            }

            /// <summary>Runs the function once when the system's age reaches fTimeToCall seconds.</summary>
            public void AddTimedEvent(float fTimeToCall, UpdateParticleSystemDelegate cFunctionToCall, int iExecutionOrder, int iGroup)
            {
                EventEntry<UpdateParticleSystemDelegate>.Insert(_timedEvents, new EventEntry<UpdateParticleSystemDelegate>(cFunctionToCall, fTimeToCall, iExecutionOrder, iGroup));
            }

            public void RemoveAllEventsInGroup(int iGroup)
            {
                _everyTimeEvents.RemoveAll(e => e.Group == iGroup);
                _timedEvents.RemoveAll(e => e.Group == iGroup);
            }

            internal void Update(float fElapsedTimeInSeconds)
            {
                foreach (EventEntry<UpdateParticleSystemDelegate> entry in _everyTimeEvents.ToArray())
                    entry.Function(fElapsedTimeInSeconds);

                float from = _lifetimeData.ElapsedTime;
                float to = from + fElapsedTimeInSeconds;
                float lifetime = _lifetimeData.Lifetime;
                if (_lifetimeData.EndOfLifeOption == EndOfLifeOptions.Restart && lifetime > 0f)
                {
                    while (to >= lifetime)
                    {
                        RunTimedEvents(from, lifetime, fElapsedTimeInSeconds);
                        from = 0f;
                        to -= lifetime;
                    }
                }
                RunTimedEvents(from, to, fElapsedTimeInSeconds);
                _lifetimeData.ElapsedTime = to;
            }

            // Runs the timed events whose time lies in [from, to).
            private void RunTimedEvents(float from, float to, float fElapsedTimeInSeconds)
            {
                foreach (EventEntry<UpdateParticleSystemDelegate> entry in _timedEvents.ToArray())
                {
                    if (entry.Time >= from && entry.Time < to)
                        entry.Function(fElapsedTimeInSeconds);
                }
            }

            public class CParticleSystemLifetimeData
            {
                /// <summary>Seconds after which EndOfLifeOption applies (0: never).</summary>
                public float Lifetime { get; set; }
                public float ElapsedTime { get; set; }
                public EndOfLifeOptions EndOfLifeOption { get; set; }
            }
        }

        #endregion
    }

    /// <summary>A registered event function with its time, execution order and group.</summary>
    internal class EventEntry<TDelegate>
    {
        public readonly TDelegate Function;
        public readonly float Time;
        public readonly int ExecutionOrder;
        public readonly int Group;

        public EventEntry(TDelegate function, float time, int executionOrder, int group)
        {
            Function = function;
            Time = time;
            ExecutionOrder = executionOrder;
            Group = group;
        }

        /// <summary>Inserts after every entry of the same or a lower execution order.</summary>
        public static void Insert(List<EventEntry<TDelegate>> list, EventEntry<TDelegate> entry)
        {
            int index = list.Count;
            while (index > 0 && list[index - 1].ExecutionOrder > entry.ExecutionOrder)
                index--;
            list.Insert(index, entry);
        }
    }
}
