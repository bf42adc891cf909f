/*
 * Models an axis-aligned collision rectangle. Its center is the owner's world location, and Width
 * and Height are its full extents on X and Y. The general Intersects checks the other component's
 * concrete type and calls a matching pair test. Each pair test compares only X and Y, returns
 * float.MaxValue for a hit instead of a distance, and returns null for a miss. Culling and the
 * editor handle use the same center and size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using XEL;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Yargis.Components
{
    /// <summary>
    /// This component defines a Rectangle based collision.
    /// </summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Collision, FriendlyName = "Rectangle", Description = "Defines a 2D, rectangle based, collision bound.")]
    public class RectangleCollisionComponent : CollisionComponent, IEditorSelectable
    {
        public RectangleCollisionComponent()
            : base(CompNames.BOX)
        { }

        public RectangleCollisionComponent(RectangleCollisionComponent toCopy)
            : base(toCopy)
        {
            // Copies the size on top of whatever the base copy constructor carries over.
            Width = toCopy.Width;
            Height = toCopy.Height;
        }

        public RectangleCollisionComponent(float w, float h)
            : this()
        {
            Width = w;
            Height = h;
        }
        #region Properties
        [Category("Collision"), Description("Width of the collision rectangle")]
        public float Width { get; set; }
        [Category("Collision"), Description("Height of the collision rectangle")]
        public float Height { get; set; }
        [IgnoreDataMember, Browsable(false)]
        public Vector3 Center
        {
            get
            {
                // Without a world component the rectangle sits at the origin, so every pair test
                // then measures against (0,0).
                if (!World.HasValue) return Vector3.Zero;
                return World.Value.Location;
            }
            set
            {
                // The assignment is dropped silently when no world component is attached.
                if (World.HasValue)
                    World.Value.Location = value;
            }
        }
        #endregion

        #region CollisionComponent Implementation

        public override bool ShouldCull(BoundingFrustum frustum)
        {
            // Culls exactly when the flat Z=0 box built by the frustum overload misses the
            // frustum.
            return !Intersects(frustum).HasValue;
        }

        public override float? Intersects(CollisionComponent col)
        {
            if (col is SphereCollisionComponent)
                return Intersects(col as SphereCollisionComponent);
            if (col is BoxCollisionComponent)
                return Intersects(col as BoxCollisionComponent);
            if (col is RectangleCollisionComponent)
                return Intersects(col as RectangleCollisionComponent);
            // Any other collision type is reported as no collision.
            return null;
        }

        #region Checked Pairs
        public float? Intersects(SphereCollisionComponent sphere)
        {
            // Each axis is compared separately, which treats the sphere as a square reaching
            // Radius from its center on X and Y.
            if (Math.Abs(Center.X - sphere.Center.X) > Width / 2f + sphere.Radius) return null;
            if (Math.Abs(Center.Y - sphere.Center.Y) > Height / 2f + sphere.Radius) return null;
            return float.MaxValue;
        }
        public float? Intersects(BoxCollisionComponent box)
        {
            BoundingBox bbox = box.Box;
            // Separating-axis test on X, then on Y. Any side where the rectangle lies entirely
            // beyond the box rejects the pair, and the box's Z extents are ignored. The
            // comparisons are strict, so touching edges count as a hit.
            if (this.Center.X + (Width / 2f) < bbox.Min.X) return null;
            if (this.Center.X - (Width / 2f) > bbox.Max.X) return null;
            if (this.Center.Y + (Height / 2f) < bbox.Min.Y) return null;
            if (this.Center.Y - (Height / 2f) > bbox.Max.Y) return null;
            return float.MaxValue;
        }
        public float? Intersects(RectangleCollisionComponent rect)
        {
            // Rectangles overlap when the center distance on an axis is at most the sum of the
            // half sizes. E.g. centers 10 apart with widths 8 and 12 give 4+6=10, which is not
            // greater, so touching rectangles count as colliding.
            if (Math.Abs(Center.X - rect.Center.X) > Width / 2f + rect.Width / 2f) return null;
            if (Math.Abs(Center.Y - rect.Center.Y) > Height / 2f + rect.Height / 2f) return null;
            return float.MaxValue;
        }

        #endregion

        public float? Intersects(BoundingFrustum frustum)
        {
            // The box is built at Z=0 whatever Center.Z is, so only the X/Y footprint on that
            // plane is tested against the frustum.
            Vector3 min = new Vector3(Center.X - Width / 2f, Center.Y - Height / 2f, 0);
            Vector3 max = new Vector3(Center.X + Width / 2f, Center.Y + Height / 2f, 0);
            BoundingBox asBox = new BoundingBox(min, max);

            if (!frustum.Intersects(asBox)) return null;
            return float.MaxValue;
        }

        #endregion

        #region IEntityComponent Implementation
        public override IEntityComponent Copy()
        {
            return new RectangleCollisionComponent(this);
        }

        #region IEditorSelectable Implementation
        public List<SelectionPoint> GetSelectionPoints()
        {
            List<SelectionPoint> pts = new List<SelectionPoint>();
            // Size holds the full width and height, matching how SelectionPoint.ToBoundingBox
            // halves it. The two false flags mean it is drawn as a rectangle and snapped to the
            // grid.
            pts.Add(new SelectionPoint(Center, new Vector2(Width, Height), false, false));
            return pts;
        }

        public void SetSelectionPoint(ref int which, Vector3 where)
        {
            // Only one handle exists, index 0; any other index throws.
            if (which != 0)
                throw new ArgumentOutOfRangeException("which", Strings.BIGERROR);
            Center = where;
        }
        #endregion
        #endregion

        public override void ApplyScale(float scaleFactor)
        {
            base.ApplyScale(scaleFactor);

            // The absolute value keeps the size non-negative when a mirroring negative factor is
            // applied.
            Width *= Math.Abs(scaleFactor);
            Height *= Math.Abs(scaleFactor);
        }
    }
}
