using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using XEL;
using Melnovia.Components;

namespace Yargis.Components
{
    /// <summary>
    /// This component defines a sphere based collision.
    /// </summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Collision, FriendlyName = "Sphere", Description = "Defines a bounding sphere for collisions.")]
    public class SphereCollisionComponent : CollisionComponent, IEditorSelectable
    {
        public SphereCollisionComponent()
            : base(CompNames.SPHERE)
        {

        }

        public SphereCollisionComponent(SphereCollisionComponent toCopy)
            : base(toCopy)
        {
            Radius = toCopy.Radius;
            Offset = toCopy.Offset;
            Offset3D = toCopy.Offset3D;
        }

        public SphereCollisionComponent(float radius)
            : this()
        {
            Radius = radius;
        }
        #region Properties
        [Description("Radius of the collision sphere"), Category("Collision")]
        public float Radius { get; set; }
        [Description("3D location offset of the collision sphere"), Category("Collision")]
        public Vector3 Offset { get; set; }
        [Description("If false, the offset will not be adjusted on the Z axis."), Category("Collision")]
        public bool Offset3D { get; set; }
        [IgnoreDataMember, Browsable(false)]
        public Vector3 Center
        {
            get
            {
                if (World.HasValue)
                {
                    Vector3 transOff = Vector3.Transform(Offset, World.Value.Orientation);
                    if (!Offset3D) transOff.Z = 0;
                    return World.Value.Location + transOff;
                }
                return Vector3.Zero;
            }
            set
            {
                if (World.HasValue)
                    World.Value.Location = value;
            }
        }
        protected override Vector3 RegisterStartLocation
        {
            get
            {
                // Registration uses the position expected after this frame's movement.
                return Center + (World.Value.Velocity * Xel.DeltaTime);
            }
        }
        #endregion

        [IgnoreDataMember]
        private FixedRayCollisionComponent PropCaster = null;
        private BoundingSphere sphere;
        [IgnoreDataMember, Browsable(false)]
        public BoundingSphere Sphere
        {
            get
            {
                // The cached sphere is refreshed on every read so it follows the entity.
                sphere.Center = Center;
                sphere.Radius = Radius;
                return sphere;
            }
            set
            {
                Center = value.Center;
                Radius = value.Radius;
            }
        }

        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
            // Projectile Caster
            PropCaster = new FixedRayCollisionComponent() { Owner = this.Owner };
        }

        public override bool ShouldCull(BoundingFrustum frustum)
        {
            return !frustum.Intersects(Sphere);
        }

        /// <summary>
        /// Attempts to cast a ray based projectile and check it for intersections.
        /// </summary>
        public float? TryProjectRay(CollisionComponent col)
        {
            // A stationary sphere cannot sweep, so no ray test is made.
            if (World.Value.Velocity == Vector3.Zero)
                return null;
            // Setup ray.
            PropCaster.Position = World.Value.Location;
            // The ray spans one frame of travel.
            PropCaster.Direction = World.Value.Velocity * Xel.DeltaTime;
            return PropCaster.Intersects(col);
        }

        public override float? Intersects(CollisionComponent col)
        {
            if (col is SphereCollisionComponent)
                return Intersects(col as SphereCollisionComponent);
            if (col is BoxCollisionComponent)
                return Intersects(col as BoxCollisionComponent);
            if (col is RayCollisionComponent)
                return Intersects(col as RayCollisionComponent);
            if (col is RectangleCollisionComponent)
                return Intersects(col as RectangleCollisionComponent);
            // Other primitive shapes handle the test from their side.
            if (col is PrimitiveCollisionComponentBase)
                return col.Intersects(this);
            return null;
        }

        /// <summary>
        /// Checks if this collision object intersects another sphere.
        /// </summary>
        /// <param name="sphere"></param>
        /// <returns>The distance between the objects, otherwise nothing if no intersection is to be made.</returns>
        public float? Intersects(SphereCollisionComponent sphere)
        {
            // Account for velocity (projected).
            BoundingSphere projected = sphere.Sphere;
            // First test this sphere against the other sphere moved one frame ahead.
            projected.Center += sphere.World.Value.Velocity * Xel.DeltaTime;

            if (Sphere.Intersects(projected))
            {
                // The result is the center distance minus the other radius, which can be negative
                // when deeply overlapped.
                float dist = Vector3.Distance(Center, sphere.Center);
                dist -= projected.Radius;
                return dist;
            }

            // Account for velocity (projected).
            projected = this.sphere;
            projected.Center += World.Value.Velocity * Xel.DeltaTime;

            // The other side reads its cached field directly, so its center and radius are
            // whatever was last stored there, not necessarily its current values.
            if (projected.Intersects(sphere.sphere))
            {
                float dist = Vector3.Distance(Center, sphere.Center);
                dist -= sphere.Radius;
                return dist;
            }

            // Check normal projectile intersections.
            float? rayHit = sphere.TryProjectRay(this);
            if (rayHit != null)
                return rayHit;

            return TryProjectRay(sphere);
        }

        /// <summary>
        /// Checks if this collision object intersects another box.
        /// </summary>
        /// <param name="box"></param>
        /// <returns>The distance between the objects, otherwise nothing if no intersection is to be made.</returns>
        public float? Intersects(BoxCollisionComponent box)
        {
            // Account for velocity (projected).
            BoundingSphere projected = Sphere;
            projected.Center += World.Value.Velocity * Xel.DeltaTime;

            if (projected.Intersects(box.Box))
            {
                // Box hits report no distance, only float.MaxValue.
                return float.MaxValue;
            }

            // Check normal projectile intersections.
            return TryProjectRay(box);
        }

        /// <summary>
        /// Checks if this collision intersects a ray.
        /// </summary>
        /// <param name="ray"></param>
        /// <returns>The distance between the objects, otherwise nothing if no intersection is to be made.</returns>
        public float? Intersects(RayCollisionComponent ray)
        {
            return ray.Intersects(this);
        }

        /// <summary>
        /// Checks if this collision intersects a rectangle.
        /// </summary>
        /// <param name="rect"></param>
        /// <returns>The maximum float value on intersection, otherwise nothing if no intersection is to be made.</returns>
        public float? Intersects(RectangleCollisionComponent rect)
        {
            // The sphere is tested as a square of side twice the radius, and the sphere offset's Z
            // is ignored.
            if (Math.Abs(Center.X - rect.Center.X) > Radius + rect.Width / 2f) return null;
            if (Math.Abs(Center.Y - rect.Center.Y) > Radius + rect.Height / 2f) return null;
            return float.MaxValue;
        }

        #region IEntityComponent Implementation
        public override IEntityComponent Copy()
        {
            return new SphereCollisionComponent(this);
        }

        #region IEditorSelectable Implementation
        public List<SelectionPoint> GetSelectionPoints()
        {
            List<SelectionPoint> pts = new List<SelectionPoint>();
            // Both size components carry the radius, matching the sphere handle that reads Size.X
            // as the radius.
            pts.Add(new SelectionPoint(Sphere.Center, new Vector2(Sphere.Radius, Sphere.Radius), true, false));
            return pts;
        }

        public void SetSelectionPoint(ref int which, Vector3 where)
        {
            if (which != 0)
                throw new ArgumentOutOfRangeException("which", Strings.BIGERROR);
            // Moving the handle moves the entity's location itself, so the offset is not
            // subtracted and the sphere ends up shifted by its offset from the point picked.
            Center = where;
        }
        #endregion
        #endregion
    }
}
