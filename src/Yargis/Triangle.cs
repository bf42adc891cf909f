using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;

namespace Yargis
{
    /// <summary>
    /// Represents a triangle in 3-D space.
    /// </summary>
    public struct Triangle
    {
        #region Constructors

        /// <summary>
        /// Constructs a Triangle.
        /// </summary>
        /// <param name="p0">First vertex in the Triangle.</param>
        /// <param name="p1">Second vertex in the Triangle.</param>
        /// <param name="p2">Third vertex in the Triangle.</param>
        public Triangle(Vector3 p0, Vector3 p1, Vector3 p2)
        {
            P0 = p0;
            P1 = p1;
            P2 = p2;
            // The array holds copies of the vertices; changing P0..P2 later does not update
            // Vertices, Center or Plane.
            Vertices = new Vector3[]
            {
                P0, P1, P2
            };

            // The centroid is always inside the triangle, so it serves as the reference point for
            // the side tests.
            Center = (P0 + P1 + P2) / 3f;
            // For three points on one line the plane has no proper normal, and the containment
            // tests cannot be relied on.
            Plane = new Plane(P0, P1, P2);
        }

        #endregion

        #region Fields

        /// <summary>
        /// First vertex in the Triangle.
        /// </summary>
        public Vector3 P0;
        /// <summary>
        /// Second vertex in the Triangle.
        /// </summary>
        public Vector3 P1;
        /// <summary>
        /// Third vertex in the Triangle.
        /// </summary>
        public Vector3 P2;
        /// <summary>
        /// Array of the Triangle's vertices.
        /// </summary>
        public Vector3[] Vertices;

        /// <summary>
        /// The center of the Triangle.
        /// </summary>
        public Vector3 Center;
        /// <summary>
        /// The plane that describes this Triangle.
        /// </summary>
        public Plane Plane;

        #endregion

        #region Properties
                
        /// <summary>
        /// Gets the Triangle's normal.
        /// </summary>
        public Vector3 Normal
        { get { return Plane.Normal; } }

        #endregion

        #region Methods

        /// <summary>
        /// Since the SameSide function is called so many times, using inlined variables helps performance times.
        /// </summary>
        public bool ContainsInlined(ref Vector3 point)
        {
            // Same test as Contains with the cross and dot products written out: for each edge,
            // the point and the centroid must lie on the same side.
            Vector3 leg = P1 - P0;
            Vector3 toPoint = point - P0;
            Vector3 toCenter = Center - P0;
            float dot1 = (leg.Y * toPoint.Z - leg.Z * toPoint.Y) * (leg.Y * toCenter.Z - leg.Z * toCenter.Y) + (leg.Z * toPoint.X - leg.X * toPoint.Z) * (leg.Z * toCenter.X - leg.X * toCenter.Z) + (leg.X * toPoint.Y - leg.Y * toPoint.X) * (leg.X * toCenter.Y - leg.Y * toCenter.X);
            // A result of exactly zero (point on the edge line) counts as inside.
            if (dot1 < 0.0)
                return false;

            leg = P2 - P1;
            toPoint = point - P1;
            toCenter = Center - P1;

            float dot2 = (leg.Y * toPoint.Z - leg.Z * toPoint.Y) * (leg.Y * toCenter.Z - leg.Z * toCenter.Y) + (leg.Z * toPoint.X - leg.X * toPoint.Z) * (leg.Z * toCenter.X - leg.X * toCenter.Z) + (leg.X * toPoint.Y - leg.Y * toPoint.X) * (leg.X * toCenter.Y - leg.Y * toCenter.X);
            if (dot2 < 0.0)
                return false;

            leg = P0 - P2;
            toPoint = point - P2;
            toCenter = Center - P2;

            float dot3 = (leg.Y * toPoint.Z - leg.Z * toPoint.Y) * (leg.Y * toCenter.Z - leg.Z * toCenter.Y) + (leg.Z * toPoint.X - leg.X * toPoint.Z) * (leg.Z * toCenter.X - leg.X * toCenter.Z) + (leg.X * toPoint.Y - leg.Y * toPoint.X) * (leg.X * toCenter.Y - leg.Y * toCenter.X);
            if (dot3 < 0.0)
                return false;

            return true;
        }

