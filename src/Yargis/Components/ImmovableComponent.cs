/*
 * Keeps an entity from moving. It is a SpeedComponent whose current and maximum speed always read
 * zero and ignore any value assigned to them. Each Update runs the base update and then clears the
 * world velocity. When the physics-class setting is on, it also sets the owner's flag that decides
 * whether collisions with other immovable objects are skipped.
 */
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using XEL;
using Microsoft.Xna.Framework;

namespace Yargis.Components
{
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay,
        FriendlyName = "Immovable",
        Description = "Stops an object from ever having velocity.")]
    public class ImmovableComponent : SpeedComponent
    {
        /// <summary>
        /// Backing value for CollideWithImmovable; it starts false, which matches the DefaultValue
        /// attribute.
        /// </summary>
        private bool _CollideWithImmovable;

        public ImmovableComponent()
        {
        }

        public ImmovableComponent(ImmovableComponent toCopy)
            : base(toCopy)
        {
            CollideWithImmovable = toCopy.CollideWithImmovable;
        }

        /// <summary>
        /// If turned on, this immovable object will collide with other immovable objects.  
        /// Otherwise those collisions will be optimized out.
        /// </summary>
        [DefaultValue(false)]
        [Category("Collision")]
        [Description("If turned on, this immovable object will collide with other immovable objects. Otherwise those collisions will be optimized out.")]
        public bool CollideWithImmovable
        {
            get { return _CollideWithImmovable; }
            set { _CollideWithImmovable = value; }
        }

        public override IEntityComponent Copy()
        {
            return new ImmovableComponent(this);
        }

        /// <summary>
        /// Always reads 0 and throws away writes; IgnoreDataMember keeps it out of serialized data.
        /// </summary>
        [IgnoreDataMember]
        [ReadOnly(true)]
        public override float Current
        {
            get
            {
                return 0.0f;
            }
            set
            {
            }
        }

        /// <summary>
        /// Fixed at 0 like Current, so no speed limit stored here can ever matter.
        /// </summary>
        [ReadOnly(true)]
        [IgnoreDataMember]
        public override float Max
        {
            get
            {
                return 0.0f;
            }
            set
            {
            }
        }

        public override void Update()
        {
            // The base update runs first, so any velocity set during it is still cleared below in
            // the same tick.
            base.Update();
            if (World.Value.Velocity != Vector3.Zero)
            {
                World.Value.Velocity = Vector3.Zero;
            }

            // The owner flag is the inverse of CollideWithImmovable: with the default false,
            // CollisionImmovable becomes true.
            if (Global.Settings.PhysicsUseClasses)
            {
                Owner.CollisionImmovable = !CollideWithImmovable;
            }
        }
    }
}
