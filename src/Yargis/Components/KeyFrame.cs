using System;
using Newtonsoft.Json;

namespace Yargis.Components
{
    /// <summary>
    /// Defines the properties of a frame of an IAnimatable object.
    /// </summary>
    /// <typeparam name="KeyframeType">The type of the value of the keyframe.</typeparam>
    [JsonNoToStringAttribute]
    public struct KeyFrame<KeyframeType>
    {
        private KeyframeType _Value;
        private TimeSpan _Duration;
        private InterpolationType _Easing;

        /// <summary>
        /// Initializes a new instance of a KeyFrame.
        /// </summary>
        /// <param name="toCopy">The KeyFrame to copy.</param>
        public KeyFrame(KeyFrame<KeyframeType> toCopy)
            : this(toCopy.Value, toCopy.Duration, toCopy.Easing)
        {
        }

        /// <summary>
        /// Initializes a new instance of a KeyFrame.
        /// </summary>
        /// <param name="value">The value of the keyframe.</param>
        public KeyFrame(KeyframeType value)
            : this(value, 1.0f)
        {
        }

        /// <summary>
        /// Initializes a new instance of a KeyFrame.
        /// </summary>
        /// <param name="value">The value of the keyframe.</param>
        /// <param name="duration">How long to transition until this keyframe.</param>
        public KeyFrame(KeyframeType value, float duration)
            : this(value, duration, InterpolationType.Lerp)
        {
        }

        /// <summary>
        /// Initializes a new instance of a KeyFrame.
        /// </summary>
        /// <param name="value">The value of the keyframe.</param>
        /// <param name="duration">How long to transition until this keyframe.</param>
        public KeyFrame(KeyframeType value, TimeSpan duration)
            : this(value, duration, InterpolationType.Lerp)
        {
        }

        /// <summary>
        /// Initializes a new instance of a KeyFrame.
        /// </summary>
        /// <param name="value">The value of the keyframe.</param>
        /// <param name="duration">How long to transition until this keyframe.</param>
        /// <param name="easing">How to calculate the intermediate values when transitioning to this keyframe.</param>
        public KeyFrame(KeyframeType value, float duration, InterpolationType easing)
        {
            _Value = value;
            // Float durations are seconds; for example 0.5 gives 500 ms.
            _Duration = TimeSpan.FromSeconds(duration);
            _Easing = easing;
        }

        /// <summary>
        /// Initializes a new instance of a KeyFrame.
        /// </summary>
        /// <param name="value">The value of the keyframe.</param>
        /// <param name="duration">How long to transition until this keyframe.</param>
        /// <param name="easing">How to calculate the intermediate values when transitioning to this keyframe.</param>
        public KeyFrame(KeyframeType value, TimeSpan duration, InterpolationType easing)
        {
            _Value = value;
            _Duration = duration;
            _Easing = easing;
        }

        /// <summary>
        /// The value of the KeyFrame.
        /// </summary>
        public KeyframeType Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        /// <summary>
        /// How long to transition until this KeyFrame.
        /// </summary>
        public TimeSpan Duration
        {
            get { return _Duration; }
            set { _Duration = value; }
        }

        /// <summary>
        /// How to calculate the intermediate values when transitioning to this KeyFrame.
        /// </summary>
        public InterpolationType Easing
        {
            get { return _Easing; }
            set { _Easing = value; }
        }

        public override string ToString()
        {
            // Calls ToString on Value, so a null reference-type value throws here.
            return string.Format("Duration: {0}, Easing: {1}, Value: {2}",
                this.Duration, this.Easing, this.Value.ToString());
        }
    }
}
