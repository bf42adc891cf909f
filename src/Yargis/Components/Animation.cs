using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Newtonsoft.Json;
using XEL;

namespace Yargis.Components
{
	/// <summary> Defines an animated series of keyframes, repeatedly showing each.</summary>
	[JsonNoToString]
	public class Animation<KeyframeType>
	{
		public static Func<KeyframeType, KeyframeType, float, KeyframeType> Lerp;
		public static Func<KeyframeType, KeyframeType, float, KeyframeType> Cubic;
		public static Func<KeyframeType, KeyframeType, KeyframeType, KeyframeType, float, KeyframeType> CatmullRom;

		/// <summary>
		/// Fills the shared easing delegates once per closed generic type. For float the delegate
		/// is boxed through object because a Func over float cannot be cast straight to a Func over
		/// the type parameter. Any other keyframe type leaves all three delegates null, so
		/// EaseValue on it throws.
		/// </summary>
		static Animation()
		{
			if (typeof(KeyframeType) == typeof(float))
			{
				Lerp = (Func<KeyframeType, KeyframeType, float, KeyframeType>)(object)new Func<float, float, float, float>(MathHelper.Lerp);
				Cubic = (Func<KeyframeType, KeyframeType, float, KeyframeType>)(object)new Func<float, float, float, float>(MathHelper.SmoothStep);
				CatmullRom = (Func<KeyframeType, KeyframeType, KeyframeType, KeyframeType, float, KeyframeType>)(object)new Func<float, float, float, float, float, float>(MathHelper.CatmullRom);
			}
			else if (typeof(KeyframeType) == typeof(Vector2))
			{
				// Setting Animation<Vector2> from inside Animation<Vector2>'s own static
				// constructor assigns this type's fields, since KeyframeType is Vector2 here.
				Animation<Vector2>.Lerp = new Func<Vector2, Vector2, float, Vector2>(Vector2.Lerp);
				Animation<Vector2>.Cubic = new Func<Vector2, Vector2, float, Vector2>(Vector2.SmoothStep);
				Animation<Vector2>.CatmullRom = new Func<Vector2, Vector2, Vector2, Vector2, float, Vector2>(Vector2.CatmullRom);
			}
			else if (typeof(KeyframeType) == typeof(Vector3))
			{
				Animation<Vector3>.Lerp = new Func<Vector3, Vector3, float, Vector3>(Vector3.Lerp);
				Animation<Vector3>.Cubic = new Func<Vector3, Vector3, float, Vector3>(Vector3.SmoothStep);
				Animation<Vector3>.CatmullRom = new Func<Vector3, Vector3, Vector3, Vector3, float, Vector3>(Vector3.CatmullRom);
			}
			else if (typeof(KeyframeType) == typeof(Vector4))
			{
				Animation<Vector4>.Lerp = new Func<Vector4, Vector4, float, Vector4>(Vector4.Lerp);
				Animation<Vector4>.Cubic = new Func<Vector4, Vector4, float, Vector4>(Vector4.SmoothStep);
				Animation<Vector4>.CatmullRom = new Func<Vector4, Vector4, Vector4, Vector4, float, Vector4>(Vector4.CatmullRom);
			}
			else if (typeof(KeyframeType) == typeof(Quaternion))
			{
				Animation<Quaternion>.Lerp = new Func<Quaternion, Quaternion, float, Quaternion>(Quaternion.Lerp);
				Animation<Quaternion>.Cubic = new Func<Quaternion, Quaternion, float, Quaternion>(XELMath.SmoothStep);
				Animation<Quaternion>.CatmullRom = new Func<Quaternion, Quaternion, Quaternion, Quaternion, float, Quaternion>(XELMath.CatmullRom);
			}
			else if (typeof(KeyframeType) == typeof(ForwardUpVector))
			{
				Animation<ForwardUpVector>.Lerp = new Func<ForwardUpVector, ForwardUpVector, float, ForwardUpVector>(ForwardUpVector.Lerp);
				Animation<ForwardUpVector>.Cubic = new Func<ForwardUpVector, ForwardUpVector, float, ForwardUpVector>(ForwardUpVector.SmoothStep);
				Animation<ForwardUpVector>.CatmullRom = new Func<ForwardUpVector, ForwardUpVector, ForwardUpVector, ForwardUpVector, float, ForwardUpVector>(ForwardUpVector.CatmullRom);
			}
			else if (typeof(KeyframeType) == typeof(AnimationFrame))
			{
				Animation<AnimationFrame>.Lerp = new Func<AnimationFrame, AnimationFrame, float, AnimationFrame>(AnimationFrame.Lerp);
				Animation<AnimationFrame>.Cubic = new Func<AnimationFrame, AnimationFrame, float, AnimationFrame>(AnimationFrame.SmoothStep);
				Animation<AnimationFrame>.CatmullRom = new Func<AnimationFrame, AnimationFrame, AnimationFrame, AnimationFrame, float, AnimationFrame>(AnimationFrame.CatmullRom);
			}
		}

