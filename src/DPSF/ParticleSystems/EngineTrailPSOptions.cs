/*
 * Holds the settings and live state of one engine trail emitter and, each time UpdateTrail runs,
 * turns the current engine state into an emission rate and a particle speed. The four base values
 * are what the speed and size getters report. They are also what every speed or size setter
 * rescales together through ScaleProperties. A state set through State is applied by the next two
 * UpdateTrail calls and then, with RevertToIdle on, falls back to Idle unless it is set again.
 * Copy duplicates all of this, including the trail position list, into a new object.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DPSF.ParticleSystems
{
    public class EngineTrailPSOptions : EmitterOptionsLastLocTemplate
    {
        /// <summary>
        ///     Used to internally keep track of the current state.
        /// </summary>
        protected EngineState _state;

        /// <summary>
        /// Base size and the three state speeds. MaxSize and the speed setters multiply all four by
        /// one factor, so their 40 : 360 : 180 : 20 proportions stay fixed; assigning one of these
        /// public fields directly changes just that one.
        /// </summary>
        public float baseSize = 40f;
        public float baseBoostSpeed = 360f;
        public float baseActiveSpeed = 180f;
        public float baseIdleSpeed = 20f;

        /// <summary>
        /// Set by the State setter and cleared at the end of every UpdateTrail; it tells
        /// UpdateTrail whether the state was chosen since the previous call.
        /// </summary>
        private bool userDefinedState;
        private bool revertToIdle;
        private Color startColor;
        private Color endColor;
        private float maxLife;
        private float boostPPS;
        private float activePPS;
        private float idlePPS;
        /// <summary>
        /// In this class only the count of this list matters, through NumberOfTrails, apart from
        /// the copy made in Copy.
        /// </summary>
        private List<Vector3> multipleTrailPositions;
        private float currentSpeed;
        private Vector3 streamDirection;
        private int boostParticles;

        /// <summary>
        /// The base speeds and size are not set here; their field initializers have already run
        /// before this body.
        /// </summary>
        public EngineTrailPSOptions()
        {
            RevertToIdle = true;
            StartColor = Color.Cyan;
            EndColor = Color.Blue;
            MaxLife = 0.55f;
            BoostPPS = 440;
            ActivePPS = 220;
            IdlePPS = 100;
            MultipleTrailPositions = new List<Vector3>();
            BoostParticles = 0;
            Steadiness = 0.90f;
        }

        public bool RevertToIdle
        {
            get
            {
                return revertToIdle;
            }

            set
            {
                revertToIdle = value;
            }
        }

        public Color StartColor
        {
            get
            {
                return startColor;
            }

            set
            {
                startColor = value;
            }
        }

        public Color EndColor
        {
            get
            {
                return endColor;
            }

            set
            {
                endColor = value;
            }
        }

        public float MaxLife
        {
            get
            {
                return maxLife;
            }

            set
            {
                maxLife = value;
            }
        }
        /// <summary>
        /// Setting MaxSize rescales the size and all three speeds by value / baseSize. With the
        /// defaults, MaxSize = 80 gives factor 2, so baseSize becomes 80, boost 720, active 360 and
        /// idle 40. A value of 0 makes every base value 0, and later setters then divide by 0.
        /// </summary>
        public float MaxSize
        {
            get
            {
                return baseSize;
            }
            set
            {
                ScaleProperties(value / baseSize);
            }
        }

        public float BoostPPS
        {
            get
            {
                return boostPPS;
            }

            set
            {
                boostPPS = value;
            }
        }

        public float ActivePPS
        {
            get
            {
                return activePPS;
            }

            set
            {
                activePPS = value;
            }
        }

        public float IdlePPS
        {
            get
            {
                return idlePPS;
            }

            set
            {
                idlePPS = value;
            }
        }
        /// <summary>
        /// Like MaxSize, each speed setter scales all four base values by the ratio of the new
        /// speed to its current base; BoostSpeed = 180 with the default 360 halves the size and
        /// every speed.
        /// </summary>
        public float BoostSpeed
        {
            get
            {
                return baseBoostSpeed;
            }
            set
            {
                ScaleProperties(value / baseBoostSpeed);
            }
        }

        public float ActiveSpeed
        {
            get
            {
                return baseActiveSpeed;
            }
            set
            {
                ScaleProperties(value / baseActiveSpeed);
            }
        }

        public float IdleSpeed
        {
            get
            {
                return baseIdleSpeed;
            }
            set
            {
                ScaleProperties(value / baseIdleSpeed);
            }
        }

        public List<Vector3> MultipleTrailPositions
        {
            get
            {
                return multipleTrailPositions;
            }

            set
            {
                multipleTrailPositions = value;
            }
        }

        /// <summary>
        /// An empty list still counts as one trail, so the per-trail rates in UpdateTrail are never
        /// multiplied by 0.
        /// </summary>
        public int NumberOfTrails
        {
            get
            {
                if (MultipleTrailPositions.Count > 0)
                    return MultipleTrailPositions.Count;
                return 1;
            }
        }

        /// <summary>
        ///     The current engine state.   The engine will switch to the idle state after a short amount of time.
        /// </summary>
        public EngineState State
        {
            get
            {
                return _state;
            }
            set
            {
                // Marking the state as chosen by the caller keeps the next UpdateTrail from
                // reverting it to Idle.
                _state = value;
                userDefinedState = true;
            }
        }

        /// <summary>
        ///     The speed the engine propagates new particles at.   Different states have different current speeds.
        /// </summary>
        public float CurrentSpeed
        {
            get
            {
                return currentSpeed;
            }
            set
            {
                currentSpeed = value;
            }
        }

        public Vector3 StreamDirection
        {
            get
            {
                return streamDirection;
            }
            set
            {
                streamDirection = value;
            }
        }

        public int BoostParticles
        {
            get
            {
                return boostParticles;
            }
            set
            {
                boostParticles = value;
            }
        }

        /// <summary>
        /// Setting Boost once is seen by two calls. The first applies Boost with the flag still
        /// set. The second applies Boost again and then switches State to Idle. The third applies
        /// Idle. CurrentSpeed and the emitter rate are rewritten on every call from State and the
        /// per-trail rates.
        /// </summary>
        public void UpdateTrail()
        {
            switch (State)
            {
                case EngineState.Idle:
                    {
                        CurrentSpeed = IdleSpeed;
                        Emitter.ParticlesPerSecond = IdlePPS * NumberOfTrails;
                        break;
                    }
                case EngineState.Active:
                    {
                        CurrentSpeed = ActiveSpeed;
                        Emitter.ParticlesPerSecond = ActivePPS * NumberOfTrails;
                        break;
                    }
                case EngineState.Boost:
                    {
                        // Boost also loads 70 extra particles per trail into BoostParticles; with
                        // three trail positions that is 210. Nothing here resets it when the state
                        // leaves Boost.
                        BoostParticles = 70 * NumberOfTrails;
                        CurrentSpeed = BoostSpeed;
                        Emitter.ParticlesPerSecond = BoostPPS * NumberOfTrails;
                        break;
                    }
                case EngineState.Off:
                    {
                        CurrentSpeed = 0;
                        Emitter.ParticlesPerSecond = 0;
                        break;
                    }
            }

            // Blends the rate with the owning system's performance value: 80% is kept and 20% is
            // scaled by it. With ActivePPS 220, one trail and performance 0.5, the rate is 176 +
            // 22 = 198; Off stays 0 whatever the value.
            if (this.System != null)
                Emitter.ParticlesPerSecond = Emitter.ParticlesPerSecond * 0.8f + Emitter.ParticlesPerSecond * 0.2f * (System as EngineTrailPS).performance;

            // The State setter turns the flag on, so the reset on the next line is what lets a
            // later call without a new set be treated as not chosen by the caller.
            if (RevertToIdle && !userDefinedState)
                State = EngineState.Idle;

            userDefinedState = false;
        }

        /// <summary>
        /// Multiplies the four base values in place, so calls compound: two calls with 2 give four
        /// times the starting values.
        /// </summary>
        public void ScaleProperties(float scale)
        {
            baseActiveSpeed *= scale;
            baseIdleSpeed *= scale;
            baseBoostSpeed *= scale;
            baseSize *= scale;
        }

        public override IEmitterOptions Copy()
        {
            EngineTrailPSOptions op = new EngineTrailPSOptions();
            op.RevertToIdle = this.RevertToIdle;
            op.StartColor = this.StartColor;
            op.EndColor = this.EndColor;
            op.MaxLife = this.MaxLife;
            // On the new object this runs ScaleProperties with this.baseSize / 40, which rescales
            // its speeds as well as its size. The three speed fields are then overwritten directly
            // below, so baseSize ends equal to this.baseSize.
            op.MaxSize = this.MaxSize;
            op.BoostPPS = this.BoostPPS;
            op.ActivePPS = this.ActivePPS;
            op.IdlePPS = this.IdlePPS;
            op.baseIdleSpeed = this.baseIdleSpeed;
            op.baseActiveSpeed = this.baseActiveSpeed;
            op.baseBoostSpeed = this.baseBoostSpeed;
            op.LastLoc = this.LastLoc;
            op.Steadiness = this.Steadiness;
            op.BoostParticles = this.BoostParticles;
            op.StreamDirection = this.StreamDirection;
            op.CurrentSpeed = this.CurrentSpeed;
            // State and the flag are copied through the fields, since the State setter would force
            // the flag on.
            op._state = this._state;
            op.userDefinedState = this.userDefinedState;

            // A new list, so positions added to either object afterwards do not appear in the
            // other; Vector3 is a struct, so the positions themselves are copied.
            op.MultipleTrailPositions = new List<Vector3>(this.MultipleTrailPositions);

            return op;
        }
    }
}
