#region Using Statements

using System.ComponentModel;
using System.Runtime.Serialization;
using XEL;
using Microsoft.Xna.Framework;
using Melnovia.Components;

#endregion

namespace Yargis.Components
{
    /// <summary>
    /// Collision detection using an axis-aligned bounding box.
    /// </summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Collision,
        FriendlyName = "Box",
        Description = "Defines an axis-aligned bounding box for collisions.")]
    public class BoxCollisionComponent : CollisionComponent
    {
        #region Variables

        /// <summary>
        /// Size of the box.
        /// </summary>
        protected Vector3 size;

        #endregion

        #region Constructors

        /// <summary>
        /// Called only when the entity is instantiated. Useful for initializing defaults.
        /// </summary>
        public BoxCollisionComponent()
            : base(CompNames.BOX)
        { }

        /// <summary>
        /// Called when the entity's Copy() method is invoked.
        /// </summary>
        /// <param name="toCopy"></param>
        public BoxCollisionComponent(BoxCollisionComponent toCopy)
            : base(toCopy)
        {
            Size = toCopy.Size;
        }

        #endregion

        #region Properties

        public Vector3 Size
        {
            get { return size; }
            set { size = value; }
        }

        /// <summary>
        /// Without a World the center reads as the origin and writes are dropped.
        /// </summary>
        [Browsable(false)]
        [IgnoreDataMember]
        public virtual Vector3 Center
        {
            get { return World.HasValue ? World.Value.Location : Vector3.Zero; }
            set { if (World.HasValue) World.Value.Location = value; }
        }

        [IgnoreDataMember]
        [Browsable(false)]
        public BoundingBox Box
        {
            // Example: Center (10,0,0) and Size (4,2,2) give Min (8,-1,-1) and Max (12,1,1).
            get { return new BoundingBox(Center - Size / 2, Center + Size / 2); }
            set
            {
                // Setting Box moves the owner's World location, not just this component.
                Center = (value.Min + value.Max) / 2;
                Size = value.Max - value.Min;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the distance at which the given sphere intersects this box, or else
        /// null if the sphere doesn't intersect this box.
        /// </summary>
        /// <param name="sphere"></param>
        /// <returns></returns>
        public float? Intersects(SphereCollisionComponent sphere)
        {
            // Overlap returns float.MaxValue as a "hit" marker rather than a real distance;
            // otherwise the sphere's ray projection decides.
            if (Box.Intersects(sphere.Sphere))
                return float.MaxValue;

            return sphere.TryProjectRay(this);
        }

        /// <summary>
        /// Gets float.MaxValue if the given box intersects this box, or else
        /// null if the box doesn't intersect this box.
        /// </summary>
        /// <param name="box"></param>
        /// <returns></returns>
        public float? Intersects(BoxCollisionComponent box)
        {
            // Box overlap gives no distance, so any hit reports float.MaxValue.
            if (!(Box.Intersects(box.Box)))
                return null;

            return float.MaxValue;
        }

        /// <summary>
        /// Gets the minimum distance at which a ray intersects this box, or else
        /// null if the ray doesn't intersect this box.
        /// </summary>
        /// <param name="ray"></param>
        /// <returns></returns>
        public float? Intersects(RayCollisionComponent ray)
        {
            return ray.Intersects(this);
        }

        /// <summary>
        /// Creates a copy of this component that does not reference this component.
        /// </summary>
        /// <returns></returns>
        public override IEntityComponent Copy()
        {
            return new BoxCollisionComponent(this);
        }

        #endregion
    }
}
