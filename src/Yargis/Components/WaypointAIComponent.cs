using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using XEL;
using CoreClasses;
using Microsoft.Xna.Framework;

namespace Yargis.Components
{
    /// <summary>
    /// Controls a ship using set waypoints.
    /// </summary>
    [ComponentDescriptor(ComponentCategory.Gameplay, "AI (Waypoint)",
        "Controls a ship to fly it along a series of waypoints (no pathfinding.)")]
    public class WaypointAIComponent : EntityComponent
    {
        /// <summary>
        /// Creates a basic AI ship component
        /// </summary>
        public WaypointAIComponent()
            : base(CompNames.AI)
        {
            Waypoints = new List<string>();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="toCopy">to copy</param>
        public WaypointAIComponent(WaypointAIComponent toCopy)
            : base(toCopy)
        {
            Waypoints = new List<string>(toCopy.Waypoints);
            CurrentWaypoint = toCopy.CurrentWaypoint;
            EndMode = toCopy.EndMode;
        }


        public List<string> Waypoints { get; set; }
        [Description("The next waypoint to seek to, 0 for the first.")]
        public int CurrentWaypoint { get; set; }
        public WaypointAIEndMode EndMode { get; set; }


        /// <summary>
        /// Gets or sets the world
        /// </summary>
        protected ComponentReferencer<WorldComponent> World;
        protected ComponentReferencer<CollisionComponent> Collision;


        /// <summary>
        /// Called when the owner of this component changes.
        /// </summary>
        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
            World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner);
        }

        /// <summary>
        /// Gets a new instance
        /// </summary>
        /// <returns></returns>
        public override IEntityComponent Copy()
        {
            return new WaypointAIComponent(this);
        }

        public override void Update()
        {
            base.Update();

            // Network-driven copies are moved by remote state, not by local AI.
            if (Owner.NetLocation == NetLocation.Network)
                return; //this is driven from the network, not locally.

            if (!Enabled) //"turn off" the component on a disabled ship 
                return;

            // The hard cast requires the owner to be a Ship; any other entity throws here.
            Ship ship = (Ship)Owner;

            // Reaching Count means the path is finished. An empty list hits this immediately, and
            // a value past Count would index out of range below.
            if (CurrentWaypoint == Waypoints.Count)
            {
                RunEndMode();
                return;
            }

            // A waypoint name with no matching entity makes the ship idle without advancing
            // CurrentWaypoint.
            Entity targetWaipoint = Global.Session.Objects.GetByName(Waypoints[CurrentWaypoint]);
            if (targetWaipoint != null)
            {
                Info3D targetInfo3D = targetWaipoint.GetComp<WorldComponent>().World;
                this.World.Value.World.Rotation = new Vector3(0f, 0f, RotateTowards(targetInfo3D, Xel.DeltaTime));

                SlowDownOvershootingTarget(targetInfo3D.Location);
                MoveForward();
            }
        }

        private void RunEndMode()
        {
            switch (EndMode)
            {
                case WaypointAIEndMode.Loop:
                    CurrentWaypoint = 0;
                    break;
                case WaypointAIEndMode.ReplaceWithAI:
                    // The replacement AI is added before this component removes itself, so the
                    // ship is never left without control.
                    IEntityComponent replacementAI = CompFactory.AI();
                    Owner.Components.Add(replacementAI);
                    replacementAI.Owner = Owner;
                    Owner.Components.Remove(this);
                    break;
                case WaypointAIEndMode.Stop:
                    // Stop brakes again every update, since CurrentWaypoint stays at Count.
                    GameplayHelp.ShipBrake((Ship)Owner);
                    break;
            }
        }

        public bool IsSeekingTo(Entity e)
        {
            if (CurrentWaypoint >= Waypoints.Count) return false;
            if (e == null) return false;
            return e.Name == Waypoints[CurrentWaypoint];
        }

        #region Internal AI stuff
        private void SlowDownOvershootingTarget(Vector3 targetLocation)
        {
            float distSqr = Vector3.DistanceSquared(World.Value.Location, targetLocation);
            float distSqrIfMoveForward = Vector3.DistanceSquared(World.Value.Location + World.Value.Velocity, targetLocation);
            // Brakes when one more step at the current velocity would take the ship farther from
            // the target than it is now, meaning it is passing or moving away.
            if (distSqrIfMoveForward > distSqr)
            {
                GameplayHelp.ShipBrake((Ship)Owner);
            }
        }

        private void MoveForward()
        {
            GameplayHelp.ShipMove((Ship)Owner, true);
        }

        /// <summary>
        /// Calculates the new AI rotation given the position of the target and the time that has passed
        /// </summary>
        /// <param name="target">Location of the target we're trying to seek</param>
        /// <param name="deltaTime">Time that has passed</param>
        /// <returns>The new rotation of the AI</returns>
        private float RotateTowards(Info3D target, float deltaTime)
        {
            //Aim the AI in the direction of the target object
            float angleToTarget = CalculationHelp.AngleBetween(target.location - this.World.Value.Location);
            float currentAngle = this.World.Value.World.Rotation.Z;
            // The turn per update is capped at deltaTime times 142, converted from degrees to
            // radians.
            float newAngle = currentAngle + CalculationHelp.FindShortestAngle(angleToTarget, currentAngle, MathHelper.ToRadians(deltaTime * 142));
            return newAngle;
        }
        #endregion
    }
}
