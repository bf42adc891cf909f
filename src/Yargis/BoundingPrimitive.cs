/*
 * Represents a collision shape as a flat vertex list in which each consecutive group of three
 * points forms one triangle. The Triangles array is built from Vertices eagerly when Vertices is
 * assigned, or lazily on first read otherwise, and every intersection test walks it. Ray and
 * sphere queries return the nearest triangle hit as a RayIntersectInfo. The frustum and box
 * queries test triangle edges as line segments and stop at the first one that touches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using XEL;
using Yargis.Components;
using Melnovia.Components;

namespace Yargis
{
    public class BoundingPrimitive
    {
        private Triangle[] triangles;
        Vector3[] vertices;
        public Triangle[] Triangles
        {
            // Stays cached until Vertices is reassigned; editing the vertex array in place does
            // not rebuild it.
            get { if(triangles==null) triangles = GetFaces(); return triangles; }
        }
        public Vector3[] Vertices
        {
            // If nothing was assigned, three zero vectors are supplied, which make one degenerate
            // triangle.
            get { if(vertices==null) vertices = new Vector3[3]; return vertices; }
            set {vertices=value;triangles=GetFaces();}
        }

        public BoundingPrimitive(params Vector3[] verts)
        {
            Vertices = verts;
        }

        public BoundingPrimitive(List<Vector3> verts)
        {
            Vertices = verts.ToArray();
        }

        /// <summary>
        /// Builds 36 vertices from the eight corners GetCorners returns (near plane 0–3, far plane
        /// 4–7): two triangles for each of the frustum's six faces.
        /// </summary>
        public BoundingPrimitive(BoundingFrustum frustum)
        {
            List<Vector3> verts = new List<Vector3>();
            var corners = frustum.GetCorners();
            verts.Add(corners[0]);verts.Add(corners[1]);verts.Add(corners[3]);
            verts.Add(corners[1]);verts.Add(corners[2]);verts.Add(corners[3]);
            verts.Add(corners[0]);verts.Add(corners[1]);verts.Add(corners[4]);
            verts.Add(corners[1]);verts.Add(corners[4]);verts.Add(corners[5]);
            verts.Add(corners[1]);verts.Add(corners[2]);verts.Add(corners[5]);
            verts.Add(corners[2]);verts.Add(corners[5]);verts.Add(corners[6]);
            verts.Add(corners[2]);verts.Add(corners[3]);verts.Add(corners[6]);
            verts.Add(corners[3]);verts.Add(corners[6]);verts.Add(corners[7]);
            verts.Add(corners[0]);verts.Add(corners[3]);verts.Add(corners[4]);
            verts.Add(corners[3]);verts.Add(corners[4]);verts.Add(corners[7]);
            verts.Add(corners[4]);verts.Add(corners[5]);verts.Add(corners[6]);
            verts.Add(corners[4]);verts.Add(corners[6]);verts.Add(corners[7]);
            Vertices = verts.ToArray();
  
        }

        public BoundingPrimitive(Primitive3D graphicalPrimitive)
            : this(graphicalPrimitive.Points)
        {
           
        }

        public RayIntersectInfo Intersects(Ray ray)
        {
            return Intersects(ref ray);
        }

        /// <summary>
        /// Tests every triangle and keeps the closest hit by distance. Returns null when no
        /// triangle is struck.
        /// </summary>
        public RayIntersectInfo Intersects(ref Ray ray)
        {
            RayIntersectInfo info = null;
            Triangle? hit = null;
            float dist = float.MaxValue;
            Vector3 point = Vector3.Zero;
            for (int i = 0; i < Triangles.Length; i++)
            {
                var triangleHit = Triangles[i].Intersects(ref ray);
                if (triangleHit != null && triangleHit.Distance < dist)
                {
                    dist = triangleHit.Distance;
                    hit = triangleHit.Face;
                    point = triangleHit.Point;
                }
            }
            // dist only drops below MaxValue once a hit has been recorded, so hit.Value is set
            // whenever this branch runs.
            if (dist < float.MaxValue)
                info = new RayIntersectInfo(ray, hit.Value, point, dist);
            return info;
        }

        public bool Intersects(BoundingFrustum frustum)
        {
            Triangle[] tris = Triangles;
            for (int i = 0; i < tris.Length; i++)
            {
                Vector3 P0 = tris[i].P0, P1 = tris[i].P1, P2 = tris[i].P2;
                float distP01, distP12, distP02;
                // Each edge becomes a ray from its start vertex, and the out value is the edge
                // length. A frustum hit counts only when it lies within that length, so each ray
                // acts as a segment, and the test covers edges rather than the triangle interior.
                Ray P0P1 = new Ray(P0, (P1 - P0).NormalizeSafelyAndLength(out distP01));
                Ray P1P2 = new Ray(P1, (P2 - P1).NormalizeSafelyAndLength(out distP12));
                Ray P0P2 = new Ray(P0, (P2 - P0).NormalizeSafelyAndLength(out distP02));
                float? hitDistance;
                hitDistance = frustum.Intersects(P0P1);
                if (hitDistance.HasValue && hitDistance.Value <= distP01)
                {
                    return true;
                }
                hitDistance = frustum.Intersects(P1P2);
                if (hitDistance.HasValue && hitDistance.Value <= distP12)
                {
                    return true;
                }
                hitDistance = frustum.Intersects(P0P2);
                if (hitDistance.HasValue && hitDistance.Value <= distP02)
                {
                    return true;
                }
            }
            return false;
        }

        public RayIntersectInfo Intersects(BoundingSphere sphere, Vector3 direction)
        {
            return Intersects(ref sphere, ref direction);
        }

        public RayIntersectInfo Intersects(ref BoundingSphere sphere, ref Vector3 direction)
        {
            // Only the sphere centre is cast along direction; the radius plays no part in the
            // test.
            Ray ray = new Ray(sphere.Center, Vector3.Normalize(direction));
            return Intersects(ref ray);
        }

        /// <summary>
        /// Returns the distance along the first edge found to touch the box, measured from that
        /// edge's start vertex, which is not necessarily the nearest hit over all triangles.
        /// Returns null when no edge reaches the box.
        /// </summary>
        public float? Intersects(BoundingBox box)
        {
            Triangle[] tris = Triangles;
            for (int i = 0; i < tris.Length; i++)
            {
                Vector3 P0 = tris[i].P0, P1 = tris[i].P1, P2 = tris[i].P2;
                float distP01, distP12, distP02;
                Ray P0P1 = new Ray(P0, (P1 - P0).NormalizeSafelyAndLength(out distP01));
                Ray P1P2 = new Ray(P1, (P2 - P1).NormalizeSafelyAndLength(out distP12));
                Ray P0P2 = new Ray(P0, (P2 - P0).NormalizeSafelyAndLength(out distP02));
                float? hitDistance;
                hitDistance = box.Intersects(P0P1);
                if (hitDistance.HasValue && hitDistance.Value <= distP01)
                {
                    return hitDistance.Value;
                }
                hitDistance = box.Intersects(P1P2);
                if (hitDistance.HasValue && hitDistance.Value <= distP12)
                {
                    return hitDistance.Value;
                }
                hitDistance = box.Intersects(P0P2);
                if (hitDistance.HasValue && hitDistance.Value <= distP02)
                {
                    return hitDistance.Value;
                }
            }
            return null;
        }

        public Triangle[] GetFaces()
        {
            Triangle[] triangles = null;
            // Vertices.Length must be a multiple of three; for example, the 36 frustum vertices
            // give 12 triangles.
            triangles = new Triangle[Vertices.Length / 3];
            for (int i = 0; i < Vertices.Length; i += 3)
            {
                triangles[i / 3] = new Triangle(Vertices[i], Vertices[i + 1], Vertices[i + 2]);
            }
            return triangles;
        }
    }
}
