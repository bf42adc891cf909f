using System;
using System.Linq;

using Microsoft.Xna.Framework;

using XEL;

using Yargis.Components;
using Yargis.AI;

namespace Yargis
{
    /// <summary>
    /// Steers toward a target entity, turning, braking, strafing and boosting the way controller
    /// input would.
    /// </summary>
    public class AttackSteering : Steering
    {
        private float closestDistanceBeforeReverse, distanceBeforeBoost;
        private Entity target;

        public AttackSteering()
            : base()
        {
            ClosestDistanceBeforeReverse = 275.0f;
            DistanceBeforeBoost = 600.0f;
        }

        public AttackSteering( AttackSteering toCopy)
            : base( toCopy)
        {
            this.ClosestDistanceBeforeReverse = toCopy.ClosestDistanceBeforeReverse;
            this.DistanceBeforeBoost = toCopy.DistanceBeforeBoost;
        }

        [System.ComponentModel.DefaultValue( 275.0f)]
        [System.ComponentModel.Category( "Distances")]
        public float ClosestDistanceBeforeReverse
        {
            get { return this.closestDistanceBeforeReverse; }
            set { this.closestDistanceBeforeReverse = value; }
        }
        /// <summary>
        /// Squared form, for comparison against squared distances without taking square roots.
        /// </summary>
        protected float ClosestDistanceBeforeReverse2
        {
            get { return this.ClosestDistanceBeforeReverse * this.ClosestDistanceBeforeReverse; }
        }

        [System.ComponentModel.DefaultValue( 600.0f)]
        [System.ComponentModel.Category( "Distances")]
        public float DistanceBeforeBoost
        {
            get { return this.distanceBeforeBoost; }
            set { this.distanceBeforeBoost = value; }
        }

        [System.Runtime.Serialization.IgnoreDataMember]
        [System.ComponentModel.Browsable( false)]
        public Entity Target
        {
            get { return this.target; }
            set { this.target = value; }
        }

        /// <summary>
        /// Does nothing if there is no target or the target has no WorldComponent.
        /// </summary>
        public override void HandleSteering()
        {
            // Do initial/common updates
            this.CommonUpdate();

            // Make sure we have a valid target
            if( this.Target != null)
            {
                // Find our other ship's[s] physics component
                WorldComponent targetWorld = this.Target.GetComp<WorldComponent>();

                if( targetWorld != null)
                {
                    // Extract their location, and distance to us
                    Vector3 targetLocation = targetWorld.Location;
                    float distanceToTarget2 = Vector3.DistanceSquared( this.World.Value.Location, targetLocation);

                    // Do our updates
                    if( ControllingRotation)
                    {
                        this.RotateTo( targetLocation);
                    }

                    this.AvoidStopping( targetLocation, distanceToTarget2);

                    // Command our ship like we would using the controller
                    this.MovementDecisionHelper( targetLocation, distanceToTarget2);
                    this.BoostingHelper( targetLocation, distanceToTarget2);
                }
            }
        }

        private void RotateTo( Vector3 pos)
        {
            Vector2 selfPos = World.Value.World.Location.ToVector2();
            Vector2 otherPos = pos.ToVector2();
			// The angle is measured from the ship to the target, in the ship's Z rotation frame.
			float angle,turnTo,wrappedTurnTo;
			double X,Y;
            
            //Find the direction of the other ship, as well as the turning radius.
            Y = selfPos.Y - otherPos.Y;
            X = otherPos.X - selfPos.X;
            //Have to negate because of the orientation of the z axis. Not sure why, maybe I'm wrong.
            angle = (float)(Math.Atan2(X, Y) - Math.PI / 2);

			//Find how far we need to turn. Include the shortest direction.
			turnTo = World.Value.World.Rotation.Z - MathHelper.WrapAngle(angle);
			
			// Turns only when the error exceeds AI_TURN_THRESHOLD, which avoids jitter around the
			// target heading.
			if (Math.Abs(turnTo) > WeaponHandling.AI_TURN_THRESHOLD) {
				GameplayHelp.ShipTurn((Ship)Owner, !CalculationHelp.FindShortestDirection(angle, World.Value.World.Rotation.Z, MathHelper.TwoPi * Xel.DeltaTime), WeaponHandling.AI_TURN_RATE);
            }
			//Snap instantly if the ship is about to turn so far it would be pointing towards where it wants to go.
			//This is better than missing and turning around in order to face the target.
			//This may make the ship appear to teleport sometimes, but the sync shouldn't even notice this.
            wrappedTurnTo = World.Value.World.Rotation.Z - MathHelper.WrapAngle(angle);
			wrappedTurnTo = MathHelper.WrapAngle(wrappedTurnTo);
			turnTo = MathHelper.WrapAngle(turnTo);
			if (Math.Abs(wrappedTurnTo) > Math.Abs(turnTo)) {
				World.Value.World.Orientation = Quaternion.CreateFromYawPitchRoll(0.0f, 0.0f, angle);
			}
        }

