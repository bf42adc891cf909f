/*
 * Pushes colliding entities away from this entity's world location. Apply scans the other entity's
 * components and stops if it finds an ImmovableComponent. It then calls ApplyRepulse when a
 * RepulserComponent is found or when RepulseRequireRepulse is false. ApplyRepulse works out a
 * direction in the XY plane and an acceleration, then queues the velocity change on the game's
 * deferrer. The World reference is rebuilt whenever the owner changes, and Apply acts only while
 * it resolves.
 */
using Yargis;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using XEL;

namespace Yargis.Components
{
    /// <summary>
    /// Applies a repulsion effect to targets.
    /// </summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay, FriendlyName = "Repulser", Description = "Applies a force on another repulser upon collision.")]
    public class RepulserComponent : CollisionEffect<Vector3>
    {
        public RepulserComponent()
            : base(CompNames.FORCE)
        {
            TargetCollidedOnly = true;
            IgnoreAsProperty = true;
            RepulseForce = 2f;
            RepulseRemoteForce = 1f;
            RepulseAcceleration = 15f;
            RepulseRequireRepulse = true;
        }

        public RepulserComponent(RepulserComponent toCopy)
            : base(toCopy)
        {
            RepulseForce = toCopy.RepulseForce;
            RepulseRemoteForce = toCopy.RepulseRemoteForce;
            RepulseAcceleration = toCopy.RepulseAcceleration;
            RepulseRequireRepulse = toCopy.RepulseRequireRepulse;
        }

        /// <summary>
        /// Rebuilt in OnOwnerChanged so it points at the current owner's world component.
        /// </summary>
        [IgnoreDataMember, Browsable(false)]
        protected ComponentReferencer<WorldComponent> World;

        [IgnoreDataMember, Browsable(false)]
        public LuaRunner Effect { get; set; }

        [DefaultValue(2f), Category("Repulsion"), Description("Coefficient for performed repulsion force.")]
        public float RepulseForce { get; set; }

        [DefaultValue(1f), Category("Repulsion"), Description("Coefficient for received repulsion force.")]
        public float RepulseRemoteForce { get; set; }

        [DefaultValue(15f), Category("Repulsion"), Description("Constant acceleration per repulsion.")]
        public float RepulseAcceleration { get; set; }

        [DefaultValue(true), Category("Repulsion"), Description("If true (default) repulsion will only effect entities with repulsor components")]
        public bool RepulseRequireRepulse { get; set; }

        #region IEntityComponent Implementation

        public override IEntityComponent Copy()
        {
            return new RepulserComponent(this);
        }

        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
            World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner);
        }

        #endregion

        #region CollisionEffect Implementation

        public override void Apply(Entity e)
        {
            if (World.HasValue)
            {
                // Locate repulser if applicable.
                RepulserComponent otherRepulser = null;
                // The whole list is scanned, so an immovable component anywhere stops the push; if
                // several repulsers exist, the last one found is used.
                for (int i = 0; i < e.Components.Count; i++)
                {
                    // Stop if the entity is immovable.
                    if (e.Components[i] is ImmovableComponent)
                        return;
                    // Else check if repulser.
                    if (e.Components[i] is RepulserComponent)
                        otherRepulser = e.Components[i] as RepulserComponent;
                }
                // If repulser found or if repulse is not required, begin action.
                if (otherRepulser != null || !RepulseRequireRepulse)
                    ApplyRepulse(e, otherRepulser);
            }
        }

        public override void Apply(List<Entity> e)
        {
            // Each entity is handled on its own; an immovable entity only skips itself.
            for (int i = 0; i < e.Count; i++)
                Apply(e[i]);
        }

        protected void ApplyRepulse(Entity other, RepulserComponent otherRepulser)
        {
            WorldComponent world = World.Value;
            WorldComponent otherWorld = other.GetComp<WorldComponent>();
            if (otherWorld != null)
            {
                // The direction runs from this entity to the other, flattened to Z=0; entities at
                // the same X/Y position give zero length and receive no push.
                Vector3 pushDir = otherWorld.Location - world.Location;
                pushDir.Z = 0;
                float length;
                pushDir = pushDir.NormalizeSafelyAndLength(out length);
                if (length != 0)
                {
                    float mod = 1;
                    if (otherRepulser != null)
                        mod = otherRepulser.RepulseRemoteForce;
                    // Only the speed term is scaled by DeltaTime; RepulseAcceleration is added in
                    // full on each call. E.g. speed 10, force 2, remote force 1 and DeltaTime
                    // 0.016 give 15 + 10*2*1*0.016 = 15.32 along pushDir.
                    float accel = RepulseAcceleration + (world.Speed * RepulseForce * mod) * Xel.DeltaTime;
                    // The velocity change runs later through the deferrer, using the pushDir and
                    // accel captured here.
                    Global.Game.Deferrer.Defer(() =>
                    {
                        otherWorld.Velocity += pushDir * accel;
                    });
                }
            }
        }

        #endregion
    }
}
