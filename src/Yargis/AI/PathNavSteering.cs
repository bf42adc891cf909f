/*
 * Steers the owning ship along a PathFindingNode chain whose head is the final destination.
 * Assigning CurrentPath picks a waypoint on the chain, NextNode, and trims and smooths the chain
 * from that point. Each HandleSteering tick moves NextNode toward the head, using GetTopNodeAfter,
 * once the ship has reached the node or passed it. It then issues rotate, brake, thrust, strafe
 * and boost commands through the base class helpers. All distances are compared squared.
 */
using System;
using XEL;
using Microsoft.Xna.Framework;
using Yargis.Components;
using System.ComponentModel;

namespace Yargis.AI
{
	public class PathNavSteering : Steering
	{
		public PathNavSteering()
		{
			BrakeBeginCoefficient = 5f;
			DistanceBeforeBoost = 1000;
			EnableQuadrantCheck = true;
		}

		public PathNavSteering(PathNavSteering toCopy)
			: base(toCopy)
		{
			BrakeBeginCoefficient = toCopy.BrakeBeginCoefficient;
			DistanceBeforeBoost = toCopy.DistanceBeforeBoost;
			EnableQuadrantCheck = toCopy.EnableQuadrantCheck;
		}

		float _BrakeBeginCoefficient;
		/// <summary>
		/// While the squared distance to the next node is within this number * OnTopDistance2, brake instead of boosting.
		/// </summary>
		[Category("Distances")]
		[DefaultValue(5f)]
		public float BrakeBeginCoefficient
		{
			get { return _BrakeBeginCoefficient; }
			set { _BrakeBeginCoefficient = value; }
		}
		float _DistanceBeforeBoost;
		/// <summary>
		/// If distance to next node is greater than this, dont boost, otherwise boost.
		/// </summary>
		[Category("Distances")]
		[DefaultValue(1000f)]
		public float DistanceBeforeBoost
		{
			get { return _DistanceBeforeBoost; }
			set { _DistanceBeforeBoost = value; }
		}
		bool _EnableQuadrantCheck;
		/// <summary>
		/// Setting this to true will enable a 'behind-check' that allows the seeker to not go behind it's target.
		/// </summary>
		public bool EnableQuadrantCheck
		{
			get { return _EnableQuadrantCheck; }
			set { _EnableQuadrantCheck = value; }
		}

		/// <summary>
		/// This squared radius equals 100 units, and being within it counts as reaching a node.
		/// </summary>
		protected float OnTopDistance2
		{
			get { return 10000f; }
		}

		PathFindingNode _CurrentPath;
		public PathFindingNode CurrentPath
		{
			get { return _CurrentPath; }
			set
			{
				_CurrentPath = value;
				float dist = 0f;
				if (NextNode != null)
					dist = Vector3.DistanceSquared(World.Value.Location, NextNode.Area.Location);
				// The old waypoint is kept unless some node on the new chain is closer than half
				// the squared distance to it. With no old waypoint the threshold is 0, so the
				// plain nearest-node rules apply.
				NextNode = _CurrentPath.GetClosestNodeOrSpecifiedOrOnTop(World.Value.Location, NextNode, dist / 2, OnTopDistance2);
				// Cuts off everything above the chosen waypoint before smoothing, because those
				// nodes are already behind the ship.
				_CurrentPath = _CurrentPath.SmoothPathUpTo(NextNode);
			}
		}
		PathFindingNode _NextNode;
		protected internal PathFindingNode NextNode
		{
			get { return _NextNode; }
			set
			{
				_NextNode = value;
				// Records which 2D quadrant the node lies in, relative to the ship, at the moment
				// it becomes the target, so a later flip to the opposite quadrant shows the ship
				// has passed it. The value is 0 when the check is off or no node is set.
				if (EnableQuadrantCheck && _NextNode != null && World.HasValue)
					quadrant = Extensions.GetRelative2DQuadrant(World.Value.Location, _NextNode.Area.Location);
				else
					quadrant = 0;
			}
		}

		protected int quadrant;

		public override void HandleSteering()
		{
			CommonUpdate();

			if (CurrentPath != null && NextNode != null && World.HasValue)
			{
				float distNextNode2 = Vector3.DistanceSquared(World.Value.Location, NextNode.Area.Location);
				// When the final node has been reached, the ship brakes and NextNode is cleared,
				// so later ticks issue no movement.
				if (distNextNode2 < OnTopDistance2 && NextNode == CurrentPath)
				{
					DistBrakeCheck(NextNode.Area.Location, distNextNode2);
					NextNode = null;
				}
				else
				{
					// Skips nodes that are already reached or have been passed. Each assignment to
					// NextNode recomputes quadrant, so the passed test always refers to the newest
					// target. The loop stops at the head.
					while (distNextNode2 < OnTopDistance2 || Extensions.IsOpposite2DQuadrant(quadrant, Extensions.GetRelative2DQuadrant(World.Value.Location, NextNode.Area.Location)))
					{
						NextNode = CurrentPath.GetTopNodeAfter(NextNode); // parent wont work anymore because of this
						distNextNode2 = Vector3.DistanceSquared(World.Value.Location, NextNode.Area.Location);
						if (NextNode == CurrentPath)
							break;
					}
				}

				if (NextNode != null)
				{
					if (ControllingRotation)
						RotateToLocation(NextNode.Area.Location);
					DistBrakeCheck(NextNode.Area.Location, distNextNode2);
					PositionCheck(NextNode.Area.Location, distNextNode2);
					DistBoostCheck(NextNode.Area.Location, distNextNode2);
				}
			}
		}