        private void AvoidStopping( Vector3 pos, float distanceToTarget2)
        {
            // Predicts the next frame's position from velocity and DeltaTime, and brakes if that
            // position is farther from the target.
            float nextDistance = Vector3.DistanceSquared( World.Value.Location + World.Value.Velocity * Xel.DeltaTime, pos);

            //Find if I'm moving away from the target...
            if( nextDistance > distanceToTarget2)
            {
                //For now, simple break control
                GameplayHelp.ShipBrake( (Ship)Owner);
            }
        }

        private void MovementDecisionHelper( Vector3 pos)
        {
            GameplayHelp.ShipMove( (Ship)Owner, Vector3.Distance( World.Value.Location, pos) > ClosestDistanceBeforeReverse);
        }


        /// <summary>
        /// distanceToTarget2 is the squared distance to the target, so a side is acted on only when it
        /// lies closer to the target than the ship's centre. Right moves backward when close and
        /// forward otherwise, and left does the reverse.
        /// </summary>
        private void MovementDecisionHelper( Vector3 pos, float distanceToTarget2)
        {
            Vector3 myPosition = World.Value.Location;
            float distanceToRight = 0.0f, distanceToLeft = 0.0f, distanceToUp = 0.0f, distanceToDown = 0.0f;
            Vector3 right = myPosition + Vector3.Transform( Vector3.Right, World.Value.Orientation);
            Vector3 left = myPosition + Vector3.Transform( Vector3.Left, World.Value.Orientation);
            Vector3 up = myPosition + Vector3.Transform( Vector3.Up, World.Value.Orientation);
            Vector3 down = myPosition + Vector3.Transform( Vector3.Down, World.Value.Orientation);

            //Find the distances for direction from ship to target
            distanceToRight = Vector3.DistanceSquared( right, pos);
            distanceToLeft = Vector3.DistanceSquared( left, pos);
            distanceToUp = Vector3.DistanceSquared( up, pos);
            distanceToDown = Vector3.DistanceSquared( down, pos);
            //Find best direction to go and go
            if( distanceToRight < distanceToLeft && distanceToRight < distanceToTarget2)
            {
                if( distanceToRight < ClosestDistanceBeforeReverse2)
                {
                    this.MoveBackward();
                }
                else
                {
                    this.MoveForward();
                }
            }
            else if( distanceToLeft < distanceToRight && distanceToLeft < distanceToTarget2)
            {
                if( distanceToLeft < ClosestDistanceBeforeReverse2)
                {
                    this.MoveForward();
                }
                else
                {
                    this.MoveBackward();
                }
            }
            if( distanceToUp < distanceToDown && distanceToUp < distanceToTarget2)
            {
                this.MoveLeft();
            }
            else if( distanceToDown < distanceToUp && distanceToDown < distanceToTarget2)
            {
                this.MoveRight();
            }
        }


        private void BoostingHelper( Vector3 pos, float distanceToTarget2)
        {
            //Find two points to test. One is in front of me, the second is the isBoost threshold
            Vector3 myPosition = World.Value.Location;

            Vector3 boost = myPosition + Vector3.Transform( Vector3.Right, World.Value.Orientation);
            //Don't need to do the rest since I don't have a variable threshold
            float distanceToBoost2 = Vector3.DistanceSquared( boost, pos);
            
			//Boost when the target is within DistanceBeforeBoost and our possible movement
			// direction brings us closer to the target
			if( distanceToTarget2 <= DistanceBeforeBoost*DistanceBeforeBoost && distanceToBoost2 < distanceToTarget2)
			{
				this.MoveBoost();
			}
        }

        public override Steering Copy()
        {
            return new AttackSteering( this);
        }
    }
}