		public Animation()
		{
			Frames = new List<KeyFrame<KeyframeType>>();
			Looping = false;
			ElapsedTime = TimeSpan.Zero;
		}
		public Animation(params KeyFrame<KeyframeType>[] frames)
			: this()
		{
			// Replaces the empty list made by the chained constructor, keeping the Looping and
			// ElapsedTime defaults it set.
			Frames = frames.ToList();
		}
		public Animation(Animation<KeyframeType> toCopy)
		{
			Frames = new List<KeyFrame<KeyframeType>>();
			// Each keyframe is copied through its copy constructor so edits to the copy's frames
			// do not reach the source list.
			for (int i = 0; i < toCopy.Frames.Count; i++) Frames.Add(new KeyFrame<KeyframeType>(toCopy.Frames[i]));
			Looping = toCopy.Looping;
			ElapsedTime = toCopy.ElapsedTime;
		}

		/// <summary> A list of keyframes. </summary>
		public List<KeyFrame<KeyframeType>> Frames { get; set; }
		/// <summary> Is this animation looping. </summary>
		public bool Looping { get; set; }
		/// <summary> The elapsed time of the animation. </summary>
		public TimeSpan ElapsedTime { get; set; }
		/// <summary> The number of keyframes in this animation. </summary>
		public int Count { get { return Frames.Count; } }
		/// <summary> The value of the animation at elapsed time. </summary>
		public KeyframeType ElapsedValue { get { return GetElapsedValue(ElapsedTime); } }
		/// <summary> The total time of this animation. </summary>
		public TimeSpan TotalTime { get { return GetTotalTimeBeforeIndex(Count); } }
		/// <summary> The keyframe at the given index. </summary>
		public KeyFrame<KeyframeType> this[int i] { get { return Frames[i]; } }

