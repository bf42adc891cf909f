/*
 * Applies an effect to entities by reading one member of a selected component, combining it with
 * this component's Value through the Operation arithmetic, and writing the result back. The member
 * is found by reflection on the first component that ValueSelector picks on each target. Targets
 * come from ObjectFilter, with Owner set as its user. The effect is reached from Update each frame
 * when OnUpdate is set, or from the Activate and ActivateCollision entry points. Time-scaled paths
 * multiply Value by the frame's delta time first, and optional float bounds can leave the target
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using Microsoft.Xna.Framework;
using System.Reflection;

namespace Yargis.Components
{
	public class OldEffectComponent<ValueType> : ValueComponent<ValueType>, ICopyable<IEntityComponent>, IDisposable, IEntityComponent, IOldEffectComponent, IValueComponent, IGameSerializable
	{
		
		ComponentSelector _ComponentSelector;

		/// <summary>
		/// Looked up first as a public property and then as a public field on the selected
		/// component's runtime type.
		/// </summary>
		string _TargetProperty;

		EntitySelector _ObjectFilter;


		bool _OnCollision;

		bool _OnUpdate;

		bool _OnUse;

		bool _UseTimeOnActivate;

		bool _TargetCollided;


		ArithmeticRole _Operation;


		bool _UseMinimumBound;

		bool _UseMaximumBound;

		ValueType _MinimumBound;

		ValueType _MaximumBound;

		/// <summary>
		/// Returned by CollisionFilter only while ObjectFilter is null, and hidden from
		/// property-grid editing.
		/// </summary>
		[Browsable(false)]
		public EntitySelector collFilter;

		public OldEffectComponent() {}

		/// <summary>
		/// Selectors are rebuilt through their own copy constructors, while flags, operation and
		/// bounds are assigned directly.
		/// </summary>
		public OldEffectComponent(OldEffectComponent<ValueType> toCopy)
			: base(toCopy)
		{
			Operation = toCopy.Operation;
			OnUpdate = toCopy.OnUpdate;
			OnCollision = toCopy.OnCollision;
			UseTimeOnActivate = toCopy.UseTimeOnActivate;
			TargetCollided = toCopy.TargetCollided;

			if (toCopy.ObjectFilter != null)
				ObjectFilter = new EntitySelector(toCopy.ObjectFilter);

			if (toCopy.collFilter != null)
				collFilter = new EntitySelector(toCopy.collFilter);

			TargetProperty = toCopy.TargetProperty;
			if (toCopy.ValueSelector != null)
				ValueSelector = new ComponentSelector(toCopy.ValueSelector);
			UseMinimumBound = toCopy.UseMinimumBound;
			UseMaximumBound = toCopy.UseMaximumBound;

			MinimumBound = toCopy.MinimumBound;
			MaximumBound = toCopy.MaximumBound;
		}

		public OldEffectComponent(string name)
			: base(name) {}

		public OldEffectComponent(string name, ValueType value)
			: base(name, value) {}

		public OldEffectComponent(ValueType value)
			: base(value) {}

		/// <summary>
		/// Builds an effect that, on collision, hits only the entity collided with and scales by
		/// delta time on activation, with both bounds off.
		/// </summary>
		public OldEffectComponent(string name, ValueType value, ArithmeticRole operation, ComponentSelector targetComp, string targetProp, EntitySelector filter,
			bool collision, bool update)
			: base(name, value)
		{
			Operation = operation;
			ValueSelector = targetComp;
			TargetProperty = targetProp;
			ObjectFilter = filter;
			OnCollision = collision;
			OnUpdate = update;
			TargetCollided = true;
			UseTimeOnActivate = true;
			UseMinimumBound = false;
			UseMaximumBound = false;
		}

		public ComponentSelector ValueSelector
		{
			get
			{
				return _ComponentSelector;
			}
			set
			{
				_ComponentSelector = value;
			}
		}

		public string TargetProperty
		{
			get
			{
				return _TargetProperty;
			}
			set
			{
				_TargetProperty = value;
			}
		}



		public EntitySelector ObjectFilter
		{
			get
			{
				return _ObjectFilter;
			}
			set
			{
				_ObjectFilter = value;
			}
		}

		/// <summary>
		/// Kept out of data-contract serialization because it only exposes ObjectFilter and
		/// collFilter. The getter prefers ObjectFilter, so a value set here is only seen while
		/// ObjectFilter is null.
		/// </summary>
		[System.Runtime.Serialization.IgnoreDataMember()]
		public EntitySelector CollisionFilter
		{
			get
			{
				if (ObjectFilter != null)
					return ObjectFilter;

				return collFilter;
			}
			set
			{
				collFilter = value;
			}
		}






		public bool OnCollision
		{
			get
			{
				return _OnCollision;
			}
			set
			{
				_OnCollision = value;
			}
		}

		public bool OnUpdate
		{
			get
			{
				return _OnUpdate;
			}
			set
			{
				_OnUpdate = value;
			}
		}

		public bool OnUse
		{
			get
			{
				return _OnUse;
			}
			set
			{
				_OnUse = value;
			}
		}

		public bool UseTimeOnActivate
		{
			get
			{
				return _UseTimeOnActivate;
			}
			set
			{
				_UseTimeOnActivate = value;
			}
		}

		public bool TargetCollided
		{
			get
			{
				return _TargetCollided;
			}
			set
			{
				_TargetCollided = value;
			}
		}

		public ArithmeticRole Operation
		{
			get
			{
				return _Operation;
			}
			set
			{
				_Operation = value;
			}
		}

		[Description("Use minimum bound to determine if the effect will be applied. Only enabled for float.")]
		[DefaultValue(false)]
		[Category("Bounds")]
		public bool UseMinimumBound
		{
			get
			{
				return _UseMinimumBound;
			}
			set
			{
				_UseMinimumBound = value;
			}
		}

		[DefaultValue(false)]
		[Description("Use maximum bound to determine if the effect will be applied. Only enabled for float.")]
		[Category("Bounds")]
		public bool UseMaximumBound
		{
			get
			{
				return _UseMaximumBound;
			}
			set
			{
				_UseMaximumBound = value;
			}
		}

		[Category("Bounds")]
		public ValueType MinimumBound
		{
			get
			{
				return _MinimumBound;
			}
			set
			{
				_MinimumBound = value;
			}
		}

		[Category("Bounds")]
		public ValueType MaximumBound
		{
			get
			{
				return _MaximumBound;
			}
			set
			{
				_MaximumBound = value;
			}
		}

		public override IEntityComponent Copy()
		{
			return new OldEffectComponent<ValueType>(this);
		}

		/// <summary>
		/// With UseMinimumBound and a float ValueType, a target at or above MinimumBound is
		/// returned unchanged, so the operation only runs below it. For example, with a bound of
		/// 10, a target of 12 stays 12, while a target of 8 goes to ArithmeticExt. UseMaximumBound
		/// likewise skips targets at or below MaximumBound. With a bound on, otherVal is unboxed to
		/// float, so it must be a boxed float. For other value types the bound flags have no
		/// effect.
		/// </summary>
		public object Operate(object myVal, object otherVal)
		{
			
			if (UseMinimumBound)
				if (typeof(ValueType) == typeof(float) && (float)otherVal >= (float)(object)MinimumBound)
				{
					return otherVal; 
				}
			if (UseMaximumBound)
				if (typeof(ValueType) == typeof(float) && (float)otherVal <= (float)(object)MaximumBound)
				{
					return otherVal;
				}
			return ArithmeticExt.Evaluate(Operation, myVal, otherVal);
		}

		public virtual object Operate(object otherVal)
		{
			return Operate(Value, otherVal);
		}

		public void Apply(Entity e)
		{
			Apply(e, Value);
		}

		/// <summary>
		/// Scales Value by XEL.Xel.DeltaTime through the Multiplier operation, so Value 5 with a
		/// delta of 0.02 applies 0.1 this frame.
		/// </summary>
		public void ApplyWithTime(Entity e)
		{
			Apply(e, ArithmeticExt.Evaluate(ArithmeticRole.Multiplier, (object)XEL.Xel.DeltaTime, (object)Value));
		}

		/// <summary>
		/// Reads the target's current member value, passes it through Operate, and stores the
		/// result back on the same component.
		/// </summary>
		protected virtual void Apply(Entity e, object myValue)
		{
			SetTargetValue(e, Operate(myValue, GetTargetValue(e)));
		}
		
		public void ActivateFull(EntityList objects)
		{
			if(Enabled)
			{
				var targets = GetTargets(objects);

				for(int i = 0; i < targets.Count; i++)
					Apply(targets[i]);
			}
		}

		/// <summary>
		/// Owner is set as the filter's user before matching, so filters relative to the owner test
		/// against this component's entity.
		/// </summary>
		public void ActivateFull(Entity target)
		{
			ObjectFilter.User = Owner;
			if(Enabled && ObjectFilter.Matches(target))
				Apply(target);
		}

		public void ActivateWithTime(Entity target)
		{
			ObjectFilter.User = Owner;
			if(Enabled && ObjectFilter.Matches(target))
				ApplyWithTime(target);
		}

		public void ActivateWithTime(EntityList objects)
		{
			if(Enabled)
			{
				var targets = GetTargets(objects);

				for(int i = 0; i < targets.Count; i++)
					ApplyWithTime(targets[i]);
			}
		}

		public object GetTargetValue(Entity e)
		{
			var targetComp = _ComponentSelector.First(e.Components);

			if(targetComp != null)
			{
				var prop = targetComp.GetType().GetProperty(TargetProperty);

				if (prop != null)
					return prop.GetValue(targetComp, null);

				var field = targetComp.GetType().GetField(TargetProperty);
				if (field != null)
					return field.GetValue(targetComp);
			}

			return null;
		}

		/// <summary>
		/// Uses the same lookup order as GetTargetValue, so a property hides a field of the same
		/// name. When neither exists, or no component matches, nothing is written.
		/// </summary>
		public void SetTargetValue(Entity e, object setValue)
		{
			var targetComp = _ComponentSelector.First(e.Components);

			if (targetComp != null)
			{
				var prop = targetComp.GetType().GetProperty(TargetProperty);

				if (prop != null)
				{
					prop.SetValue(targetComp, setValue, null);
					return;
				}

				var field = targetComp.GetType().GetField(TargetProperty);
				if (field != null)
					field.SetValue(targetComp, setValue);
			}
		}

		public List<Entity> GetTargets(EntityList objects)
		{
			ObjectFilter.User = Owner;
			return ObjectFilter.All(objects);
		}
		/// <summary>
		/// UseTimeOnActivate chooses the delta-time-scaled path over applying the full Value once.
		/// </summary>
		public void Activate(EntityList e)
		{
			if (UseTimeOnActivate)
				ActivateWithTime(e);
			else
				ActivateFull(e);
		}
		public void Activate(Entity e)
		{
			if (UseTimeOnActivate)
				ActivateWithTime(e);
			else
				ActivateFull(e);
		}
		/// <summary>
		/// With TargetCollided, only the collided entity is tested against ObjectFilter. Otherwise
		/// the whole session object list is filtered, so one collision can affect every matching
		/// entity.
		/// </summary>
		public void ActivateCollision(Entity collidedWith)
		{
			if (TargetCollided)
				Activate(collidedWith);
			else
				Activate(Global.Session.Objects);
		}
		/// <summary>
		/// With OnUpdate set, runs on all session objects every update, always time-scaled whatever
		/// UseTimeOnActivate says, before the base update.
		/// </summary>
		public override void Update()
		{
			if (OnUpdate)
				ActivateWithTime(Global.Session.Objects);

			base.Update();
		}
		
	}
}
