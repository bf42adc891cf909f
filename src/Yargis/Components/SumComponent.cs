using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using XEL;


namespace Yargis.Components
{
	/// <summary>
	/// A 'summary' component keeps track of 'summary' values as obtained from a children to a parent object hierarchy.
	/// For example, for an enitity with children holding "Damage" components, the parent entity could hold a "Damage" summary
	/// component that keeps track of the sum of all child "Damage" component values and authoritative values.
	/// </summary>
	/// <typeparam name="ValueType">The type of value to summarize.</typeparam>
	[ComponentDescriptor(
		ComponentCategory = ComponentCategory.Gameplay,
		FriendlyName = "Summary",
		Description="Summarizes and stores a total value.")]
	public class SumComponent<ValueType>: ValueComponent<ValueType>
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public SumComponent()
		{}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="toCopy">Component to make a copy of.</param>
		public SumComponent(SumComponent<ValueType> toCopy)
			: base(toCopy)
		{
			this.CustomSummaryItemName = toCopy.CustomSummaryItemName;
			this.UseSummary = toCopy.UseSummary;
			this.AddCustom = toCopy.AddCustom;
			this.Custom = toCopy.Custom;
		}

		/// <summary>
		/// Basic constructor.
		/// </summary>
		/// <param name="name">The name of the component.</param>
		public SumComponent(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Basic constructor.
		/// </summary>
		/// <param name="name">The name of the component.</param>
		/// <param name="initialCustom">Custom/authoritative provided value of the component.</param>
		public SumComponent(string name, ValueType initialCustom)
			: base(name)
		{
			this.Custom = initialCustom;
		}

		/// <summary>
		/// Deep copies the component.
		/// </summary>
		/// <returns>The new copy.</returns>
		public override IEntityComponent Copy()
		{
			return new SumComponent<ValueType>(this);
		}

		/// <summary>
		/// Access to the component's stored value.
		/// </summary>
		[Browsable(false)]
		[IgnoreDataMember]
		public override ValueType Value
		{
			// Value reads and writes through Summary, so setting Value changes only Custom, and
			// reading it may add the children's values.
			get { return Summary; }
			set { this.Summary = value; }
		}

		/// <summary>
		/// The name of the summarized item.
		/// </summary>
		[Browsable(false)]
		public string SummaryItemName
		{
			get 
			{
				if (!String.IsNullOrEmpty(CustomSummaryItemName))
				{
					return CustomSummaryItemName;
				}
				// Children are matched by this name, so by default a summary collects child
				// components that share its own name.
				return Name;
			}
		}

		/// <summary>
		/// Stores a manually specified name of the items being summarized.
		/// </summary>
		[Description("The name of the items being summarized. If not set, the name of this component will be used.")]
		public string CustomSummaryItemName
		{
			get { return _customSummaryItemName; }
			set { _customSummaryItemName = value; }
		}
		private string _customSummaryItemName = null;

		/// <summary>
		/// Whether to sum the values of child objects or to use only the custom value.
		/// </summary>
		[DefaultValue(true)]
		[Description("Whether to use a sum value added from child objects or a custom standalone value.")]
		public bool UseSummary = true;

		/// <summary>
		/// If using summary values, also factors in the current authoritative summary value stored on
		/// the source component (if available).
		/// </summary>
		[Description("If using a summary value, whether to add the set custom value.")]
		[DefaultValue(true)]
		public bool AddCustom = true;

		/// <summary>
		/// The stored authoritative custom summary value.
		/// </summary>
		public ValueType Custom
		{
			get { return _custom; }
			set { _custom = value; }
		}
		private ValueType _custom;

		/// <summary>
		/// The per-sum calculated summary value for this component.
		/// </summary>
		[ReadOnly(true)]
		[IgnoreDataMember]
		public virtual ValueType Summary
		{
			get
			{
				ValueType myValue = this.Custom;
				if (UseSummary)
				{
					//put custom value on a state of zero to add children, if desired.
					if (!AddCustom)
					{
						// With AddCustom off the sum starts from default(ValueType), such as 0 for
						// numbers, so only the children count.
						myValue = default(ValueType);
					}
					//find all children, if any
					for (int i = 0; i < Owner.Objects.Count; i++)
					{
						// The cast throws if a child is not an Entity.
						Entity e = (Entity)Owner.Objects[i];
						ValueComponent<ValueType> comp = e.Components.Get<ValueComponent<ValueType>>(this.SummaryItemName);
						if (comp != null)
						{
							// Values are added one at a time; for example Custom 5 with children 2
							// and 3 gives 10, or 5 with AddCustom off.
							myValue = (ValueType)ArithmeticExt.Evaluate(ArithmeticRole.Addend, myValue, comp.Value);
						}
					}
				}
				return myValue;
			}
			set
			{
				// Setting a summary only stores the custom value; on the next read the children's
				// values are added to it again.
				Custom = value;
			}
		}
	}
}
