/*
 * Smooths networked 3D state by blending from the last displayed frame toward the most recently
 * received one. NetSmootherBase holds the frames, and CurrentFrame interpolates lastFrame to
 * goalFrame by the subclass's Percent, clamped to 0..1. RecieveFrame first snapshots CurrentFrame
 * into lastFrame, so a new packet continues from what was on screen instead of snapping back.
 * NetSmoother measures progress by wall-clock time against smoothTimeMs and can push the goal 300
 * ms ahead. NetSmoother2 advances a timer by Xel.DeltaTime in Update, under a lock, over a
 * duration taken from each packet.
 */
namespace Yargis.Components
{
    using System;
    using Microsoft.Xna.Framework;
    using Newtonsoft.Json;
    using XEL;

    public abstract class NetSmootherBase
    {
        /// <summary>
        /// The frame exactly as received; goalFrame may differ from it after prediction.
        /// </summary>
        internal Info3D receivedFrame = Info3D.Zero;
        internal Info3D goalFrame = Info3D.Zero;
        /// <summary>
        /// Only NetSmoother.Percent reads this; NetSmoother2 sets it but times itself with
        /// currentTime.
        /// </summary>
        internal DateTime smoothStartTime = DateTime.UtcNow;
        internal Info3D lastFrame = Info3D.Zero;

        protected NetSmootherBase(Info3D start)
        {
            goalFrame = start;
            lastFrame = start;
        }

        /// <summary>
        ///     1 = completed, 0 = just now.
        /// </summary>
        public abstract float Percent { get; }

        public abstract Vector3 CurrentVelocity { get; }

        public bool Done
        {
            // Once done, CurrentFrame stays on goalFrame because Percent is clamped.
            get { return this.Percent >= 1.0; }
        }

        public Info3D CurrentFrame
        {
            get { return this.FrameAtPercent(MathHelper.Clamp(Percent, 0, 1)); }
        }

        protected abstract Info3D FrameAtPercent(float percent);

        public abstract void JumpTo(Info3D newFrame);

        public abstract void RecieveFrame(Info3D newFrame, float timeElapsed);

        public abstract void Update();
    }

    public class NetSmoother : NetSmootherBase
    {
        public float smoothTimeMs;
        public bool predict;

        public bool preserveMode;
        public RateType preserveModeType;

        private float predictMs = 300f;

        public NetSmoother(Info3D start)
            : base(start)
        {
        }

        public override float Percent
        {
            // Example: smoothTimeMs 100 with 50 ms elapsed gives 0.5, the midpoint of lastFrame
            // and goalFrame.
            get { return (float)DateTime.UtcNow.Subtract(smoothStartTime).TotalMilliseconds / smoothTimeMs; }
        }

        public override Vector3 CurrentVelocity
        {
            get { return this.goalFrame.Velocity; }
        }

        protected override Info3D FrameAtPercent(float percent)
        {
            var ret = Info3D.Lerp(this.lastFrame, this.goalFrame, percent);
            if (this.preserveMode)
            {
                // In preserve mode, the lerped result is overwritten from goalFrame using
                // preserveModeType for both arguments.
                ret.CopyFrom(this.goalFrame, this.preserveModeType, this.preserveModeType);
            }
            return ret;
        }

        public override void JumpTo(Info3D newFrame)
        {
            this.goalFrame = newFrame;
            this.lastFrame = newFrame;
            this.smoothStartTime = DateTime.UtcNow;
        }

        public override void RecieveFrame(Info3D newFrame, float elapsedTime)
        {
            // This must be read before goalFrame is replaced, because CurrentFrame is computed
            // from the old goal.
            this.lastFrame = CurrentFrame;
            this.receivedFrame = newFrame;
            this.goalFrame = newFrame;
            if (this.predict)
            {
                // With predict set, the goal is extrapolated by predictMs / 1000 = 0.3 seconds
                // using its own rates.
                this.goalFrame.UpdateAll(this.predictMs / 1000f);
            }
            this.smoothStartTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Empty because progress comes from the clock, not from ticks.
        /// </summary>
        public override void Update()
        {
        }
    }

    public class NetSmoother2 : NetSmootherBase
    {
        /// <summary>
        /// Guards the frames and timers. RecieveFrame reads CurrentFrame, which locks again in
        /// Percent and FrameAtPercent; C# locks are re-entrant, so this does not deadlock.
        /// </summary>
        private readonly object locker;

        private float totalTime;
        private float currentTime;

        public NetSmoother2(Info3D start)
            : base(start)
        {
            this.locker = new object();

            this.totalTime = 0f;
            this.currentTime = 0f;
        }

        public override float Percent
        {

            get
            {
                lock (this.locker)
                {
                    // A zero duration counts as finished, so a new smoother, or a packet with zero
                    // or negative duration, shows goalFrame at once.
                    return (this.totalTime == 0)
                        ? 1
                        : this.currentTime / this.totalTime;
                }
            }
        }

        public override Vector3 CurrentVelocity
        {
            get
            {
                lock (this.locker)
                {
                    return this.goalFrame.Velocity;
                }
            }
        }

        protected override Info3D FrameAtPercent(float percent)
        {
            lock (this.locker)
            {
                return Info3D.Lerp(this.lastFrame, this.goalFrame, percent);
            }
        }

        public override void JumpTo(Info3D newFrame)
        {
            lock (this.locker)
            {
                this.goalFrame = newFrame;
                this.lastFrame = newFrame;
                this.smoothStartTime = DateTime.UtcNow;
            }
        }

        public override void RecieveFrame(Info3D newFrame, float timeElapsedSeconds)
        {
            lock (this.locker)
            {
                this.lastFrame = CurrentFrame;
                this.receivedFrame = newFrame;
                this.goalFrame = newFrame;

                this.currentTime = 0f;
                // Example: 0.05 s elapsed, ShipSyncDelayMs 100 and SmoothCoeff 0.5 give 0.05 +
                // 0.05 = 0.1 s of blending.
                this.totalTime = timeElapsedSeconds
                    + (Global.Network.ShipSyncDelayMs * Global.Network.SmoothCoeff / 1000.0f);
                if (this.totalTime < 0)
                {
                    this.totalTime = 0;
                }
                this.smoothStartTime = DateTime.UtcNow;
            }
        }

        public override void Update()
        {
            lock (this.locker)
            {
                // Update must be called every frame; without it currentTime never grows and the
                // frame stays at lastFrame.
                this.currentTime += Xel.DeltaTime;
            }
        }
    }
}
