/*
 * Steers the owner toward the nearest enemy ship on each update. It turns the heading a limited
 * step toward the target and points the velocity along the new heading, keeping the previous
 * speed. It then calls GameplayHelp.ShipMove. The owner must be a Ship and must have a world
 * component.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;
using XEL;

namespace Yargis.Components
{
    /// <summary>
    /// Seeks out enemy ships
    /// </summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay, FriendlyName = "Seeking", Description = "Controls an entity to move it towards enemy ships.")]
    public class SeekingComponent : EntityComponent
    {
        protected ComponentReferencer<WorldComponent> World;

        public SeekingComponent()
            : base(CompNames.AI)
        {
        }

        public SeekingComponent(SeekingComponent toCopy)
            : base(toCopy)
        {
        }

        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
            World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner);
        }

        public override IEntityComponent Copy()
        {
            return new SeekingComponent(this);
        }

        public override void Update()
        {
            if (!Enabled)
                return;

            Entity ship = GameplayHelp.FindNearestEnemyShip(Owner, Global.Session.Objects);
            if (ship != null)
            {
                // Only the Z rotation is kept; the X and Y rotations are set to zero.
                World.Value.World.Rotation = new Vector3(0, 0, GetOrientation(ship.GetComp<WorldComponent>().World, Xel.DeltaTime));
                // The speed is saved and written back because the velocity is replaced by a unit
                // vector along the new heading.
                var speed = World.Value.Speed;
                World.Value.Velocity = Info3D.FromVelocity(World.Value.World.Rotation.Z, 1).Velocity;
                World.Value.Speed = speed;

                GameplayHelp.ShipMove((Ship)Owner, true);
            }
        }

        private float GetOrientation(Info3D other, float deltaTime)
        {
            float targetAngle = CalculationHelp.AngleBetween(other.location - World.Value.Location);
            float heading = World.Value.World.Rotation.Z;
            // The turn limit is 142 degrees per second, converted to radians; at DeltaTime 0.016
            // that is about 2.27 degrees for this frame.
            float newHeading = (heading + CalculationHelp.FindShortestAngle(targetAngle, heading, MathHelper.ToRadians(deltaTime * 142)));
            return newHeading;
        }
    }
}
