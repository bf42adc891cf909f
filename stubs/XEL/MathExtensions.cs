// Stand-in for XEL's math helpers and extension methods (the engine library XEL can't be had): vector,
// quaternion and matrix conversions, wrapping and interpolation (real math).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace XEL
{
    public static class XELMath
    {
        /// <summary>Wraps value into [min, max).</summary>
        public static float Wrap(float value, int min, int max)
        {
            float range = max - min;
            if (range == 0f) return min;
            float v = (value - min) % range;
            return (v < 0f ? v + range : v) + min;
        }

        /// <summary>Eased interpolation between two rotations.</summary>
        public static Quaternion SmoothStep(Quaternion a, Quaternion b, float amount)
        {
            return Quaternion.Lerp(a, b, MathHelper.SmoothStep(0f, 1f, amount));
        }

        /// <summary>Catmull-Rom interpolation between q2 and q3, component-wise, normalised.</summary>
        public static Quaternion CatmullRom(Quaternion q1, Quaternion q2, Quaternion q3, Quaternion q4, float amount)
        {
            // Keep all four on the same hemisphere as q2 so the curve takes the short way.
            if (Quaternion.Dot(q2, q1) < 0f) q1 = Negate(q1);
            if (Quaternion.Dot(q2, q3) < 0f) q3 = Negate(q3);
            if (Quaternion.Dot(q3, q4) < 0f) q4 = Negate(q4);
            var q = new Quaternion(
                MathHelper.CatmullRom(q1.X, q2.X, q3.X, q4.X, amount),
                MathHelper.CatmullRom(q1.Y, q2.Y, q3.Y, q4.Y, amount),
                MathHelper.CatmullRom(q1.Z, q2.Z, q3.Z, q4.Z, amount),
                MathHelper.CatmullRom(q1.W, q2.W, q3.W, q4.W, amount));
            return Quaternion.Normalize(q);
        }

        private static Quaternion Negate(Quaternion q) { return new Quaternion(-q.X, -q.Y, -q.Z, -q.W); }
    }

    /// <summary>Extension methods on XNA's math types.</summary>
    public static class MathExtensions
    {
        public static Vector2 ToVector2(this Vector3 v) { return new Vector2(v.X, v.Y); }

        public static Vector3 ToVector3(this Vector2 v) { return new Vector3(v.X, v.Y, 0f); }

        /// <summary>The unit vector, or zero for a zero (or NaN) vector.</summary>
        public static Vector3 NormalizeSafely(this Vector3 v)
        {
            float length;
            return NormalizeSafelyAndLength(v, out length);
        }

        /// <summary>The unit vector and the original length; zero and 0 for a zero (or NaN) vector.</summary>
        public static Vector3 NormalizeSafelyAndLength(this Vector3 v, out float length)
        {
            length = v.Length();
            if (length > 0f && !float.IsNaN(length) && !float.IsInfinity(length))
            {
                return v / length;
            }
            length = 0f;
            return Vector3.Zero;
        }

        public static Matrix ToMatrix(this Quaternion q) { return Matrix.CreateFromQuaternion(q); }

        /// <summary>The rotation part of a matrix.</summary>
        public static Quaternion ToQuaternion(this Matrix m) { return Quaternion.CreateFromRotationMatrix(m); }

        /// <summary>Angles in radians about X (pitch), Y (yaw) and Z (roll) to a rotation.</summary>
        public static Quaternion ToQuaternion(this Vector3 radians) { return Quaternion.CreateFromYawPitchRoll(radians.Y, radians.X, radians.Z); }

        /// <summary>Angles in degrees about X (pitch), Y (yaw) and Z (roll) to a rotation.</summary>
        public static Quaternion ToQuaternionFromDegrees(this Vector3 degrees)
        {
            return ToQuaternion(new Vector3(MathHelper.ToRadians(degrees.X), MathHelper.ToRadians(degrees.Y), MathHelper.ToRadians(degrees.Z)));
        }

        /// <summary>A rotation to angles in radians about X (pitch), Y (yaw) and Z (roll); the inverse of ToQuaternion.</summary>
        public static Vector3 ToVector3(this Quaternion q)
        {
            return new Info3D { Orientation = q }.Rotation;
        }

        /// <summary>Each component from radians to degrees.</summary>
        public static Vector3 ToDegrees(this Vector3 radians)
        {
            return new Vector3(MathHelper.ToDegrees(radians.X), MathHelper.ToDegrees(radians.Y), MathHelper.ToDegrees(radians.Z));
        }

        /// <summary>The points transformed by the matrix, as a new list.</summary>
        public static List<Vector3> TransformPoints(this List<Vector3> points, Matrix matrix)
        {
            var result = new List<Vector3>(points.Count);
            foreach (Vector3 p in points)
            {
                result.Add(Vector3.Transform(p, matrix));
            }
            return result;
        }

        /// <summary>Wraps value into [min, max).</summary>
        public static float Wrap(this float value, int min, int max) { return XELMath.Wrap(value, min, max); }

        /// <summary>The width and height of the rectangle as a vector.</summary>
        public static Vector2 Size(this Rectangle r) { return new Vector2(r.Width, r.Height); }

        public static float Distance(this Point a, Point b)
        {
            float dx = a.X - b.X, dy = a.Y - b.Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }
    }

    /// <summary>A facing given by a forward and an up direction, for keyframe animation.</summary>
    public struct ForwardUpVector
    {
        public Vector3 Forward;
        public Vector3 Up;

        public ForwardUpVector(Vector3 forward, Vector3 up)
        {
            Forward = forward;
            Up = up;
        }

        public static ForwardUpVector Lerp(ForwardUpVector a, ForwardUpVector b, float amount)
        {
            return new ForwardUpVector(Vector3.Lerp(a.Forward, b.Forward, amount).NormalizeSafely(), Vector3.Lerp(a.Up, b.Up, amount).NormalizeSafely());
        }

        public static ForwardUpVector SmoothStep(ForwardUpVector a, ForwardUpVector b, float amount)
        {
            return Lerp(a, b, MathHelper.SmoothStep(0f, 1f, amount));
        }

        public static ForwardUpVector CatmullRom(ForwardUpVector a, ForwardUpVector b, ForwardUpVector c, ForwardUpVector d, float amount)
        {
            return new ForwardUpVector(
                Vector3.CatmullRom(a.Forward, b.Forward, c.Forward, d.Forward, amount).NormalizeSafely(),
                Vector3.CatmullRom(a.Up, b.Up, c.Up, d.Up, amount).NormalizeSafely());
        }
    }

    /// <summary>Extension methods on strings and lists.</summary>
    public static class CollectionExtensions
    {
        private static readonly Random random = new Random();

        /// <summary>A random element, or the default value for an empty list.</summary>
        public static T Random<T>(this IList<T> list)
        {
            return list.Count == 0 ? default(T) : list[random.Next(list.Count)];
        }

        /// <summary>The text cut to at most maxLength characters, line breaks replaced by spaces.</summary>
        public static string MaxLengthNoNewline(this string text, int maxLength)
        {
            string line = text.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
            return line.Length <= maxLength ? line : line.Substring(0, maxLength);
        }

        public static float Mean(this List<float> values)
        {
            return values.Count == 0 ? 0f : values.Sum() / values.Count;
        }

        public static float GeometricMean(this List<float> values)
        {
            if (values.Count == 0) return 0f;
            double logSum = 0;
            foreach (float v in values) logSum += Math.Log(v);
            return (float)Math.Exp(logSum / values.Count);
        }

        public static float HarmonicMean(this List<float> values)
        {
            if (values.Count == 0) return 0f;
            double inverseSum = 0;
            foreach (float v in values) inverseSum += 1.0 / v;
            return (float)(values.Count / inverseSum);
        }

        public static float Median(this List<float> values)
        {
            if (values.Count == 0) return 0f;
            var sorted = values.OrderBy(v => v).ToList();
            int mid = sorted.Count / 2;
            return sorted.Count % 2 == 1 ? sorted[mid] : (sorted[mid - 1] + sorted[mid]) / 2f;
        }

        /// <summary>The most frequent value (the smallest of equally frequent ones).</summary>
        public static float Mode(this List<float> values)
        {
            if (values.Count == 0) return 0f;
            return values.GroupBy(v => v).OrderByDescending(g => g.Count()).ThenBy(g => g.Key).First().Key;
        }
    }
}
