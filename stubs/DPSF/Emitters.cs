// Stand-in for DPSF's emitters: position/orientation holders, the emitter and its collection.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;

namespace DPSF
{
    /// <summary>A position in 3D space.</summary>
    public class Position3D
    {
        public Vector3 Position = Vector3.Zero;
    }

    /// <summary>An orientation in 3D space.</summary>
    public class Orientation3D
    {
        public Quaternion Orientation = Quaternion.Identity;
    }

    /// <summary>
    /// Emits particles into its particle system: ParticlesPerSecond while EmitParticlesAutomatically,
    /// otherwise only BurstParticles / BurstTime at that rate. Each emitter gets its own ID.
    /// </summary>
    public class ParticleEmitter
    {
        private static int _nextID;

        private readonly int _id;
        private Position3D _positionData = new Position3D();
        private Orientation3D _orientationData = new Orientation3D();
        private float _particlesPerSecond;
        private int _burstParticles;
        private float _burstTime;
        private bool _emitParticlesAutomatically = true;
        private bool _enabled = true;
        private bool _lerp = true;
        private bool _lerpOnNextUpdate = true;

        // Fraction of a particle left over from earlier updates, and where the emitter was then.
        private float _leftover;
        private bool _hasLast;
        private Vector3 _lastPosition;
        private Quaternion _lastOrientation;

        public ParticleEmitter()
        {
            _id = System.Threading.Interlocked.Increment(ref _nextID);
        }

        /// <summary>Copies the settings, position and orientation of another emitter; the copy gets a new ID.</summary>
        public ParticleEmitter(ParticleEmitter emitterToCopy) : this()
        {
            _positionData.Position = emitterToCopy._positionData.Position;
            _orientationData.Orientation = emitterToCopy._orientationData.Orientation;
            _particlesPerSecond = emitterToCopy._particlesPerSecond;
            _burstParticles = emitterToCopy._burstParticles;
            _burstTime = emitterToCopy._burstTime;
            _emitParticlesAutomatically = emitterToCopy._emitParticlesAutomatically;
            _enabled = emitterToCopy._enabled;
            _lerp = emitterToCopy._lerp;
            _lerpOnNextUpdate = emitterToCopy._lerpOnNextUpdate;
        }

        public int ID
        {
            get { return _id; }
        }

        public Position3D PositionData
        {
            get { return _positionData; }
            set { _positionData = value; }
        }

        public Orientation3D OrientationData
        {
            get { return _orientationData; }
            set { _orientationData = value; }
        }

        public float ParticlesPerSecond
        {
            get { return _particlesPerSecond; }
            set { _particlesPerSecond = value; }
        }

        /// <summary>Particles still to emit (at ParticlesPerSecond) while not emitting automatically.</summary>
        public int BurstParticles
        {
            get { return _burstParticles; }
            set { _burstParticles = value; }
        }

        /// <summary>Seconds still to emit (at ParticlesPerSecond) while not emitting automatically.</summary>
        public float BurstTime
        {
            get { return _burstTime; }
            set { _burstTime = value; }
        }

        public bool EmitParticlesAutomatically
        {
            get { return _emitParticlesAutomatically; }
            set { _emitParticlesAutomatically = value; }
        }

        /// <summary>A disabled emitter emits nothing.</summary>
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>Spread the particles of one update along the way the emitter moved since the last one.</summary>
        public bool LerpEmittersPositionAndOrientation
        {
            get { return _lerp; }
            set { _lerp = value; }
        }

        /// <summary>Set false to skip the spreading on the next update only (e.g. after a jump).</summary>
        public bool LerpEmittersPositionAndOrientationOnNextUpdate
        {
            get { return _lerpOnNextUpdate; }
            set { _lerpOnNextUpdate = value; }
        }

