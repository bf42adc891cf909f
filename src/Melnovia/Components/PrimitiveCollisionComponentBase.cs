/*
 * Base for collision components whose shape is a BoundingPrimitive held in Volume, which
 * subclasses build in GetVolumeFromSource. Volume acts as a cache: it is cleared when the owner
 * changes, rebuilt whenever a test or property finds it null, and rebuilt by ApplyScale.
 * Intersects dispatches on the other component's type to sphere, box and ray tests. The sphere
 * test keeps its result in IntersetionTag so IntersectionNormal can report the touched face.
 */
using Microsoft.Xna.Framework;
using System.ComponentModel;
using System.Runtime.Serialization;
using XEL;
using Yargis;
using Yargis.Components;

namespace Melnovia.Components
{
    [EditorForceUpdate]
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Collision, FriendlyName = "Custom Collision Volume", Description = "Defines an bounding volume made from custom geometry.")]
    public abstract class PrimitiveCollisionComponentBase : CollisionComponent, IReflectableCollision
    {
        #region Members

        [IgnoreDataMember]
        public BoundingPrimitive Volume;

        [IgnoreDataMember]
        protected RayIntersectInfo IntersetionTag;

        protected PrimitiveCollisionComponentBase()
            : base(CompNames.SPHERE)
        {
        }

        protected PrimitiveCollisionComponentBase(string name)
            : base(name)
        {
        }

        protected PrimitiveCollisionComponentBase(PrimitiveCollisionComponentBase toCopy) : base(toCopy) 
        {
            this.Volume = null;
            this.IntersetionTag = toCopy.IntersetionTag;
        }
        #endregion

        /// <summary>
        /// While GetVolumeFromSource produces no volume, reading gives null and writing fails.
        /// </summary>
        [IgnoreDataMember]
        [Description("This shows the vertices this collision component will use.")]
        [ReadOnly(true)]
        public Vector3[] Vertices
        {
            get
            {
                if (Volume == null)
                    GetVolumeFromSource();
                return Volume != null ? Volume.Vertices : null;
            }
            set
            {
                if (Volume == null)
                    GetVolumeFromSource(); 

                Volume.Vertices = value;
            }
        }

        [Browsable(false)]
        [IgnoreDataMember]
        public Vector3? IntersectionNormal
        {
            get
            {
                // Only the sphere test sets the tag, so this is the normal of the face found by
                // the last sphere test.
                if (IntersetionTag != null)
                    return IntersetionTag.Face.Normal;
                else
                    return null;
            }
        }

        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
            // Clearing the cache makes the next access rebuild the volume for the new owner's
            // transform.
            Volume = null;
        }

        public override void Update()
        {
            if (NeedsRegister)
            {
                GetVolumeFromSource();
                NeedsRegister = true;
            }

            base.Update();
        }

        public override bool ShouldCull(BoundingFrustum frustum)
        {
            BoundingPrimitive cachedVolume = GetCachedVolume();
            // A component with no volume is never culled; otherwise it is culled when its volume
            // lies wholly outside the frustum.
            return cachedVolume != null && !cachedVolume.Intersects(frustum);
        }

        /// <summary>Determines if the volume of this component and the param intersect</summary>
        /// <returns>The intersection distance if they intersect, otherwise null</returns>
        public override float? Intersects(CollisionComponent col)
        {
            // Types other than sphere, box and ray, or a volume that still cannot be built, give
            // null.
            if (Volume == null) 
                Volume = GetVolumeFromSource();
            if (Volume != null)
            {
                if (col is SphereCollisionComponent)
                    return Intersects(col as SphereCollisionComponent);
                if (col is BoxCollisionComponent)
                    return Intersects(col as BoxCollisionComponent);
                if (col is RayCollisionComponent)
                    return Intersects(col as RayCollisionComponent);
            }

            return null;
        }

        public float? Intersects(SphereCollisionComponent sphere)
        {
            // The sphere's velocity is passed along, or zero when it has no world.
            RayIntersectInfo sphereTest = Volume.Intersects(sphere.Sphere, sphere.World.HasValue ? sphere.World.Value.Velocity : Vector3.Zero);
            IntersetionTag = sphereTest;//the tag is non-null if the sphere touches the primitive

            if (sphereTest != null)
            {
                //if the point is less than the radius away from the sphere center, we have a hit
                //otherwise, if the distance to the point is within the distance travelled this frame, the path went through the primitive
                if (sphereTest.Distance <= sphere.Radius)
                    return sphereTest.Distance;
                else
                {
                    // Squared lengths are compared. With speed 10 and a frame time of 0.016, the
                    // sphere travels 0.16, whose square is 0.0256, so a contact point 0.1 from the
                    // center (0.01 squared) counts as a hit.
                    Vector3 direction = sphere.World.Value.Location - sphereTest.Point;
                    if (direction.LengthSquared() <= sphere.World.Value.Velocity.LengthSquared() * (Xel.DeltaTime * Xel.DeltaTime))
                        return sphereTest.Distance;
                }
            }
            return null;
        }

        public float? Intersects(BoxCollisionComponent box)
        {
            return Volume.Intersects(box.Box);
        }

        public float? Intersects(RayCollisionComponent ray)
        {
            RayIntersectInfo rayTest = Volume.Intersects(ray.Ray);
            if (rayTest != null)
            {
                return rayTest.Distance;
            }
            return null;
        }

        public BoundingPrimitive GetCachedVolume()
        {
            // Returns the cached Volume, or the freshly built one when the cache was empty.
            if (Volume == null)
                return GetVolumeFromSource();
            else
                return Volume;
        }

        public override void ApplyScale(float scaleFactor)
        {
            base.ApplyScale(scaleFactor);
            // Scaling changes the world transform, so the volume is rebuilt from the source.
            GetVolumeFromSource();
        }

        /// <summary>
        /// Callers such as Vertices and Update use only the side effect, so an implementation must
        /// assign Volume as well as return it, as PrimitiveCollisionComponent does.
        /// </summary>
        protected abstract BoundingPrimitive GetVolumeFromSource();
    }
}
