// Stand-in for XNA's Vector3 (Microsoft.Xna.Framework): real math.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public Vector3(float value) { X = value; Y = value; Z = value; }
        public Vector3(Vector2 value, float z) { X = value.X; Y = value.Y; Z = z; }

        public static Vector3 Zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 One { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 UnitX { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 UnitY { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 UnitZ { get { return new Vector3(0f, 0f, 1f); } }
        public static Vector3 Up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 Down { get { return new Vector3(0f, -1f, 0f); } }
        public static Vector3 Right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 Left { get { return new Vector3(-1f, 0f, 0f); } }
        public static Vector3 Forward { get { return new Vector3(0f, 0f, -1f); } }
        public static Vector3 Backward { get { return new Vector3(0f, 0f, 1f); } }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }
        public float LengthSquared() { return X * X + Y * Y + Z * Z; }

        public void Normalize()
        {
            float len = Length();
            X /= len;
            Y /= len;
            Z /= len;
        }

        public static Vector3 Normalize(Vector3 value) { value.Normalize(); return value; }
        public static float Distance(Vector3 value1, Vector3 value2) { return (value1 - value2).Length(); }
        public static float DistanceSquared(Vector3 value1, Vector3 value2) { return (value1 - value2).LengthSquared(); }
        public static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        /// <summary>Reflects a vector off a surface with the given normal.</summary>
        public static Vector3 Reflect(Vector3 vector, Vector3 normal)
        {
            return vector - 2f * Dot(vector, normal) * normal;
        }

        public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z)); }
        public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z)); }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float amount)
        {
            return new Vector3(MathHelper.Lerp(a.X, b.X, amount), MathHelper.Lerp(a.Y, b.Y, amount), MathHelper.Lerp(a.Z, b.Z, amount));
        }

        public static Vector3 SmoothStep(Vector3 a, Vector3 b, float amount)
        {
            return new Vector3(MathHelper.SmoothStep(a.X, b.X, amount), MathHelper.SmoothStep(a.Y, b.Y, amount), MathHelper.SmoothStep(a.Z, b.Z, amount));
        }

        public static Vector3 CatmullRom(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4, float amount)
        {
            return new Vector3(
                MathHelper.CatmullRom(v1.X, v2.X, v3.X, v4.X, amount),
                MathHelper.CatmullRom(v1.Y, v2.Y, v3.Y, v4.Y, amount),
                MathHelper.CatmullRom(v1.Z, v2.Z, v3.Z, v4.Z, amount));
        }

        /// <summary>Transforms a position by a matrix (row vector times matrix, translation included).</summary>
        public static Vector3 Transform(Vector3 position, Matrix matrix)
        {
            return new Vector3(
                position.X * matrix.M11 + position.Y * matrix.M21 + position.Z * matrix.M31 + matrix.M41,
                position.X * matrix.M12 + position.Y * matrix.M22 + position.Z * matrix.M32 + matrix.M42,
                position.X * matrix.M13 + position.Y * matrix.M23 + position.Z * matrix.M33 + matrix.M43);
        }

        public static void Transform(ref Vector3 position, ref Matrix matrix, out Vector3 result)
        {
            result = Transform(position, matrix);
        }

        /// <summary>Rotates a vector by a quaternion.</summary>
        public static Vector3 Transform(Vector3 value, Quaternion rotation)
        {
            // v' = v + 2w(q x v) + 2(q x (q x v))
            Vector3 q = new Vector3(rotation.X, rotation.Y, rotation.Z);
            Vector3 t = 2f * Cross(q, value);
            return value + rotation.W * t + Cross(q, t);
        }

        /// <summary>Transforms a direction by a matrix, ignoring its translation.</summary>
        public static Vector3 TransformNormal(Vector3 normal, Matrix matrix)
        {
            return new Vector3(
                normal.X * matrix.M11 + normal.Y * matrix.M21 + normal.Z * matrix.M31,
                normal.X * matrix.M12 + normal.Y * matrix.M22 + normal.Z * matrix.M32,
                normal.X * matrix.M13 + normal.Y * matrix.M23 + normal.Z * matrix.M33);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator -(Vector3 value) { return new Vector3(-value.X, -value.Y, -value.Z); }
        public static Vector3 operator *(Vector3 a, Vector3 b) { return new Vector3(a.X * b.X, a.Y * b.Y, a.Z * b.Z); }
        public static Vector3 operator *(Vector3 value, float scale) { return new Vector3(value.X * scale, value.Y * scale, value.Z * scale); }
        public static Vector3 operator *(float scale, Vector3 value) { return new Vector3(value.X * scale, value.Y * scale, value.Z * scale); }
        public static Vector3 operator /(Vector3 a, Vector3 b) { return new Vector3(a.X / b.X, a.Y / b.Y, a.Z / b.Z); }
        public static Vector3 operator /(Vector3 value, float divider) { return new Vector3(value.X / divider, value.Y / divider, value.Z / divider); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public bool Equals(Vector3 other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vector3 && this == (Vector3)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919); }
        public override string ToString() { return string.Format("{{X:{0} Y:{1} Z:{2}}}", X, Y, Z); }
    }
}
