using System;
using System.Collections.Generic;
using System.ComponentModel;

using Microsoft.Xna.Framework;
using XEL;
using Yargis.Components;

namespace Yargis.AI
{
	/// <summary>
	/// Manages the ship's weapon usage for autonomous AI.
	/// </summary>
	public class WeaponHandling : ICopyable<WeaponHandling>
	{
		/// <summary>
		/// The turn thresholds in degrees.
		/// </summary>
		public static readonly float AI_TURN_RATE = 5;
		/// <summary>
		/// With a threshold of zero, Track asks for a turn whenever the heading differs from the
		/// target angle at all.
		/// </summary>
		public static readonly float AI_TURN_THRESHOLD = 0;

		/// <summary>
		/// Whether the line to the last target was obstructed.
		/// </summary>
		protected internal bool LastIsBlocked;
		/// <summary>
		/// Reference to the owner's world component.
		/// </summary>
		protected ComponentReferencer<WorldComponent> World;
		/// <summary>
		/// Reference to the owner's slot manager.
		/// </summary>
		protected ComponentReferencer<SlotManager> Slots;

		private Entity owner;

		#region Data accessors.
		/// <summary>
		/// Distance to begin shooting. Must be less than or equal to EngageDistance.
		/// </summary>
		[DefaultValue(600f)]
		[Description("Distance to begin shooting. Must be less than or equal to EngageDistance.")]
		[Category("Distances")]
		public float ShootDistance { get; set; }
		/// <summary>
		/// Distance to begin rotating and tracking.
		/// </summary>
		[DefaultValue(1000f)]
		[Description("Distance to begin rotating and tracking.")]
		[Category("Distances")]
		public float EngageDistance { get; set; }
		
		/// <summary>
		/// Chance to fire the first weapon (Integer, 0 - 100).
		/// </summary>
		[Category("Weapons")]
		[Description("Integer, 0 - 100")]
		[DefaultValue(95)]
		public int ChanceToFireWeapon1 { get; set; }
		/// <summary>
		/// Chance to fire the second weapon (Integer, 0 - 100).
		/// </summary>
		[Description("Integer, 0 - 100")]
		[Category("Weapons")]
		[DefaultValue(5)]
		public int ChanceToFireWeapon2 { get; set; }
		/// <summary>
		/// Chance to fire the third weapon (Integer, 0 - 100).
		/// </summary>
		[DefaultValue(5)]
		[Description("Integer, 0 - 100")]
		[Category("Weapons")]
		public int ChanceToFireWeapon3 { get; set; }
		/// <summary>
		/// Chance to fire the fourth weapon (Integer, 0 - 100).
		/// </summary>
		[Category("Weapons")]
		[Description("Integer, 0 - 100")]
		[DefaultValue(5)]
		public int ChanceToFireWeapon4 { get; set; }
		#endregion

		#region Old data accessors.
		/// <summary>
		/// Entity that owns this ship. Not for public use.
		/// </summary>
		[Browsable(false)]
		public Entity Owner
		{
			get
			{
				return owner;
			}
			set
			{
				// Setting the owner rebuilds the World and Slots references. Until an owner is
				// assigned they are null, which is why HandleWeapons returns early on a null
				// Owner.
				owner = value;
				World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner);
				Slots = new ComponentReferencer<SlotManager>(CompNames.SLOT_MANAGER, Owner);
			}
		}
		/// <summary>
		/// Squared distance to the last nearest enemy. It is only updated when an enemy is found,
		/// so it keeps its old value otherwise.
		/// </summary>
		public float LastTargetDistance2 { get; protected set; }
		public bool ControllingRotation { get; protected set; }
		#endregion