		/// <summary>
		/// Aims the ship's Z rotation at the target. The Y difference is flipped before Atan2, and
		/// a quarter turn is subtracted.
		/// </summary>
		void RotateToLocation(Vector3 vecTarget)
		{
			// Find target rotation on Z axis
			float targetRotation;
			double targetVectY = World.Value.World.Location.ToVector2().Y - vecTarget.Y;
			double targetVectX = vecTarget.X - World.Value.World.Location.ToVector2().X;
			targetRotation = (float)(Math.Atan2(targetVectX, targetVectY) - MathHelper.PiOver2);

			// rotate only to needed point on each turn - reduce probable inertion
			float delta = World.Value.World.Rotation.Z - MathHelper.WrapAngle(targetRotation);
			// The ship only turns through ShipTurn when the error exceeds the AI threshold, and
			// the direction comes from FindShortestDirection.
			if (Math.Abs(delta) > WeaponHandling.AI_TURN_THRESHOLD)
			{
				GameplayHelp.ShipTurn((Ship)Owner,
					(!CalculationHelp.FindShortestDirection(targetRotation, World.Value.World.Rotation.Z, MathHelper.TwoPi * Xel.DeltaTime)),
					WeaponHandling.AI_TURN_RATE);
			}

			// Measured after the turn, so a larger wrapped error than before means this turn
			// overshot; the orientation is then set straight to the target angle.
			float deltaWhole = World.Value.World.Rotation.Z - MathHelper.WrapAngle(targetRotation);
			deltaWhole = MathHelper.WrapAngle(deltaWhole);
			delta = MathHelper.WrapAngle(delta);
			// this prevents the ship from turning around the wrong way
			if (Math.Abs(deltaWhole) > Math.Abs(delta))
				World.Value.World.Orientation = Quaternion.CreateFromYawPitchRoll(0, 0, targetRotation);
		}

		/// <summary>
		/// Brakes fully when next tick's position (location plus velocity) would be farther from
		/// the node than the ship is now. Otherwise it brakes on a ramp inside OnTopDistance2 times
		/// the coefficient, 50000 by default: at d² = 25000 the intensity is 1 − 25000/50000 = 0.5.
		/// A coefficient of 0 or less turns the ramp off.
		/// </summary>
		void DistBrakeCheck(Vector3 vecTarget, float distNextNode2)
		{
			float distance2 = Vector3.DistanceSquared(World.Value.Location + World.Value.Velocity, vecTarget);
			if (distance2 > distNextNode2)
			{
				MoveBrake();
				return;
			}

			if (BrakeBeginCoefficient > 0f)
			{
				if (distNextNode2 <= OnTopDistance2 * BrakeBeginCoefficient)
				{
					MoveBrake(1f - (distNextNode2 / (OnTopDistance2 * BrakeBeginCoefficient)));
				}
			}
		}

		/// <summary>
		/// Probes one unit along each local axis, where Right is forward and Up is left. On each
		/// axis the ship thrusts toward the probe that is closer to the node, as long as that probe
		/// is closer than the ship itself.
		/// </summary>
		void PositionCheck(Vector3 vecTarget, float distNextNode2)
		{
			Vector3 shipLocation = World.Value.Location;

			Vector3 forward = shipLocation + Vector3.Transform(Vector3.Right, World.Value.Orientation);
			Vector3 backward = shipLocation + Vector3.Transform(Vector3.Left, World.Value.Orientation);
			Vector3 left = shipLocation + Vector3.Transform(Vector3.Up, World.Value.Orientation);
			Vector3 right = shipLocation + Vector3.Transform(Vector3.Down, World.Value.Orientation);

			float distn_forward = Vector3.DistanceSquared(forward, vecTarget);
			float distn_backward = Vector3.DistanceSquared(backward, vecTarget);
			float distn_left = Vector3.DistanceSquared(left, vecTarget);
			float distn_right = Vector3.DistanceSquared(right, vecTarget);

			if (distn_forward < distn_backward && distn_forward < distNextNode2)
				MoveForward();
			else if (distn_backward < distn_forward && distn_backward < distNextNode2)
				MoveBackward();

			if (distn_left < distn_right && distn_left < distNextNode2)
				MoveLeft();
			else if (distn_right < distn_left && distn_right < distNextNode2)
				MoveRight();
		}

		void DistBoostCheck(Vector3 vecTarget, float distNextNode2)
		{
			Vector3 shipLocation = World.Value.Location;
			Vector3 forward = shipLocation + Vector3.Transform(Vector3.Right, World.Value.Orientation);

			// The threshold is squared before comparing, so the default of 1000 means 1,000,000.
			// Boosting needs the node within that range, the node ahead, and the ship outside the
			// brake ramp, so boosting and ramp braking never overlap.
			if (distNextNode2 <= DistanceBeforeBoost * DistanceBeforeBoost)
				if (Vector3.DistanceSquared(forward, vecTarget) < distNextNode2)
					if (distNextNode2 > OnTopDistance2 * BrakeBeginCoefficient)
						MoveBoost();
		}

		public override Steering Copy()
		{
			return new PathNavSteering(this);
		}
	}
}
