// Stand-in for XEL's random helpers (the engine library XEL can't be had): numbers, angles, vectors,
// points and colours drawn from one shared System.Random.
using System;
using System.Collections;
using Microsoft.Xna.Framework;

namespace XEL
{
    public static class Rand
    {
        private static readonly Random random = new Random();

        /// <summary>In [0, 1).</summary>
        public static float Float() { return (float)random.NextDouble(); }

        /// <summary>In [0, max).</summary>
        public static float Float(float max) { return Float() * max; }

        /// <summary>In [min, max).</summary>
        public static float Float(float min, float max) { return min + Float() * (max - min); }

        /// <summary>Each component in [min, max).</summary>
        public static Vector3 Float3(float min, float max) { return new Vector3(Float(min, max), Float(min, max), Float(min, max)); }

        /// <summary>Each component between the matching components of min and max.</summary>
        public static Vector3 Float3(Vector3 min, Vector3 max) { return new Vector3(Float(min.X, max.X), Float(min.Y, max.Y), Float(min.Z, max.Z)); }

        /// <summary>Each component in [-extent, extent) of the matching component.</summary>
        public static Vector3 Float3(Vector3 extent) { return Float3(-extent, extent); }

        public static Vector3 Float3(float minX, float maxX, float minY, float maxY, float minZ, float maxZ)
        {
            return new Vector3(Float(minX, maxX), Float(minY, maxY), Float(minZ, maxZ));
        }

        /// <summary>A random direction (unit length).</summary>
        public static Vector3 Float3Normal() { return PointOnSphere(1f); }

        /// <summary>X in [left, right), Y in [bottom, top).</summary>
        public static Vector2 Float2(float left, float right, float bottom, float top) { return new Vector2(Float(left, right), Float(bottom, top)); }

        /// <summary>In [0, max).</summary>
        public static int Int(int max) { return random.Next(max); }

        /// <summary>In [min, max).</summary>
        public static int Int(int min, int max) { return random.Next(min, max); }

        /// <summary>A valid index into the collection (0 when it is empty).</summary>
        public static int Index(ICollection collection) { return collection.Count == 0 ? 0 : random.Next(collection.Count); }

        public static bool Bool() { return random.Next(2) == 0; }

        /// <summary>1 or -1.</summary>
        public static int Sign() { return Bool() ? 1 : -1; }

        /// <summary>An angle in [0, 2π) radians.</summary>
        public static float Angle() { return Float(MathHelper.TwoPi); }

        /// <summary>An angle in [min·π, max·π) radians.</summary>
        public static float Angle(float min, float max) { return Float(min, max) * MathHelper.Pi; }

        /// <summary>Each component an angle in [min·π, max·π).</summary>
        public static Vector3 Angle3(float min, float max) { return new Vector3(Angle(min, max), Angle(min, max), Angle(min, max)); }

        public static Vector3 Angle3(float minX, float maxX, float minY, float maxY, float minZ, float maxZ)
        {
            return new Vector3(Angle(minX, maxX), Angle(minY, maxY), Angle(minZ, maxZ));
        }

        /// <summary>A colour between a and b (each channel blended by the same random amount).</summary>
        public static Color Color(Color a, Color b) { return Microsoft.Xna.Framework.Color.Lerp(a, b, Float()); }

        public static TimeSpan TimeSpan(TimeSpan min, TimeSpan max)
        {
            return System.TimeSpan.FromTicks(min.Ticks + (long)(random.NextDouble() * (max.Ticks - min.Ticks)));
        }

        /// <summary>A point in the box of the given size centred on the origin.</summary>
        public static Vector3 PointInsideBox(Vector3 size) { return Float3(size / 2f); }

        /// <summary>A point in the ball of the given radius (evenly spread).</summary>
        public static Vector3 PointInsideSphere(float radius)
        {
            return PointOnSphere(radius) * (float)Math.Pow(random.NextDouble(), 1.0 / 3.0);
        }

        /// <summary>A point on the sphere of the given radius (evenly spread).</summary>
        public static Vector3 PointOnSphere(float radius)
        {
            float z = Float(-1f, 1f);
            float angle = Angle();
            float r = (float)Math.Sqrt(1f - z * z);
            return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z) * radius;
        }

        /// <summary>A point in the rectangle of the given size centred on the origin.</summary>
        public static Vector2 InsideRectangle(Vector2 size) { return new Vector2(Float(-size.X / 2f, size.X / 2f), Float(-size.Y / 2f, size.Y / 2f)); }

        /// <summary>A point on the edge of the rectangle of the given size centred on the origin.</summary>
        public static Vector2 OnRectangleEdge(Vector2 size)
        {
            float along = Float(2f * (size.X + size.Y));
            float hx = size.X / 2f, hy = size.Y / 2f;
            if (along < size.X) return new Vector2(-hx + along, -hy);
            along -= size.X;
            if (along < size.Y) return new Vector2(hx, -hy + along);
            along -= size.Y;
            if (along < size.X) return new Vector2(hx - along, hy);
            along -= size.X;
            return new Vector2(-hx, hy - along);
        }

        /// <summary>A point in the disc of the given radius (evenly spread).</summary>
        public static Vector2 InsideCircle(float radius) { return OnCircle(radius) * (float)Math.Sqrt(random.NextDouble()); }

        /// <summary>A point on the circle of the given radius.</summary>
        public static Vector2 OnCircle(float radius)
        {
            float angle = Angle();
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * radius;
        }
    }
}
