using Microsoft.Xna.Framework;
using System.Runtime.Serialization;
using XEL;
using Yargis;
using Yargis.Components;

namespace Melnovia.Components
{
    /// <summary>Defines a collision componet representing a ray</summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Collision, FriendlyName = "Ray", Description = "Defines a ray based collision bound.")]
    public class RayCollisionComponent : CollisionComponent
    {
        #region Members

        /// <summary>
        /// Collision bound given by a ray from World's location along Direction, limited to hits
        /// closer than MaxDist.
        /// </summary>
        private Vector3 _direction;

        /// <summary>
        /// Intersection distances are never negative, so with the default of 0 every hit is
        /// rejected until MaxDist is set.
        /// </summary>
        float _MaxDist = 0;

        #endregion

        public RayCollisionComponent()
        {
        }

        public RayCollisionComponent(RayCollisionComponent toCopy)
            : base(toCopy)
        {
            this.Direction = toCopy.Direction;
            this.MaxDist = toCopy.MaxDist;
        }

        /// <summary>Gets/Sets the direction of the ray</summary>
        public virtual Vector3 Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        /// <summary>Gets/Sets the max distance of the ray</summary>
        public float MaxDist
        {
            get { return this._MaxDist; }
            set { this._MaxDist = value; }
        }

        /// <summary>Gets/Sets the world location of the ray</summary>
        [IgnoreDataMember]
        [System.ComponentModel.Browsable(false)]
        public virtual Vector3 Position
        {
            // Without a World the position reads as zero and assignments are ignored.
            get { if (World.HasValue)return World.Value.Location; return Vector3.Zero; }
            set { if (World.HasValue) this.World.Value.Location = value; }
        }

        [IgnoreDataMember]
        public Ray Ray
        {
            get { return new Ray(Position, Direction); }
            set
            {
                Position = value.Position;
                Direction = value.Direction;
            }
        }

        /// <summary>Checks for intersection with a supported type</summary>
		/// <returns>Null if no valid type, is the collision between the ray and shape</returns>
        public override float? Intersects(CollisionComponent col)
        {
            // GridAreaBoxCollisionComponent is checked before BoxCollisionComponent, so a
            // component matching both takes the grid-area path. Any other type returns null.
            if (col is SphereCollisionComponent)
                return Intersects(col as SphereCollisionComponent);
            if (col is GridAreaBoxCollisionComponent)
                return Intersects(col as GridAreaBoxCollisionComponent);
            if (col is BoxCollisionComponent)
                return Intersects(col as BoxCollisionComponent);

            return null;
        }

		/// <summary>Gets the intersection between a ray and sphere</summary>
		/// <returns>Null if no intersection, otherwise a value indicating distance where the ray hits shape</returns>
        public float? Intersects(SphereCollisionComponent sphere)
        {
            var val = this.Ray.Intersects(sphere.Sphere);
            if (!val.HasValue)
                return null;
            // A hit exactly at MaxDist is excluded.
            if (val.Value >= this.MaxDist)
                return null;
            return val.Value;
        }

        /// <summary>Gets the intersection between a ray and a box</summary>
        /// <returns>Null if no intersection, otherwise a value indicating distance where the ray hits shape</returns>
        public float? Intersects(BoxCollisionComponent box)
        {
            var val = this.Ray.Intersects(box.Box);
            if (!val.HasValue)
                return null;
            if (val.Value >= this.MaxDist)
                return null;
            return val.Value;
        }

        /// <summary>Gets the intersection between a ray and a prism</summary>
        /// <returns>Null if no intersection, otherwise a value indicating distance where the ray hits shape</returns>
        public float? Intersects(GridAreaBoxCollisionComponent box)
        {
            var bounds = new BoundingBox(box.Box.Min, box.Box.Max);
            // The Z bounds are swapped on a local copy, so the component's own box is left
            // unchanged.
            var tmp = bounds.Min.Z;
            bounds.Min.Z = bounds.Max.Z;
            bounds.Max.Z = tmp;
            var val = this.Ray.Intersects(bounds);
            if (!val.HasValue)
                return null;
            if (val.Value >= this.MaxDist)
                return null;
            return val.Value;
        }

        /// <summary>Creates a copy of this component.</summary>
        /// <remarks>Used infrequently, usually when multiple entities need seperate, similar components</remarks>
        public override IEntityComponent Copy()
        {
            return new RayCollisionComponent(this);
        }
    }
}