        /// <summary>How many particles to emit for this much time, using up bursts.</summary>
        internal int TakeNumberOfParticlesToEmit(float elapsedTimeInSeconds)
        {
            if (!_enabled || _particlesPerSecond <= 0f || elapsedTimeInSeconds <= 0f)
                return 0;

            if (_emitParticlesAutomatically)
                return TakeByRate(elapsedTimeInSeconds);

            if (_burstParticles > 0)
            {
                int count = System.Math.Min(_burstParticles, TakeByRate(elapsedTimeInSeconds));
                _burstParticles -= count;
                if (_burstParticles == 0)
                    _leftover = 0f;
                return count;
            }

            if (_burstTime > 0f)
            {
                float time = System.Math.Min(_burstTime, elapsedTimeInSeconds);
                _burstTime -= time;
                int count = TakeByRate(time);
                if (_burstTime <= 0f)
                {
                    _burstTime = 0f;
                    _leftover = 0f;
                }
                return count;
            }

            return 0;
        }

        private int TakeByRate(float seconds)
        {
            float exact = _particlesPerSecond * seconds + _leftover;
            int count = (int)exact;
            _leftover = exact - count;
            return count;
        }

        /// <summary>True when this update's particles are spread along the way the emitter moved.</summary>
        internal bool LerpsThisUpdate
        {
            get { return _hasLast && _lerp && _lerpOnNextUpdate; }
        }

        /// <summary>Puts the emitter where it was for the index-th of count particles, between its last and given place.</summary>
        internal void MoveToEmitPlace(int index, int count, Vector3 position, Quaternion orientation)
        {
            float amount = (index + 1f) / count;
            _positionData.Position = Vector3.Lerp(_lastPosition, position, amount);
            _orientationData.Orientation = DPSFHelper.BlendOrientations(_lastOrientation, orientation, amount);
        }

        /// <summary>Remembers the current place for the next update.</summary>
        internal void FinishUpdate()
        {
            _lastPosition = _positionData.Position;
            _lastOrientation = _orientationData.Orientation;
            _hasLast = true;
            _lerpOnNextUpdate = true;
        }
    }

    /// <summary>The emitters of a particle system, found by their ID.</summary>
    public class ParticleEmitterCollection
    {
        private readonly List<int> _ids = new List<int>();
        private readonly List<ParticleEmitter> _emitters = new List<ParticleEmitter>();
        private readonly ReadOnlyCollection<int> _idsView;
        private readonly ReadOnlyCollection<ParticleEmitter> _emittersView;

        public ParticleEmitterCollection()
        {
            _idsView = _ids.AsReadOnly();
            _emittersView = _emitters.AsReadOnly();
        }

        /// <summary>The emitter with the given ID, or null.</summary>
        public ParticleEmitter this[int id]
        {
            get
            {
                int index = _ids.IndexOf(id);
                return index < 0 ? null : _emitters[index];
            }
        }

        public int Count
        {
            get { return _emitters.Count; }
        }

        /// <summary>The IDs of the emitters, in the order they were added.</summary>
        public ReadOnlyCollection<int> IDs
        {
            get { return _idsView; }
        }

        public ReadOnlyCollection<ParticleEmitter> Emitters
        {
            get { return _emittersView; }
        }

        /// <summary>Adds the emitter unless it is already in; returns its ID.</summary>
        internal int Add(ParticleEmitter emitter)
        {
            if (!_emitters.Contains(emitter))
            {
                _ids.Add(emitter.ID);
                _emitters.Add(emitter);
            }
            return emitter.ID;
        }

        public bool Contains(ParticleEmitter emitter)
        {
            return emitter != null && _emitters.Contains(emitter);
        }

        /// <summary>Removes the emitter with the given ID; false if there is none.</summary>
        public bool Remove(int id)
        {
            int index = _ids.IndexOf(id);
            if (index < 0)
                return false;
            _ids.RemoveAt(index);
            _emitters.RemoveAt(index);
            return true;
        }

        public void RemoveAll()
        {
            _ids.Clear();
            _emitters.Clear();
        }
    }
}
