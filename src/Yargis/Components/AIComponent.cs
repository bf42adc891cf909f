/*
 * Drives a ship toward the nearest enemy: it turns, moves or brakes, and fires action slots. It
 * does this only on the server or on a host, never on a pure client. On every update it finds the
 * nearest enemy and writes a new Z rotation. It then runs three steps against the enemy's
 * location: brake if overshooting, move, and try a weapon. The world and slot references are
 * rebuilt when the owner changes, so the component must have an owner before Update runs.
 */
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using XEL;

namespace Yargis.Components
{
	[ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay,
		 FriendlyName = "AI", Description = "Controls a ship to behave as an opponent in battle.")]
	public class AIComponent : EntityComponent
	{
		/// <summary>
		/// DefaultValue attributes only describe defaults for editors and serialization; the
		/// constructor assigns the same numbers, and both must stay in step.
		/// </summary>
		[Category("Distances"), DefaultValue(275f)]
		public float ClosestDistanceBeforeReverse { get; set; }
		[Category("Distances"), DefaultValue(600f)]
		public float ShootDistance { get; set; }

		/// <summary>
		/// Each chance is compared with Rand.Int(100) for its slot. A roll happens only if no
		/// earlier slot fired this update.
		/// </summary>
		[Category("Weapons"), Description("Integer, 0 - 100"), DefaultValue(95)]
		public int ChanceToFireWeapon1 { get; set; }
		[Category("Weapons"), Description("Integer, 0 - 100"), DefaultValue(5)]
		public int ChanceToFireWeapon2 { get; set; }
		[Category("Weapons"), Description("Integer, 0 - 100"), DefaultValue(5)]
		public int ChanceToFireWeapon3 { get; set; }
		[Category("Weapons"), Description("Integer, 0 - 100"), DefaultValue(5)]
		public int ChanceToFireWeapon4 { get; set; }

		protected ComponentReferencer<WorldComponent> World;
		protected ComponentReferencer<SlotManager> Slots;

		/// <summary>
		/// Sets the same values that the DefaultValue attributes declare.
		/// </summary>
		public AIComponent() : base(CompNames.AI)
		{
			ClosestDistanceBeforeReverse = 275;
			ChanceToFireWeapon1 = 95;
			ChanceToFireWeapon2 = 5;
			ChanceToFireWeapon3 = 5;
			ChanceToFireWeapon4 = 5;
			ShootDistance = 600;
		}

		/// <summary>
		/// Copies only the settings; World and Slots are rebuilt when the copy is given an owner.
		/// </summary>
		public AIComponent(AIComponent toCopy) : base(toCopy)
		{
			ClosestDistanceBeforeReverse = toCopy.ClosestDistanceBeforeReverse;
			ChanceToFireWeapon1 = toCopy.ChanceToFireWeapon1;
			ChanceToFireWeapon2 = toCopy.ChanceToFireWeapon2;
			ChanceToFireWeapon3 = toCopy.ChanceToFireWeapon3;
			ChanceToFireWeapon4 = toCopy.ChanceToFireWeapon4;
			ShootDistance = toCopy.ShootDistance;
		}

		protected override void OnOwnerChanged()
		{
			base.OnOwnerChanged();
			// Both references resolve by name against the current owner, so they must be recreated
			// whenever the owner changes.
			World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner);
			Slots = new ComponentReferencer<SlotManager>(CompNames.SLOT_MANAGER, Owner);
		}

		public override IEntityComponent Copy()
		{
			return new AIComponent(this);
		}

		public override void Update()
		{
			// A client that is not also the server does nothing, so only the authoritative side
			// steers the ship and fires.
			if (Global.Network.IsClient && !Global.Network.IsServer)
				return;

			if (!Enabled)
				return;

			var enemy = GameplayHelp.FindNearestEnemyShip(Owner, Global.Session.Objects);
			if (enemy != null)
			{
				var wcom = enemy.GetComp<WorldComponent>();
				// The rotation is overwritten directly each frame; only Z is set, and X and Y are
				// reset to 0.
				World.Value.World.Rotation = new Vector3(0, 0, pTurnTowardsTarget(wcom.World, Xel.DeltaTime));
				var pos = wcom.Location;

				pHandleReversePastTarget(pos);
				pHandleShipMovement(pos);
				pHandleWeaponWhenInRange(pos);
			}
		}

		private void pHandleReversePastTarget(Vector3 point)
		{
			// Squared distances keep the same order as real distances without a square root. The
			// predicted position is one velocity step ahead: with the target 10 units away and a
			// velocity of 25 toward it, 225 > 100, so the ship brakes.
			float dist = Vector3.DistanceSquared(World.Value.Location, point);
			float predictedDist = Vector3.DistanceSquared(World.Value.Location + World.Value.Velocity, point);
			if (predictedDist > dist) //If were speeding past the target point
				GameplayHelp.ShipBrake(((Ship)Owner));
		}

		private void pHandleShipMovement(Vector3 point)
		{
			// Passes true only when the ship is farther than ClosestDistanceBeforeReverse (275 by
			// default) from the target.
			GameplayHelp.ShipMove(((Ship)Owner), Vector3.Distance(World.Value.Location, point) > ClosestDistanceBeforeReverse);
		}

		private void pHandleWeaponWhenInRange(Vector3 point)
		{
			// Compares squared distances: the default 600 becomes 360000. Only the first four
			// action slots are ever tried, in order, and at most one fires per update.
			if (Slots.HasValue)
				if (Vector3.DistanceSquared(World.Value.Location, point) < ShootDistance * ShootDistance)
				{
					var list = Slots.Value.Action;
					if (list.Count > 0)
					{
						if (list[0].IsFilled && Rand.Int(100) < ChanceToFireWeapon1)
						{
							GameplayHelp.ActivateSlotOverride(((Ship)Owner), 0);
							return; //Take a step to short circuit this if we found a weapon to fire.
						}
						if (list.Count > 1 && list[1].IsFilled && Rand.Int(100) < ChanceToFireWeapon2)
						{
							GameplayHelp.ActivateSlotOverride(((Ship)Owner), 1);
							return; //Take a step to short circuit this if we found a weapon to fire.
						}
						if (list.Count > 2 && list[2].IsFilled && Rand.Int(100) < ChanceToFireWeapon3)
						{
							GameplayHelp.ActivateSlotOverride(((Ship)Owner), 2);
							return; //Take a step to short circuit this if we found a weapon to fire.
						}
						if (list.Count > 3 && list[3].IsFilled && Rand.Int(100) < ChanceToFireWeapon4)
						{
							GameplayHelp.ActivateSlotOverride(((Ship)Owner), 3);
							return; //Take a step to short circuit this if we found a weapon to fire.
						}
					}
				}
		}

		private float pTurnTowardsTarget(Info3D other, float deltaTime)
		{
			// get the angle from my location to the target location
			var totarget = CalculationHelp.AngleBetween(other.location - World.Value.Location);


			//this is my direction
			float heading = World.Value.World.Rotation.Z;

			// The third argument is deltaTime × 142 degrees converted to radians; at deltaTime 0.5
			// it is 71 degrees, about 1.24 radians.
			float newHeading = heading + CalculationHelp.FindShortestAngle(totarget, heading, MathHelper.ToRadians(deltaTime * 142));
			return newHeading;
		}
	}
}
