// Stand-in for XNA's Quaternion (Microsoft.Xna.Framework): real math.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Quaternion(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public Quaternion(Vector3 vectorPart, float scalarPart) { X = vectorPart.X; Y = vectorPart.Y; Z = vectorPart.Z; W = scalarPart; }

        public static Quaternion Identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y + Z * Z + W * W); }

        public void Normalize()
        {
            float inv = 1f / Length();
            X *= inv; Y *= inv; Z *= inv; W *= inv;
        }

        public static Quaternion Normalize(Quaternion q) { q.Normalize(); return q; }

        public static float Dot(Quaternion a, Quaternion b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z + a.W * b.W; }

        public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle)
        {
            float s = (float)Math.Sin(angle * 0.5f);
            return new Quaternion(axis.X * s, axis.Y * s, axis.Z * s, (float)Math.Cos(angle * 0.5f));
        }

        /// <summary>Roll about Z, then pitch about X, then yaw about Y.</summary>
        public static Quaternion CreateFromYawPitchRoll(float yaw, float pitch, float roll)
        {
            float sy = (float)Math.Sin(yaw * 0.5f), cy = (float)Math.Cos(yaw * 0.5f);
            float sp = (float)Math.Sin(pitch * 0.5f), cp = (float)Math.Cos(pitch * 0.5f);
            float sr = (float)Math.Sin(roll * 0.5f), cr = (float)Math.Cos(roll * 0.5f);
            return new Quaternion(
                cy * sp * cr + sy * cp * sr,
                sy * cp * cr - cy * sp * sr,
                cy * cp * sr - sy * sp * cr,
                cy * cp * cr + sy * sp * sr);
        }

        /// <summary>Rotation part of a matrix as a quaternion.</summary>
        public static Quaternion CreateFromRotationMatrix(Matrix m)
        {
            float trace = m.M11 + m.M22 + m.M33;
            Quaternion q;
            if (trace > 0f)
            {
                float s = (float)Math.Sqrt(trace + 1f) * 2f;
                q = new Quaternion((m.M23 - m.M32) / s, (m.M31 - m.M13) / s, (m.M12 - m.M21) / s, 0.25f * s);
            }
            else if (m.M11 >= m.M22 && m.M11 >= m.M33)
            {
                float s = (float)Math.Sqrt(1f + m.M11 - m.M22 - m.M33) * 2f;
                q = new Quaternion(0.25f * s, (m.M12 + m.M21) / s, (m.M13 + m.M31) / s, (m.M23 - m.M32) / s);
            }
            else if (m.M22 > m.M33)
            {
                float s = (float)Math.Sqrt(1f + m.M22 - m.M11 - m.M33) * 2f;
                q = new Quaternion((m.M21 + m.M12) / s, 0.25f * s, (m.M32 + m.M23) / s, (m.M31 - m.M13) / s);
            }
            else
            {
                float s = (float)Math.Sqrt(1f + m.M33 - m.M11 - m.M22) * 2f;
                q = new Quaternion((m.M31 + m.M13) / s, (m.M32 + m.M23) / s, 0.25f * s, (m.M12 - m.M21) / s);
            }
            return q;
        }

        /// <summary>Linear blend along the shorter arc, normalized.</summary>
        public static Quaternion Lerp(Quaternion a, Quaternion b, float amount)
        {
            float t = 1f - amount;
            if (Dot(a, b) < 0f) amount = -amount;
            Quaternion r = new Quaternion(t * a.X + amount * b.X, t * a.Y + amount * b.Y, t * a.Z + amount * b.Z, t * a.W + amount * b.W);
            r.Normalize();
            return r;
        }

        /// <summary>Hamilton product: the result applies b first, then a.</summary>
        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
                a.W * b.Y + a.Y * b.W + a.Z * b.X - a.X * b.Z,
                a.W * b.Z + a.Z * b.W + a.X * b.Y - a.Y * b.X,
                a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);
        }

        public static bool operator ==(Quaternion a, Quaternion b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W; }
        public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

        public bool Equals(Quaternion other) { return this == other; }
        public override bool Equals(object obj) { return obj is Quaternion && this == (Quaternion)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919) ^ (W.GetHashCode() * 31); }
        public override string ToString() { return string.Format("{{X:{0} Y:{1} Z:{2} W:{3}}}", X, Y, Z, W); }
    }
}
