/*
 * Describes an editor handle as a center plus a size. It is drawn and hit-tested either as a
 * sphere or as a flat rectangle, depending on DrawAsSphere. The extension methods send ray and
 * frustum picking to the matching bounding shape.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;

namespace Yargis.Components
{
    /// <summary>
    /// When DrawAsSphere is set, Size.X is the sphere radius; otherwise Size holds the rectangle's
    /// full width and height.
    /// </summary>
    public struct SelectionPoint
    {
        public Vector3 Center;
        public Vector2 Size;
        public bool DrawAsSphere, DoNotGridAlign;
        public SelectionPoint(Vector3 _center, Vector2 _size, bool _drawAsSphere, bool _doNotGridAlign)
        {
            Center = _center;
            Size = _size;
            DrawAsSphere = _drawAsSphere;
            DoNotGridAlign = _doNotGridAlign;
        }
        public BoundingSphere ToBoundingSphere()
        {
            if (Size.X < 0) throw new ArgumentOutOfRangeException("Size (Negative)");
            return new BoundingSphere(Center, Size.X);
        }
        public BoundingBox ToBoundingBox()
        {
            if (Size.X < 0 || Size.Y < 0) throw new ArgumentOutOfRangeException("Size (Negative)");
            // Extends half the size to each side with no Z thickness, so the box lies flat at
            // Center.Z.
            Vector3 min = (Center - ((new Vector3(Size, 0) / 2)));
            Vector3 max = (Center + ((new Vector3(Size, 0) / 2)));
            return new BoundingBox(min, max);
        }
        public void Draw(Camera cam, Color color)
        {
            const int MIN_DIVS = 10;
            if (DrawAsSphere)
            {
                // Sphere detail grows with the radius but is divided down for large spheres.
                // Radius 500 gives 27 divisions, radius 3600 gives 200/3 = 66, and radius 100
                // gives 5, which is raised to the minimum of 10.
                int mult = (int)(Size.X / 1000);
                int divisions = (int)(Size.X / 18);
                if (mult != 0)
                    divisions /= mult;
                if (divisions < MIN_DIVS) divisions = MIN_DIVS;
                Matrix world = Matrix.CreateTranslation(Center);
                Draw3D.Sphere(color, divisions, divisions, Size.X, world, cam.View, cam.Projection, true);
            }
            else
            {
                Draw3D.DrawRectangle3D(cam, Global.Game.GraphicsDevice, color, new Vector3(Center.X - Size.X / 2, Center.Y - Size.Y / 2, Center.Z), new Vector3(Center.X + Size.X / 2, Center.Y + Size.Y / 2, Center.Z));
            }
        }
    }

    public static class SelectionPointExt
    {
        public static float? Intersects(this Ray r, SelectionPoint p)
        {
            // Negative sizes throw from the shape conversion rather than returning a miss.
            if (p.DrawAsSphere)
                return r.Intersects(p.ToBoundingSphere());
            else
                return r.Intersects(p.ToBoundingBox());
        }
        public static bool Intersects(this BoundingFrustum f, SelectionPoint p)
        {
            if (p.DrawAsSphere)
                return f.Intersects(p.ToBoundingSphere());
            else
                return f.Intersects(p.ToBoundingBox());
        }
    }
}
