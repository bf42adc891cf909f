// Stand-in for XNA's Point, Rectangle, Plane, Ray, BoundingBox, BoundingSphere, BoundingFrustum and ContainmentType (Microsoft.Xna.Framework): real math.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    public enum ContainmentType
    {
        Disjoint,
        Contains,
        Intersects
    }

    [Serializable]
    public struct Point : IEquatable<Point>
    {
        public int X;
        public int Y;

        public Point(int x, int y) { X = x; Y = y; }

        public static Point Zero { get { return new Point(0, 0); } }

        public static bool operator ==(Point a, Point b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Point a, Point b) { return !(a == b); }
        public bool Equals(Point other) { return this == other; }
        public override bool Equals(object obj) { return obj is Point && this == (Point)obj; }
        public override int GetHashCode() { return X ^ (Y * 397); }
        public override string ToString() { return string.Format("{{X:{0} Y:{1}}}", X, Y); }
    }

    /// <summary>
    /// Unlike XNA's Rectangle, which also has Contains, Intersects, Offset, Inflate, Location,
    /// Center, Empty and IsEmpty, this stub gives only the fields, the four edges and equality.
    /// </summary>
    [Serializable]
    public struct Rectangle : IEquatable<Rectangle>
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }

        public int Left { get { return X; } }
        public int Top { get { return Y; } }
        public int Right { get { return X + Width; } }
        public int Bottom { get { return Y + Height; } }

        public static bool operator ==(Rectangle a, Rectangle b) { return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height; }
        public static bool operator !=(Rectangle a, Rectangle b) { return !(a == b); }
        public bool Equals(Rectangle other) { return this == other; }
        public override bool Equals(object obj) { return obj is Rectangle && this == (Rectangle)obj; }
        public override int GetHashCode() { return X ^ (Y * 397) ^ (Width * 7919) ^ (Height * 31); }
        public override string ToString() { return string.Format("{{X:{0} Y:{1} Width:{2} Height:{3}}}", X, Y, Width, Height); }
    }

    [Serializable]
    public struct Plane : IEquatable<Plane>
    {
        public Vector3 Normal;
        public float D;

        /// <summary>
        /// This constructor is internal here, while XNA's Plane(float, float, float, float) is
        /// public, so game code built against this stub cannot make a plane from four coefficients.
        /// </summary>
        internal Plane(float a, float b, float c, float d) { Normal = new Vector3(a, b, c); D = d; }

        /// <summary>The plane through three points, normal by the winding point1, point2, point3.</summary>
        public Plane(Vector3 point1, Vector3 point2, Vector3 point3)
        {
            Normal = Vector3.Normalize(Vector3.Cross(point2 - point1, point3 - point1));
            D = -Vector3.Dot(Normal, point1);
        }

        /// <summary>
        /// Internal here, unlike XNA's public DotCoordinate; it gives a signed distance only after
        /// the plane has been normalized.
        /// </summary>
        internal float DotCoordinate(Vector3 value) { return Vector3.Dot(Normal, value) + D; }

        /// <summary>
        /// Internal here, while XNA offers a public instance Normalize and a static
        /// Plane.Normalize, so game code cannot call it with this stub.
        /// </summary>
        internal void Normalize()
        {
            float len = Normal.Length();
            Normal /= len;
            D /= len;
        }

        public static bool operator ==(Plane a, Plane b) { return a.Normal == b.Normal && a.D == b.D; }
        public static bool operator !=(Plane a, Plane b) { return !(a == b); }
        public bool Equals(Plane other) { return this == other; }
        public override bool Equals(object obj) { return obj is Plane && this == (Plane)obj; }
        public override int GetHashCode() { return Normal.GetHashCode() ^ D.GetHashCode(); }
        public override string ToString() { return string.Format("{{Normal:{0} D:{1}}}", Normal, D); }
    }

    [Serializable]
    public struct Ray : IEquatable<Ray>
    {
        public Vector3 Position;
        public Vector3 Direction;

        public Ray(Vector3 position, Vector3 direction) { Position = position; Direction = direction; }

        /// <summary>Distance along the ray to the box, 0 when it starts inside, null when it misses.</summary>
        public float? Intersects(BoundingBox box)
        {
            float tMin = 0f, tMax = float.MaxValue;
            float[] pos = { Position.X, Position.Y, Position.Z };
            float[] dir = { Direction.X, Direction.Y, Direction.Z };
            float[] min = { box.Min.X, box.Min.Y, box.Min.Z };
            float[] max = { box.Max.X, box.Max.Y, box.Max.Z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-6f)
                {
                    if (pos[i] < min[i] || pos[i] > max[i]) return null;
                    continue;
                }
                float t1 = (min[i] - pos[i]) / dir[i];
                float t2 = (max[i] - pos[i]) / dir[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return null;
            }
            return tMin;
        }

        /// <summary>Distance along the ray to the sphere, 0 when it starts inside, null when it misses.</summary>
        public float? Intersects(BoundingSphere sphere)
        {
            Vector3 toCenter = sphere.Center - Position;
            float distSq = toCenter.LengthSquared();
            float rSq = sphere.Radius * sphere.Radius;
            if (distSq <= rSq) return 0f;
            float dirLenSq = Direction.LengthSquared();
            float along = Vector3.Dot(toCenter, Direction) / (float)Math.Sqrt(dirLenSq);
            if (along < 0f) return null;
            float perpSq = distSq - along * along;
            if (perpSq > rSq) return null;
            float t = along - (float)Math.Sqrt(rSq - perpSq);
            return t / (float)Math.Sqrt(dirLenSq);
        }

        /// <summary>Distance along the ray to the plane, null when parallel or behind.</summary>
        public float? Intersects(Plane plane)
        {
            float den = Vector3.Dot(plane.Normal, Direction);
            if (Math.Abs(den) < 1e-5f) return null;
            float t = (-plane.D - Vector3.Dot(plane.Normal, Position)) / den;
            if (t < 0f)
            {
                if (t < -1e-5f) return null;
                t = 0f;
            }
            return t;
        }

        public static bool operator ==(Ray a, Ray b) { return a.Position == b.Position && a.Direction == b.Direction; }
        public static bool operator !=(Ray a, Ray b) { return !(a == b); }
        public bool Equals(Ray other) { return this == other; }
        public override bool Equals(object obj) { return obj is Ray && this == (Ray)obj; }
        public override int GetHashCode() { return Position.GetHashCode() ^ Direction.GetHashCode(); }
        public override string ToString() { return string.Format("{{Position:{0} Direction:{1}}}", Position, Direction); }
    }

    [Serializable]
    public struct BoundingBox : IEquatable<BoundingBox>
    {
        public Vector3 Min;
        public Vector3 Max;

        public BoundingBox(Vector3 min, Vector3 max) { Min = min; Max = max; }

        public static BoundingBox CreateFromPoints(IEnumerable<Vector3> points)
        {
            if (points == null) throw new ArgumentNullException("points");
            bool any = false;
            Vector3 min = new Vector3(float.MaxValue), max = new Vector3(float.MinValue);
            foreach (Vector3 p in points)
            {
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
                any = true;
            }
            if (!any) throw new ArgumentException("No points.", "points");
            return new BoundingBox(min, max);
        }

        public ContainmentType Contains(Vector3 point)
        {
            if (point.X < Min.X || point.X > Max.X || point.Y < Min.Y || point.Y > Max.Y || point.Z < Min.Z || point.Z > Max.Z)
                return ContainmentType.Disjoint;
            if (point.X == Min.X || point.X == Max.X || point.Y == Min.Y || point.Y == Max.Y || point.Z == Min.Z || point.Z == Max.Z)
                return ContainmentType.Intersects;
            return ContainmentType.Contains;
        }

        public bool Intersects(BoundingBox box)
        {
            return Max.X >= box.Min.X && Min.X <= box.Max.X
                && Max.Y >= box.Min.Y && Min.Y <= box.Max.Y
                && Max.Z >= box.Min.Z && Min.Z <= box.Max.Z;
        }

        public bool Intersects(BoundingSphere sphere)
        {
            Vector3 closest = Vector3.Min(Vector3.Max(sphere.Center, Min), Max);
            return Vector3.DistanceSquared(closest, sphere.Center) <= sphere.Radius * sphere.Radius;
        }

        public float? Intersects(Ray ray) { return ray.Intersects(this); }

        public static bool operator ==(BoundingBox a, BoundingBox b) { return a.Min == b.Min && a.Max == b.Max; }
        public static bool operator !=(BoundingBox a, BoundingBox b) { return !(a == b); }
        public bool Equals(BoundingBox other) { return this == other; }
        public override bool Equals(object obj) { return obj is BoundingBox && this == (BoundingBox)obj; }
        public override int GetHashCode() { return Min.GetHashCode() ^ Max.GetHashCode(); }
        public override string ToString() { return string.Format("{{Min:{0} Max:{1}}}", Min, Max); }
    }

    [Serializable]
    public struct BoundingSphere : IEquatable<BoundingSphere>
    {
        public Vector3 Center;
        public float Radius;

        public BoundingSphere(Vector3 center, float radius) { Center = center; Radius = radius; }

        public bool Intersects(BoundingSphere sphere)
        {
            float r = Radius + sphere.Radius;
            return Vector3.DistanceSquared(Center, sphere.Center) <= r * r;
        }

        public bool Intersects(BoundingBox box) { return box.Intersects(this); }

        /// <summary>The sphere moved by the matrix, its radius grown by the matrix's largest axis scale.</summary>
        public BoundingSphere Transform(Matrix matrix)
        {
            float scaleSq = Math.Max(matrix.Right.LengthSquared(), Math.Max(matrix.Up.LengthSquared(), matrix.Backward.LengthSquared()));
            return new BoundingSphere(Vector3.Transform(Center, matrix), Radius * (float)Math.Sqrt(scaleSq));
        }

        /// <summary>The smallest sphere holding both spheres.</summary>
        public static BoundingSphere CreateMerged(BoundingSphere original, BoundingSphere additional)
        {
            Vector3 offset = additional.Center - original.Center;
            float distance = offset.Length();
            if (distance + additional.Radius <= original.Radius) return original;
            if (distance + original.Radius <= additional.Radius) return additional;
            float radius = (distance + original.Radius + additional.Radius) / 2f;
            Vector3 center = original.Center + offset * ((radius - original.Radius) / distance);
            return new BoundingSphere(center, radius);
        }

        public static bool operator ==(BoundingSphere a, BoundingSphere b) { return a.Center == b.Center && a.Radius == b.Radius; }
        public static bool operator !=(BoundingSphere a, BoundingSphere b) { return !(a == b); }
        public bool Equals(BoundingSphere other) { return this == other; }
        public override bool Equals(object obj) { return obj is BoundingSphere && this == (BoundingSphere)obj; }
        public override int GetHashCode() { return Center.GetHashCode() ^ Radius.GetHashCode(); }
        public override string ToString() { return string.Format("{{Center:{0} Radius:{1}}}", Center, Radius); }
    }

    /// <summary>
    /// The volume seen through a view-projection matrix: six planes with outward normals (a point is
    /// inside when it is behind all six).
    /// </summary>
    [Serializable]
    public class BoundingFrustum : IEquatable<BoundingFrustum>
    {
        /// <summary>
        /// XNA's BoundingFrustum also has the Near, Far, Left, Right, Top and Bottom plane
        /// properties and Contains overloads; this stub has only Matrix, GetCorners, the Intersects
        /// overloads and equality.
        /// </summary>
        Matrix matrix;
        readonly Plane[] planes = new Plane[6];
        readonly Vector3[] corners = new Vector3[8];

        public BoundingFrustum(Matrix value) { Matrix = value; }

        public Matrix Matrix
        {
            get { return matrix; }
            set
            {
                matrix = value;
                Matrix m = value;
                planes[0] = new Plane(-m.M13, -m.M23, -m.M33, -m.M43);                                     // near
                planes[1] = new Plane(m.M13 - m.M14, m.M23 - m.M24, m.M33 - m.M34, m.M43 - m.M44);         // far
                planes[2] = new Plane(-m.M14 - m.M11, -m.M24 - m.M21, -m.M34 - m.M31, -m.M44 - m.M41);     // left
                planes[3] = new Plane(m.M11 - m.M14, m.M21 - m.M24, m.M31 - m.M34, m.M41 - m.M44);         // right
                planes[4] = new Plane(m.M12 - m.M14, m.M22 - m.M24, m.M32 - m.M34, m.M42 - m.M44);         // top
                planes[5] = new Plane(-m.M14 - m.M12, -m.M24 - m.M22, -m.M34 - m.M32, -m.M44 - m.M42);     // bottom
                for (int i = 0; i < 6; i++) planes[i].Normalize();

                // Corners: near face then far face, each top-left, top-right, bottom-right, bottom-left.
                corners[0] = Meet(planes[0], planes[2], planes[4]);
                corners[1] = Meet(planes[0], planes[3], planes[4]);
                corners[2] = Meet(planes[0], planes[3], planes[5]);
                corners[3] = Meet(planes[0], planes[2], planes[5]);
                corners[4] = Meet(planes[1], planes[2], planes[4]);
                corners[5] = Meet(planes[1], planes[3], planes[4]);
                corners[6] = Meet(planes[1], planes[3], planes[5]);
                corners[7] = Meet(planes[1], planes[2], planes[5]);
            }
        }

        static Vector3 Meet(Plane a, Plane b, Plane c)
        {
            Vector3 bc = Vector3.Cross(b.Normal, c.Normal);
            float den = Vector3.Dot(a.Normal, bc);
            return (-a.D * bc - b.D * Vector3.Cross(c.Normal, a.Normal) - c.D * Vector3.Cross(a.Normal, b.Normal)) / den;
        }

        public Vector3[] GetCorners() { return (Vector3[])corners.Clone(); }

        public bool Intersects(BoundingSphere sphere)
        {
            foreach (Plane p in planes)
                if (p.DotCoordinate(sphere.Center) > sphere.Radius) return false;
            return true;
        }

        public bool Intersects(BoundingBox box)
        {
            foreach (Plane p in planes)
            {
                // The box corner furthest inside along this plane's normal.
                Vector3 v = new Vector3(
                    p.Normal.X >= 0f ? box.Min.X : box.Max.X,
                    p.Normal.Y >= 0f ? box.Min.Y : box.Max.Y,
                    p.Normal.Z >= 0f ? box.Min.Z : box.Max.Z);
                if (p.DotCoordinate(v) > 0f) return false;
            }
            return true;
        }

        /// <summary>Distance along the ray to the frustum, 0 when it starts inside, null when it misses.</summary>
        public float? Intersects(Ray ray)
        {
            float tNear = 0f, tFar = float.MaxValue;
            foreach (Plane p in planes)
            {
                float den = Vector3.Dot(p.Normal, ray.Direction);
                float dist = p.DotCoordinate(ray.Position);
                if (Math.Abs(den) < 1e-8f)
                {
                    if (dist > 0f) return null;
                    continue;
                }
                float t = -dist / den;
                if (den < 0f) tNear = Math.Max(tNear, t);
                else tFar = Math.Min(tFar, t);
                if (tNear > tFar) return null;
            }
            return tNear;
        }

        public bool Equals(BoundingFrustum other) { return other != null && matrix == other.matrix; }
        public override bool Equals(object obj) { return Equals(obj as BoundingFrustum); }
        public override int GetHashCode() { return matrix.GetHashCode(); }
        public override string ToString() { return string.Format("{{Matrix:{0}}}", matrix); }
    }
}