		/// <summary> Advances the animation by the frame's delta time. </summary>
		public void Update()
		{
			ElapsedTime += TimeSpan.FromSeconds(Xel.DeltaTime);
			// Subtracts a single TotalTime rather than taking a remainder, so a frame longer than
			// the whole loop leaves ElapsedTime still past the end. When TotalTime is zero this
			// subtracts nothing.
			if (Looping && ElapsedTime >= TotalTime) ElapsedTime -= TotalTime;
		}
		/// <summary> Returns this animation at the given time. Will be easing. </summary>
		public KeyframeType GetElapsedValue(TimeSpan elapsed)
		{
			// With no frames there is nothing to ease, and with one frame there is no second value
			// to ease toward.
			if (Count == 0) return default(KeyframeType);
			if (Count == 1) return Frames[0].Value;

			// select keyframe region
			TimeSpan total = TimeSpan.Zero;
			// If elapsed is at or past the end, no region matches and the last frame is used.
			// amount is then held at 1, so the easing settles on the final value.
			int regionStart = Count - 1;
			TimeSpan regionStartTime = GetTotalTimeBeforeIndex(Count - 1);
			for (int i = 0; i < Frames.Count; i++)
			{
				// A frame's region is [start, start + Duration). With durations 1s and 2s, elapsed
				// 1.5s selects frame 1 with regionStartTime 1s.
				if (total + Frames[i].Duration > elapsed)
				{
					regionStart = i;
					regionStartTime = total;
					break;
				}
				total += Frames[i].Duration;
			}

			if (regionStart == -1) return default(KeyframeType);

			TimeSpan elapsedInRegion = elapsed - regionStartTime;

			KeyFrame<KeyframeType> frameBeforeStart = Frames[regionStart];
			// At frame 0 there is no previous frame, so the Catmull-Rom lead-in falls back to the
			// start frame itself.
			int frameBeforeStartIndex = regionStart - 1;
			if (frameBeforeStartIndex != -1) frameBeforeStart = Frames[frameBeforeStartIndex];

			KeyFrame<KeyframeType> frameStart = Frames[regionStart], frameEnd = frameStart;
			int frameEndIndex = GetNextIndex(regionStart);
			if (frameEndIndex != -1) frameEnd = Frames[frameEndIndex];

			KeyFrame<KeyframeType> frameAfterEnd = frameEnd;
			// When frameEndIndex is already the last non-looping frame, GetNextIndex returns it
			// again, so the trailing control point repeats the end value.
			int frameAfterEndIndex = GetNextIndex(frameEndIndex);
			if (frameAfterEndIndex != -1) frameAfterEnd = Frames[frameAfterEndIndex];

			// figure out the percentage completed within the frame and ease it
			float amount = Math.Min(1f, (float)(elapsedInRegion.TotalSeconds / frameStart.Duration.TotalSeconds));
			return EaseValue(frameBeforeStart.Value, frameStart.Value, frameEnd.Value, frameAfterEnd.Value, amount, frameStart.Easing);
		}
		/// <summary> The index of the next keyframe. </summary>
		public int GetNextIndex(int ind)
		{
			// Returns -1 only when the list is empty. Past the end it wraps to 0 when looping and
			// otherwise holds on the last index.
			if (Count > 0)
			{
				if (ind + 1 < Count) return ind + 1;
				if (Looping) return 0;
				return Count - 1;
			}
			return -1;
		}
		/// <summary> Eases between the given keyframes. </summary>
		public static KeyframeType EaseValue(KeyframeType val1, KeyframeType val2, KeyframeType val3, KeyframeType val4, float amount, InterpolationType interpolation)
		{
			switch (interpolation)
			{
				// Lerp and Cubic use only the two frames around the region. CatmullRom also needs
				// the neighbors on each side for its tangents.
				case InterpolationType.Lerp: return Lerp(val2, val3, amount);
				case InterpolationType.Cubic: return Cubic(val2, val3, amount);
				case InterpolationType.CatmullRom: return CatmullRom(val1, val2, val3, val4, amount);
				default: return default(KeyframeType);
			}
		}
		/// <summary> retrieves the index of the animation frame at the given time </summary>
		public int GetIndexAtTime(TimeSpan time)
		{
			TimeSpan total = TimeSpan.Zero;
			for (int i = 0; i < Frames.Count; i++)
			{
				// A time exactly on a frame boundary, or zero, matches the frame starting there,
				// as in GetElapsedValue.
				if (total <= time)
				{
					if (total + Frames[i].Duration > time) return i;
				}
				total += Frames[i].Duration;
			}
			return Frames.Count - 1;
		}
		/// <summary> The total time of this animation before the given index frame. </summary>
		public TimeSpan GetTotalTimeBeforeIndex(int index)
		{
			TimeSpan time = TimeSpan.Zero;
			// index may equal Count, which gives the total length. Larger values throw from the
			// list indexer.
			for (int i = 0; i < index; i++)
			{
				time += Frames[i].Duration;
			}
			return time;
		}

		public override string ToString()
		{
			return "[Animation: " + Count + " frames]";
		}

		public KeyFrame<KeyframeType> Add(KeyframeType value) { return Add(new KeyFrame<KeyframeType>(value)); }
		/// <summary> Adds a frame to the animation. Duration is in seconds. </summary>
		public KeyFrame<KeyframeType> Add(KeyframeType value, float duration) { return Add(new KeyFrame<KeyframeType>(value, duration)); }
		public KeyFrame<KeyframeType> Add(KeyframeType value, float duration, InterpolationType easing) { return Add(new KeyFrame<KeyframeType>(value, duration, easing)); }
		public KeyFrame<KeyframeType> Add(KeyframeType value, TimeSpan duration) { return Add(new KeyFrame<KeyframeType>(value, duration)); }
		public KeyFrame<KeyframeType> Add(KeyframeType value, TimeSpan duration, InterpolationType easing) { return Add(new KeyFrame<KeyframeType>(value, duration, easing)); }
		public KeyFrame<KeyframeType> Add(KeyFrame<KeyframeType> frame)
		{
			Frames.Add(frame);
			return frame;
		}
	}

