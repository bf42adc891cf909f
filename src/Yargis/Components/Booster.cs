/*
 * Gives a ship a boost that spends power stored in this component, refilled from the owner's power
 * component. Update moves power across at PowerTransferRate per second and cools Heat by one unit
 * per second. Each Boost call spends PowerRequirement times the frame time to push the ship along
 * its right axis. When stored power runs short it sets Heat to HeatPerSecond, which blocks
 * boosting until Update cools it back to zero.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using XEL;
using DPSF.ParticleSystems;

namespace Yargis.Components
{
	[ComponentDescriptor(FriendlyName = "Booster", Description = "Provides boost capability.", ComponentCategory = ComponentCategory.Gameplay)]
	public class Booster : EntityComponent
	{
		/// <summary>
		/// Starts empty and cool, holding at most 45 power.
		/// </summary>
		public Booster()
			: base(CompNames.BOOSTER)
		{
			this.BoostMult = 1.5f;
			this.CurrentPower = 0;
			this.Heat = 0;
			this.HeatPerSecond = 0.8f;
			this.MaxPower = 45;
			this.PowerRequirement = 30;
			this.PowerTransferRate = 5;
		}

		public Booster(Booster booster)
			: base(booster)
		{
			this.BoostMult = booster.BoostMult;
			this.CurrentPower = booster.CurrentPower;
			this.Heat = booster.Heat;
			this.HeatPerSecond = booster.HeatPerSecond;
			this.MaxPower = booster.MaxPower;
			this.PowerRequirement = booster.PowerRequirement;
			this.PowerTransferRate = booster.PowerTransferRate;
		}

		public float BoostMult { get; set; }
		public float MaxPower { get; set; }
		[DefaultValue(0)]
		public float CurrentPower { get; set; }
		public float PowerRequirement { get; set; }
		public float PowerTransferRate { get; set; }
		[DefaultValue(0)]
		public float Heat { get; set; }
		public float HeatPerSecond { get; set; }

		/// <summary> The current power as a fraction of the maximum power. </summary>
		[Browsable(false), IgnoreDataMember]
		public float Percent
		{
			get
			{
				// Either value at zero yields 0, which also avoids dividing by a zero MaxPower.
				if (this.CurrentPower == 0 || this.MaxPower == 0) return 0;
				return this.CurrentPower / this.MaxPower;
			}
			set
			{
				// Accepts 0 through 1 inclusive and scales it to MaxPower.
				if (value < 0) throw new System.ArgumentException("The value must be [0..1).", "value");
				if (value > 1) throw new System.ArgumentException("The value must be [0..1).", "value");
				this.CurrentPower = value * this.MaxPower;
			}
		}

		public void TransferPowerFromParent()
		{
			var power = Owner.GetComp<CurrentMaxComponent>(CompNames.POWER);
			// Does nothing without an owner power component or when already full.
			if (power != null && this.CurrentPower < this.MaxPower)
			{
				// The per-frame share of the rate, capped by the free room: with rate 5 and a 0.1
				// second frame it is 0.5, or 0.3 if only 0.3 is left below MaxPower.
				float transferAmount = MathHelper.Clamp(PowerTransferRate * Xel.DeltaTime, 0, MaxPower - CurrentPower);
				// Then capped by what the owner holds, so a 0.2 reserve moves only 0.2.
				if (transferAmount > power.Current) transferAmount = MathHelper.Clamp(transferAmount, 0, power.Current);
				if (power.Current >= transferAmount)
				{
					power.Current -= transferAmount;
					this.CurrentPower += transferAmount;
				}
			}
		}

		public override void Update()
		{
			base.Update();
			TransferPowerFromParent();
			// Heat cools one unit per second of frame time and stops at zero.
			Heat -= Xel.DeltaTime;
			if (Heat < 0) Heat = 0;
		}

		public void Boost()
		{
			// Only living ships can boost.
			if (Owner == null || Owner.Category != CategoryEnum.ship) return;
			Ship ship = (Ship)Owner;
			if (ship.status != EntityStatus.alive) return;

			WorldComponent world = ship.World;
			SpeedComponent speed = ship.Speed;

			float maxSpeed = speed.Max;
			float boostedMax = maxSpeed * BoostMult;

			// Cost scales with frame time: 30 per second over a 0.016 second frame is 0.48.
			float boost, ourPower = this.CurrentPower, powerRequired = this.PowerRequirement * Xel.DeltaTime;
			if (ourPower >= powerRequired && Heat == 0)
			{
				// Switches each engine trail on the ship into its boost state.
				for (int i = 0; i < ship.Components.Count; i++)
				{
					ParticleEffect eff = ship.Components[i] as ParticleEffect;
					if (eff != null && eff.Name == CompNames.TRAIL)
					{
						if (eff.Options != null && eff.System is EngineTrailPS)
						{
							(eff.Options as EngineTrailPSOptions).State = EngineState.Boost;
						}
					}
				}

				this.CurrentPower -= powerRequired;

				// With a maximum speed of 100 and BoostMult 1.5, boostedMax is 150, so a 0.016
				// second frame adds 4.8 along the right axis.
				boost = boostedMax * Xel.DeltaTime * 2f;
				Vector3 res = world.Velocity + (boost * world.Matrix.Right);

				//the length of the current velocity
				float oldLen = world.Speed;
				float newLen = res.Length();

				//if it would speed up and is already going faster than boosted max
				if (newLen > oldLen && oldLen > boostedMax)
				{
					// Already above the boosted cap, the boost can only turn the velocity, keeping
					// its speed.
					res = Vector3.Normalize(res) * oldLen;
				}


				world.Velocity = res;
			}
			else if (ourPower <= powerRequired && Heat == 0)
			{
				// Out of power with no heat, Heat is set and blocks boosting until Update cools
				// it; the default 0.8 takes 0.8 seconds. While Heat is above zero, neither branch
				// runs.
				Heat = HeatPerSecond;
			}
		}

		public override IEntityComponent Copy()
		{
			return new Booster(this);
		}
	}
}