		#region Constructors.
		/// <summary>
		/// Initializes a new instance of the <see cref="WeaponHandling"/> class.
		/// </summary>
		public WeaponHandling()
		{
			ShootDistance = 600;
			EngageDistance = 1000;
			ChanceToFireWeapon1 = 95;
			ChanceToFireWeapon2 = 5;
			ChanceToFireWeapon3 = 5;
			ChanceToFireWeapon4 = 5;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="WeaponHandling"/> class.
		/// </summary>
		/// <param name="toCopy">
		/// The <see cref="WeaponHandling"/> instance to copy.
		/// </param>
		public WeaponHandling(WeaponHandling toCopy)
		{
			// Only the settings are copied. The copy has no owner, so it does nothing until Owner
			// is assigned.
			ShootDistance = toCopy.ShootDistance;
			EngageDistance = toCopy.EngageDistance;
			ChanceToFireWeapon1 = toCopy.ChanceToFireWeapon1;
			ChanceToFireWeapon2 = toCopy.ChanceToFireWeapon2;
			ChanceToFireWeapon3 = toCopy.ChanceToFireWeapon3;
			ChanceToFireWeapon4 = toCopy.ChanceToFireWeapon4;
		}
		#endregion

		#region Processes.
		/// <summary>
		/// Applies necessary response to nearest enemy.
		/// </summary>
		/// <param name="map">
		/// The map that considers collision.
		/// </param>
		public virtual void HandleWeapons(GridMap map)
		{
			if (Owner == null) { return; }
			// Reset every call so the flags never carry over from an earlier frame when there is
			// no enemy or it is out of range.
			ControllingRotation = false;
			LastIsBlocked = false;

			Entity ent = GameplayHelp.FindNearestEnemy(Owner, Global.Session.Objects);
			if (ent != null)
			{
				WorldComponent wc = ent.GetComp<WorldComponent>();
				Vector3 targ = wc.Location;
				// Compared squared to avoid a square root. The default EngageDistance of 1000
				// means a limit of 1,000,000.
				LastTargetDistance2 = Vector3.DistanceSquared(World.Value.Location, targ);
				/* Check if in range. */
				if (LastTargetDistance2 < EngageDistance * EngageDistance)
				{
					/* Check for obstruction. */
					bool blocked = (map != null && GridMapControl.IsEmptyAbove(map, Owner, targ));

					// Tracking, firing and rotation control happen only with a clear line. With a
					// null map nothing counts as blocked.
					if (!blocked)
					{
						Track(targ);
						FireWeapons(targ);
						ControllingRotation = true;
					}
					// True only when an enemy is inside EngageDistance and the line to it is
					// obstructed.
					LastIsBlocked = blocked;
				}
			}
		}

		/// <summary>
		/// Changes the rotation of this weapon handler to look toward a specific location.
		/// </summary>
		/// <param name="targ">
		/// The location to track.
		/// </param>
		private void Track(Vector3 targ)
		{
			float targetAngle;
			float headingError, errorAfterTurn;
			double dy, dx;
			Vector2 me;

			me = World.Value.World.Location.ToVector2();
			// The Y difference is taken as me minus target and the Atan2 arguments are swapped.
			// Together with the minus pi/2 this gives the usual screen angle. A target straight to
			// the right gives atan2(dx, 0) = pi/2, minus pi/2 = 0. A target below gives pi - pi/2
			// = pi/2.
			dy = me.Y - targ.Y;
			dx = targ.X - me.X;
			targetAngle = (float)(Math.Atan2(dx, dy) - Math.PI / 2);
			// targetAngle can fall in (-3pi/2, pi/2], so it is wrapped before comparing with the
			// current rotation.
			headingError = World.Value.World.Rotation.Z - MathHelper.WrapAngle(targetAngle);
			if (Math.Abs(headingError) > AI_TURN_THRESHOLD)
			{
				// Owner must be a Ship here and in ActivateSlot, or the cast throws.
				GameplayHelp.ShipTurn((Ship)Owner,
					!CalculationHelp.FindShortestDirection(targetAngle, World.Value.World.Rotation.Z, MathHelper.TwoPi * Xel.DeltaTime), AI_TURN_RATE);
			}

			// Error measured again after the turn. Both errors are wrapped into [-pi, pi] so their
			// sizes are comparable.
			errorAfterTurn = World.Value.World.Rotation.Z - MathHelper.WrapAngle(targetAngle);
			errorAfterTurn = MathHelper.WrapAngle(errorAfterTurn);
			headingError = MathHelper.WrapAngle(headingError);
			// If the turn left the heading further from the target than before, the orientation is
			// set straight to the target angle instead.
			if (Math.Abs(errorAfterTurn) > Math.Abs(headingError))
			{
				// Roll is the rotation about Z, the same axis that Rotation.Z reads back.
				World.Value.World.Orientation = Quaternion.CreateFromYawPitchRoll(0, 0, targetAngle);
			}
		}
		/// <summary>
		/// Tries to fire each weapon if needed.
		/// </summary>
		/// <param name="targ">
		/// The target to fire on.
		/// </param>
		private void FireWeapons(Vector3 targ)
		{
			/* Cache the array now as an optimization. */
			if (Slots.HasValue && Vector3.DistanceSquared(World.Value.Location, targ) < ShootDistance * ShootDistance)
			{
				// The range is checked again against ShootDistance. Because this only runs inside
				// EngageDistance, the real firing range is the smaller of the two.
				List<Slot> action = Slots.Value.Action;

				/* Check first weapon. */
				if (action.Count > 0)
				{
					// At most one weapon fires per call, and the slots are tried in order.
					// Treating the chances as percentages, with the defaults and slot 0 filled,
					// slot 1 is only rolled after the 95 roll fails. That makes roughly 5% x 5% =
					// 0.25% of calls.
					if (action[0].IsFilled && (Rand.Int(100) < ChanceToFireWeapon1))
					{
						ActivateSlot(0, action[0]);
						return;
					}

					/* Check second weapon. */
					if (action.Count > 1 && action[1].IsFilled && (Rand.Int(100) < ChanceToFireWeapon2))
					{
						ActivateSlot(1, action[1]);
						return;
					}

					/* Check third weapon. */
					if (action.Count > 2 && action[2].IsFilled && (Rand.Int(100) < ChanceToFireWeapon3))
					{
						ActivateSlot(2, action[2]);
						return;
					}

					/* Check fourth weapon. */
					if (action.Count > 3 && action[3].IsFilled && (Rand.Int(100) < ChanceToFireWeapon4))
					{
						ActivateSlot(3, action[3]);
						return;
					}
				}
			}
		}
		/// <summary>
		/// Actually uses the weapon in a slot.
		/// </summary>
		/// <param name="index">
		/// The index of the weapon to activate.
		/// </param>
		/// <param name="slot">
		/// The weapon itself, for convenience.
		/// </param>
		private void ActivateSlot(int index, Slot slot)
		{
			Entity ent;
			IAIUsageHint ai;
			ent = slot.Link;
			ai = ent.GetComp<IAIUsageHint>();
			// An entity without a usage hint is always activated. One with a hint is activated
			// only if it reports itself usable by the owner.
			if (ai != null && !ai.IsUsable(Owner)) { return; }

			GameplayHelp.ActivateSlotOverride((Ship)Owner, index);
		}

		/// <summary>
		/// Calculates the angle a ship must rotate to properly turn toward an object.
		/// </summary>
		/// <param name="enemy">
		/// The enemy itself.
		/// </param>
		/// <param name="turnrate">
		/// The turn rate in degrees per second. 0 == instant, 90 = quick.
		/// </param>
		/// <returns>
		/// The object's angle in radians.
		/// </returns>
		private float FindAngle(Info3D enemy, float turnrate)
		{
			/* Get enemy's angle from source. */
			float angle = CalculationHelp.AngleBetween(enemy.location - World.Value.Location);
			float now = World.Value.World.Rotation.Z;
			/* Calculate angle of next rotation step. */
			float next = now + CalculationHelp.FindShortestAngle(angle, now,
				MathHelper.ToRadians(turnrate * 142f));
			// Returns an absolute rotation for the next step, not a change in angle.
			return next;
		}
		#endregion

		#region ICopyable<WeaponHandling> Members
		/// <summary>
		/// Creates a copy of the current <see cref="WeaponHandling"/> instance.
		/// </summary>
		/// <returns>
		/// A new <see cref="WeaponHandling"/> instance.
		/// </returns>
		public virtual WeaponHandling Copy()
		{
			// Same as the copy constructor: the owner is not carried over.
			return new WeaponHandling(this);
		}
		#endregion
	}
}
