/*
 * Builds a collision volume from the points of a Primitive3D found through a ComponentReferencer.
 * GetVolumeFromSource transforms those points by this component's world matrix, or by the identity
 * when there is no world. It stores the result in the base class's cached Volume, which the base
 * rebuilds on demand. The BoundingPrimitive and vertex-list constructors set Volume directly
 * instead of naming a source.
 */
using Microsoft.Xna.Framework;
using XEL;
using System.ComponentModel;
using System.Linq;
using Yargis;
using Yargis.Components;

namespace Melnovia.Components
{
    [EditorForceUpdate]
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Collision, FriendlyName = "Custom Collision Volume", Description = "Defines an bounding volume made from custom geometry.")]
    public class PrimitiveCollisionComponent : PrimitiveCollisionComponentBase
    {
        #region Fields

        private ComponentReferencer<Primitive3D> source;

        #endregion Fields

        #region Constructors

        public PrimitiveCollisionComponent()
            : base(CompNames.SPHERE)
        {
        }

        public PrimitiveCollisionComponent(string name)
            : base(name)
        {
        }

        public PrimitiveCollisionComponent(Primitive3D volume)
            : this()
        {
            // The source is set first so the volume can be built from it right away.
            SetSource(volume);
            this.Volume = GetVolumeFromSource();
        }

        public PrimitiveCollisionComponent(BoundingPrimitive volume)
            : this()
        {
            Volume = volume;
        }

        public PrimitiveCollisionComponent(System.Collections.Generic.IEnumerable<Vector3> verts)
            : this()
        {
            Volume = new BoundingPrimitive(verts.ToArray());
        }

        public PrimitiveCollisionComponent(PrimitiveCollisionComponent toCopy)
            : base(toCopy)
        {
            // Volume starts null so the copy builds its own on first use. The source is copied
            // into a new referencer, or an empty one when the original had none.
            this.Volume = null;
            if (toCopy.Source != null)
                this.Source = new ComponentReferencer<Primitive3D>(toCopy.Source);
            else
                this.Source = new ComponentReferencer<Primitive3D>();
            this.IntersetionTag = toCopy.IntersetionTag;
        }
        #endregion

        [Description("The 3D Primitive component to use for collisions.")]
        public virtual ComponentReferencer<Primitive3D> Source
        {
            get { return source; }
            set
            {
                source = value;
            }
        }


        /// <summary>Creates a copy of this component.</summary>
        /// <remarks>Used infrequently, usually when multiple entities need seperate, similar components</remarks>
        public override IEntityComponent Copy()
        {
            return new PrimitiveCollisionComponent(this);
        }

        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
            // Keeps the referencer's Owner in step with this component's owner; the base call has
            // already cleared the cached Volume.
            if (Source != null)
                Source.Owner = Owner;
        }

        public void SetSource(string name)
        {
            // A null or empty name clears the source.
            if (string.IsNullOrEmpty(name))
            {
                Source = null;
                return;
            }
            Source = new ComponentReferencer<Primitive3D>(name, Owner);
        }

        public void SetSource(Primitive3D prim)
        {
            if (prim == null)
            {
                Source = null;
                return;
            }
            // Stores both the primitive's name and the primitive itself as Value, so the reference
            // is filled without a lookup.
            Source = new ComponentReferencer<Primitive3D>(prim.Name, Owner) { Value = prim };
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

        protected override BoundingPrimitive GetVolumeFromSource()
        {
            // With no source, or one without a value, Volume becomes null. For example, a point
            // (0.5, 0.5, 0.5) under a world matrix that only translates by (10, 0, 0) becomes
            // (10.5, 0.5, 0.5).
            if (Source != null && Source.HasValue)
            {
                if (World.HasValue)
                    return Volume = new BoundingPrimitive(Source.Value.Points.TransformPoints(World.Value.Matrix));
                else
                    return Volume = new BoundingPrimitive(Source.Value.Points.TransformPoints(Matrix.Identity));
            }
            else
                return Volume = null;
        }
    }
}
