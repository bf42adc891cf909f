/*
 * Checks and drains the power a weapon shot needs from the CurrentMaxComponent named POWER. That
 * component is taken from the first entity TargetFilter picks from Global.Objects, with Owner as
 * the filter's user. Power counts as enough only when it is nonzero and at least the full Value.
 */
namespace Yargis.Components
{
	[ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay,
					FriendlyName = "Power Cost",
					Description = "Defines the amount of power to require/drain to fire a weapon."
		)]
	public class PowerCost : ValueComponent<float>
	{
		ComponentSelector _PowerComp = new ComponentSelector(CompNames.POWER, typeof(CurrentMaxComponent));

		public EntitySelector TargetFilter;
		public bool ApplyOverTime;

		public PowerCost()
		{
			Name = CompNames.POWER_USAGE;
		}

		/// <summary>
		/// Targets the parent entity and charges the whole cost at once.
		/// </summary>
		public PowerCost(float cost)
			: this(cost, EntitySelector.Parent, false) {}

		public PowerCost(float cost, EntitySelector target, bool useTime)
			: base(CompNames.POWER_USAGE, cost)
		{
			Name = CompNames.POWER_USAGE;
			TargetFilter = target;
			ApplyOverTime = useTime;
		}

		public PowerCost(PowerCost toCopy)
			: base(toCopy)
		{
			TargetFilter = toCopy.TargetFilter;
			ApplyOverTime = toCopy.ApplyOverTime;
		}
		
		public bool TargetHasEnough
		{
			get
			{
				float current = CurrentPower;
				return current != 0 && current >= Value;
			}
		}
		
		public float CurrentPower
		{
			get
			{
				ValueComponent<float> power = GetPower();
				if(power != null)
					return power.Value;
				return 0;
			}
		}

		/// <summary>
		/// With ApplyOverTime the drain is Value times delta time, though the check still compares
		/// against the full Value. For example, a cost of 10, a delta of 0.016 and power of 50
		/// leave 49.84.
		/// </summary>
		public bool TakePower()
		{
			ValueComponent<float> power = GetPower();

			if(power != null && TargetHasEnough)
			{
				if(ApplyOverTime)
					power.Value  -= Value * XEL.Xel.DeltaTime;
				else
					power.Value  -= Value;
				return true;

			}
			return false;
		}

		public ValueComponent<float> GetPower()
		{
			TargetFilter.User = Owner;
			var target = TargetFilter.First(Global.Objects);
			if(target != null)
			{
				return _PowerComp.First(target.Components) as ValueComponent<float>;
			}
			return null;
		}



		public override IEntityComponent Copy()
		{
			return new PowerCost(this);
		}
	}

}