	/// <summary> Represents an animation frame. </summary>
	[JsonNoToString]
	public struct AnimationFrame
	{
		#region Constructors
		/// <summary> Creates an AnimationFrame using the given euler rotation angles in degrees. </summary>
		public AnimationFrame(Vector3 location, Vector3 rotationDegrees, Vector3 scale)
			: this()
		{
			UseQuaternion = false;
			_Orientation = Quaternion.Identity;

			Location = location;
			RotationDegrees = rotationDegrees;
			Scale = scale;
		}
		/// <summary> Creates an AnimationFrame using the given orientation quaternion. </summary>
		public AnimationFrame(Vector3 location, Quaternion orientation, Vector3 scale)
			: this()
		{
			// Keeps the quaternion as given instead of converting to Euler degrees, so
			// RotationDegrees stays zero and Equals and GetHashCode ignore the orientation.
			UseQuaternion = true;
			_Orientation = orientation;

			Location = location;
			Scale = scale;
		}
		public AnimationFrame(AnimationFrame toCopy)
			: this()
		{
			UseQuaternion = toCopy.UseQuaternion;
			_Orientation = toCopy._Orientation;

			Location = toCopy.Location;
			RotationDegrees = toCopy.RotationDegrees;
			Scale = toCopy.Scale;
		}
		#endregion

		#region Public Properties
		private bool UseQuaternion;
		private Quaternion _Orientation;

		/// <summary> Location of the parent relative to its parent. </summary>
		public Vector3 Location { get; set; }
		/// <summary> Euler rotation angles in degrees. </summary>
		public Vector3 RotationDegrees { get; set; }
		/// <summary> The rescale creating the local coordinate system of the parent. </summary>
		public Vector3 Scale { get; set; }

		/// <summary> The orientation of this animation frame. </summary>
		[Browsable(false)]
		public Quaternion Orientation
		{
			get
			{
				if (UseQuaternion) return _Orientation;
				// Euler degrees are converted on every read, so easing between frames always works
				// on quaternions whichever constructor was used.
				return RotationDegrees.ToQuaternionFromDegrees();
			}
		}
		#endregion

		#region Overrides
		/// <summary> The zero frame. </summary>
		public static AnimationFrame Zero { get { return new AnimationFrame(); } }

		public override string ToString()
		{
			return string.Format("[Location: {0}, Rotation: {1}, Scale: {2}]", Location, RotationDegrees, Scale);
		}

		public override int GetHashCode()
		{
			// Uses the same three fields as Equals, so equal frames hash alike.
			return Location.GetHashCode() ^ RotationDegrees.GetHashCode() * 17 ^ Scale.GetHashCode() * 17;
		}

		public bool Equals(AnimationFrame other)
		{
			if (Location.Equals(other.Location))
			{
				if (RotationDegrees.Equals(other.RotationDegrees)) return Scale.Equals(other.Scale);
			}
			return false;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is AnimationFrame)) return false;
			return Equals((AnimationFrame)obj);
		}
		#endregion

		#region Static Methods
		public static AnimationFrame Lerp(AnimationFrame value1, AnimationFrame value2, float amount)
		{
			return new AnimationFrame(
				Vector3.Lerp(value1.Location, value2.Location, amount),
				Quaternion.Lerp(value1.Orientation, value2.Orientation, amount),
				Vector3.Lerp(value1.Scale, value2.Scale, amount));
		}
		public static AnimationFrame SmoothStep(AnimationFrame value1, AnimationFrame value2, float amount)
		{
			return new AnimationFrame(
				Vector3.SmoothStep(value1.Location, value2.Location, amount),
				XELMath.SmoothStep(value1.Orientation, value2.Orientation, amount),
				Vector3.SmoothStep(value1.Scale, value2.Scale, amount));
		}
		public static AnimationFrame CatmullRom(AnimationFrame value1, AnimationFrame value2, AnimationFrame value3, AnimationFrame value4, float amount)
		{
			return new AnimationFrame(
				Vector3.CatmullRom(value1.Location, value2.Location, value3.Location, value4.Location, amount),
				XELMath.CatmullRom(value1.Orientation, value2.Orientation, value3.Orientation, value4.Orientation, amount),
				Vector3.CatmullRom(value1.Scale, value2.Scale, value3.Scale, value4.Scale, amount));
		}
		#endregion
	}
}
