// Stand-in for XNA's Vector4 (Microsoft.Xna.Framework): real math.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Vector4 : IEquatable<Vector4>
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public Vector4(float value) { X = value; Y = value; Z = value; W = value; }
        public Vector4(Vector3 value, float w) { X = value.X; Y = value.Y; Z = value.Z; W = w; }

        public static Vector4 Zero { get { return new Vector4(0f); } }

        public static Vector4 Lerp(Vector4 a, Vector4 b, float amount)
        {
            return new Vector4(MathHelper.Lerp(a.X, b.X, amount), MathHelper.Lerp(a.Y, b.Y, amount),
                MathHelper.Lerp(a.Z, b.Z, amount), MathHelper.Lerp(a.W, b.W, amount));
        }

        public static Vector4 SmoothStep(Vector4 a, Vector4 b, float amount)
        {
            return new Vector4(MathHelper.SmoothStep(a.X, b.X, amount), MathHelper.SmoothStep(a.Y, b.Y, amount),
                MathHelper.SmoothStep(a.Z, b.Z, amount), MathHelper.SmoothStep(a.W, b.W, amount));
        }

        public static Vector4 CatmullRom(Vector4 v1, Vector4 v2, Vector4 v3, Vector4 v4, float amount)
        {
            return new Vector4(
                MathHelper.CatmullRom(v1.X, v2.X, v3.X, v4.X, amount),
                MathHelper.CatmullRom(v1.Y, v2.Y, v3.Y, v4.Y, amount),
                MathHelper.CatmullRom(v1.Z, v2.Z, v3.Z, v4.Z, amount),
                MathHelper.CatmullRom(v1.W, v2.W, v3.W, v4.W, amount));
        }

        public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W); }
        public static Vector4 operator -(Vector4 a, Vector4 b) { return new Vector4(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W); }
        public static Vector4 operator *(Vector4 a, Vector4 b) { return new Vector4(a.X * b.X, a.Y * b.Y, a.Z * b.Z, a.W * b.W); }
        /// <summary>
        /// Only the scalar-first product is defined, so v * s does not compile against this stub,
        /// unlike XNA, which also defines Vector4 * float.
        /// </summary>
        public static Vector4 operator *(float s, Vector4 v) { return new Vector4(v.X * s, v.Y * s, v.Z * s, v.W * s); }
        public static Vector4 operator /(Vector4 a, Vector4 b) { return new Vector4(a.X / b.X, a.Y / b.Y, a.Z / b.Z, a.W / b.W); }
        public static Vector4 operator /(Vector4 v, float d) { return new Vector4(v.X / d, v.Y / d, v.Z / d, v.W / d); }
        public static bool operator ==(Vector4 a, Vector4 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W; }
        public static bool operator !=(Vector4 a, Vector4 b) { return !(a == b); }

        public bool Equals(Vector4 other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vector4 && this == (Vector4)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919) ^ (W.GetHashCode() * 31); }
        public override string ToString() { return string.Format("{{X:{0} Y:{1} Z:{2} W:{3}}}", X, Y, Z, W); }
    }
}
