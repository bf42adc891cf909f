using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Yargis
{
	/// <summary>Evaluates true when an object has a property equal to some comparator defined by the criteria.</summary>
	[CriteriaDescriptor("Property Equal",
		"Matches based on comparing a property on the target to a value or a property on this.")]
	public class PropertyEqualCriteria<SelectionType> : ICriteria<SelectionType>
	{
		string pPropName;
		string pObjPropName;
		PropertyInfo pInfo;
		PropertyInfo oInfo;

		object iEqualityCheck;
		/// <summary>What the object's property must equal to match. Object based evaluation replaces this.</summary>
		[Browsable(false)]
		public object EqualityCheck { get { return iEqualityCheck; } set { iEqualityCheck = value; } }
		[Description("If UseObject is false, PropertName on the target will be compared to this value.")]
#if !MICRO
		[IgnoreDataMember]
#endif
		public string Value
		{
			get
			{
				if (EqualityCheck != null)
					return EqualityCheck.ToString();
				return null;
			}
			set { EqualityCheck = value; }
		}
		/// <summary>The property on the target object to check.</summary>
		[Description("The property on the target object to check.")]
		public string PropertyName
		{
			get { return pPropName; }
			set { pPropName = value; pInfo = null; }
		}
		/// <summary>The replacement for EqualityCheck. When using object based evaluation, equality is checked against
		/// a property on the owner of this event defined by this property name.</summary>
		[Description("If UseObject is true, PropertyName on the target will be compared to this property on the owner " +
            "of the selector.")]
		public string ObjectPropertyName
		{
			get { return pObjPropName; }
			set { pObjPropName = value; oInfo = null; }
		}
		bool pUseObj;
		/// <summary>Shall this event use an object instead of EqualityCheck?</summary>
		[DefaultValue(false)]
		[Description("If true, check against the property specified by ObjectPropertyName. " +
			"Otherwise, check against Value.")]
		public bool UseObject { get { return pUseObj; } set { pUseObj = value; } }

		/// <summary>Default constructor.</summary>
		public PropertyEqualCriteria()
		: base()
		{
			EqualityCheck = null;
		}

		/// <summary>Copy constructor.</summary>
		public PropertyEqualCriteria(PropertyEqualCriteria<SelectionType> toCopy)
			: base(toCopy)
		{
			EqualityCheck = toCopy.EqualityCheck;
			UseObject = toCopy.UseObject;
			PropertyName = toCopy.PropertyName;
			ObjectPropertyName = toCopy.ObjectPropertyName;
		}

		/// <param name="prop">What property to look at on objects.</param>
		/// <param name="mustBeEqualTo">What the property on the target object must be equal to in order to match.</param>
		public PropertyEqualCriteria(string prop, object mustBeEqualTo)
		{
			EqualityCheck = mustBeEqualTo;
			UseObject = false;

			PropertyName = prop;
		}
		/// <summary>Constructor without value comparator. When evaluating objects, this selects based on whether the checked object's
		/// property equals this object's property.</summary>
		/// <param name="prop">What property to look at on objects.</param>
		/// <param name="objectProp">What object property the target object must be equal to in order to match.</param>
		public PropertyEqualCriteria(string prop, string objectProp)
		{
			EqualityCheck = null;
			UseObject = true;
			PropertyName = prop;
			ObjectPropertyName = objectProp;
		}

		/// <summary>Copy this criteria.</summary>
		public override ICriteria<SelectionType> Copy()
		{
			return new PropertyEqualCriteria<SelectionType>(this);
		}

		/// <summary>Is the object equal to the target comparator?</summary>
		protected override bool Matches(SelectionType obj)
		{
			if (obj == null)
				return false;

			object equalTo = EqualityCheck;

			// Initialize the object info. Using properties on the Selector class itself (since it's likely to be an Entity,
			// most of this stuff will be Entity and Component properties.
			if (oInfo == null && UseObject && User != null)
				oInfo = User.GetType().GetProperty(ObjectPropertyName);

			if (oInfo != null)
				equalTo = oInfo.GetValue(User, null);

			if (pInfo == null)
				pInfo = obj.GetType().GetProperty(PropertyName);

			if (pInfo != null)
			{
				object targetValue = pInfo.GetValue(obj, null);

				if (targetValue is Enum)
				{
					// Check integral first, because strings may return non-integrals.
					if ((equalTo is int || equalTo is long))
					{
						int intValue = (int)targetValue;
						if (equalTo is long)
							targetValue = (long)intValue;
						else
							targetValue = intValue;
					}

					else if (equalTo is string)
					{
						try
						{
							object parsed = Enum.Parse(pInfo.PropertyType, equalTo as string, true);
							equalTo = parsed;
							EqualityCheck = parsed;
						}
						catch (ArgumentException e)
						{
							Console.WriteLine("Enum parse failed for property - " +
								e.ToString());
						}
					}
				}

				else if (targetValue is int || targetValue is long || targetValue is Guid)
				{
					if (equalTo is string)
						targetValue = targetValue.ToString();
				}

				if (targetValue == null && equalTo == null ||
					equalTo != null && targetValue != null && targetValue.Equals(equalTo))
					return true;
			}

			return false;
		}
	}
}