        /// <summary>
        /// Determines if a point in 3D space is contained within this triangle.
        /// </summary>
        /// <param name="point">Point in 3-D space to test.</param>
        /// <returns>True if the point is in the Triangle, false otherwise.</returns>
        public bool Contains(ref Vector3 point)
        {
            return SameSide(ref P0, ref P1, ref point) &&
                    SameSide(ref P1, ref P2, ref point) &&
                    SameSide(ref P2, ref P0, ref point);
        }
        /// <summary>
        /// True when c and Center lie on the same side of the line a-b, judged by whether their
        /// cross products point the same way.
        /// </summary>
        private bool SameSide(ref Vector3 a, ref Vector3 b, ref Vector3 c)
        {
            Vector3 normalA = Vector3.Cross((b - a), (c - a));
            Vector3 normalB = Vector3.Cross((b - a), (Center - a));
            if (Vector3.Dot(normalA, normalB) < 0f)
                return false;
            else
                return true;
        }

        /// <summary>
        /// If the given ray intersects this Triangle, gets the intersect point.
        /// </summary>
        /// <param name="ray">The ray to test.</param>
        /// <returns>Intersection information, if an intersection takes place. Null if no intersection occurs.</returns>
        public RayIntersectInfo Intersects(ref Ray ray)
        {
            RayIntersectInfo info = null;

            // Null when the ray runs parallel to the plane or the plane is behind the ray's
            // origin.
            float? intersect = ray.Intersects(Plane);
            if (intersect.HasValue)
            {
                // The point where the ray meets the plane; the hit counts only if that point lies
                // inside the triangle.
                Vector3 source = ray.Position + (ray.Direction * intersect.Value);
                bool contained = ContainsInlined(ref source);
                if (contained)
                    info = new RayIntersectInfo(ray, this, source, intersect.Value);
            }
            return info;
        }

        /// <summary>
        /// Useful for debugging.
        /// </summary>
        /// <remarks>
        /// Draws the Triangle in the XNA viewport.
        /// </remarks>
        /// <param name="color">Color to draw.</param>
        /// <param name="device">Graphics device to use.</param>
        /// <param name="world">World to use.</param>
        /// <param name="view">Camera view to use.</param>
        /// <param name="projection">3D to 2D conversion matrix to use.</param>
        public void Draw(Color color, GraphicsDevice device, Matrix world, Matrix view, Matrix projection)
        {
            int count = 3;
            VertexPositionColor[] triangles = new VertexPositionColor[3];
            for (int i = 0; i < count; i++)
            {
                triangles[i] = new VertexPositionColor(Vertices[i], color);
            }

            BasicEffect basic = Xel.Graphics.BasicEffect;
            basic.World = world;
            basic.View = view;
            basic.Projection = projection;
            basic.VertexColorEnabled = true;
            basic.TextureEnabled = false;
            // Alpha comes from the color's byte alpha, 0-255 mapped to 0-1; for example 128 gives
            // about 0.5.
            basic.Alpha = color.A / 255f;

            RasterizerState state;
            state = new RasterizerState();
            // Culling is off so the triangle shows whichever way it faces. The device keeps this
            // rasterizer state after the draw.
            state.CullMode = CullMode.None;
            device.RasterizerState = state;

            for (int p = 0; p < basic.CurrentTechnique.Passes.Count; p++)
            {
                basic.CurrentTechnique.Passes[p].Apply();

                device.DrawUserPrimitives<VertexPositionColor>(
                    PrimitiveType.TriangleList,
                    triangles, 0, 1);
            }
        }

        #endregion
    }
}
