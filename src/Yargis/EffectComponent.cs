using System;
using System.ComponentModel;
using System.Collections.Generic;
using XEL;
using Yargis.Network;

namespace Yargis
{
	namespace Components
	{
		/// <summary>
		/// Runs a lua script on activation.
		/// </summary>
		/// <typeparam name="ValueType">The type of value used in this component.</typeparam>
		[ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay, FriendlyName = "Effect", Description = "Performs an effect on activation.")]
		public partial class EffectComponent<ValueType> : ValueComponent<ValueType>, IEffectComponent
		{
			#region Private vars
			LuaRunner _runner;
			
			EntitySelector _filter;
			
			bool _invokable;
			
			bool _onUpdate;
			#endregion

			#region Constructors
			
			/// <summary>
			/// Default ctor.
			/// </summary>
			public EffectComponent() : base(CompNames.EFFECT) { }

			/// <summary>
			/// Ctor.
			/// </summary>
			/// <param name="name">The name of the component, which does not need to be a legal Lua name.</param>
			/// <param name="script">The name of the script for this component.</param>
			public EffectComponent(string name, LuaRunner script) : base(name) { Effect = script; }

			public EffectComponent(string name, ValueType value, LuaRunner script) : this(name, value, script, null, false) { }

			public EffectComponent(string name, ValueType value, LuaRunner script, EntitySelector filter) : this(name, value, script, filter, false) { }

			public EffectComponent(string name, ValueType value, LuaRunner script, EntitySelector filter, bool update) : base(name)
			{
				UnModifiedValue = value;
				Effect = script;
				TargetFilter = filter;
				OnUpdate = update;
			}

			public EffectComponent(LuaRunner script) : this() { Effect = script; }

			public EffectComponent(LuaRunner script, EntitySelector filter) : this(script) { Effect = script; TargetFilter = filter; }
			
			/// <summary>
			/// Copy ctor.
			/// </summary>
			public EffectComponent(EffectComponent<ValueType> toCopy) : base(toCopy)
			{
				// The script runner is cloned so copies never share run state, while the filter is
				// shared by reference.
				if (toCopy.Effect != null)
					Effect = new LuaRunner(toCopy.Effect);
				OnUpdate = toCopy.OnUpdate;
				TargetFilter = toCopy.TargetFilter;
				Invokable = toCopy.Invokable;
			}
			
			#endregion
			#region Lua Helper
			/// <summary>
			/// Used to generate Lua script for affecting a value, such as hp.
			/// </summary>
			/// <param name="compName">Component to affect.</param>
			/// <param name="valName">Value of the component to affect.</param>
			/// <param name="operator">Destructive operator code to use.</param>
			/// <param name="after">Whether to use the original value or modified value.</param>
			/// <param name="useTime">Whether to always multiply the value by frame time.</param>
			/// <returns>The complete Lua snippet that can be inserted in the script of this component.</returns>
			public static string luaBasicAffectValue(string compName, string valName, string _operator, bool after, bool useTime)
			{
				// The snippet is built as prefix, component lookup, an extra HP part when the
				// target is the HP component, then the operator block and the closing text.
				string res = LuaPrefix + compName + LuaCompPostLetters;

				if (compName == CompNames.HP)
					res += LuaCompHPPostLetters;

				// make a block for the value
				string effectValue = LuaOperatorLetters + (useTime ? LuaTimePostLetters : string.Empty);

				// get value
				string componentValue = LuaCompMemberPrefix + valName;

				string valueStatement = string.Empty;

				// Passing true uses the modified value and false the unmodified one; the operator
				// is put between the value read and the value block.
				if (after)
					valueStatement = string.Format(LuaModifiedValueSnippet, componentValue, _operator, effectValue);
				else
					valueStatement = string.Format(LuaUnModifiedValueSnippet, componentValue, _operator, effectValue);

				// put it all together
				res += LuaMiddleLetters + valueStatement;

				res += LuaPostLetters;

				return res;
			}

			/// <summary>
			/// Used to generate Lua script for setting a value to an expression, such as rotation.
			/// </summary>
			/// <param name="loadComp">Component to load values from.</param>
			/// <param name="compVarName">Name of the value to set on the components</param>
			/// <param name="expression">Lu expression to assign to the value.</param>
			public static string luaBasicExpression(string loadComp, string compVarName, string expression)
			{
				string res = LuaExprSnippet + compVarName + LuaLoadCompSnippet + loadComp + LuaLoadCompSnippet2 + compVarName + LuaExprMiddleSnippet + expression + LuaPostLetters;

				return res;
			}
			#endregion

			#region Properties
			
			[Category("Script")]
			public LuaRunner Effect { get { return _runner; } set { _runner = value; } }

			[Description("A filter for potential targets of this effect.")]
			public virtual EntitySelector TargetFilter { get { return _filter; } set { _filter = value; } }

			[Description("Runs the effect on another thread.")]
			[DefaultValue(false)]
			public bool Invokable { get { return _invokable; } set { _invokable = value; } }
			
			[DefaultValue(false)]
			public bool OnUpdate { get { return _onUpdate; } set { _onUpdate = value; } }
			#endregion
			
			#region Activation methods

			/// <summary>
			/// Activates the effect, running the lua script.
			/// </summary>
			/// <param name="e">Object to affect.</param>
			public virtual void Apply(Entity e)
			{
				if (Effect != null && Effect.CanRun)
				{
					// Every run is wrapped in a push and pop of the Lua context, and the pop sits
					// in finally so a failing script never leaves a stale context on the stack.
					LuaRunner.PushContext(this, e, Name + " from " + Owner.Name + " activated");

					try
					{
						Effect.Run();
					}
					finally { LuaRunner.PopContext(); }
				}
			}

			/// <summary>
			/// Activates the effect, running the lua script, on the provided objects.
			/// </summary>
			/// <param name="e">Objects to apply.</param>
			public virtual void Apply(List<Entity> e)
			{
				string desc = Name + " from " + Owner.Name + " activated";

				// Each entity gets its own context, so the script runs once per target; an empty
				// list runs nothing.
				for (int i = 0; i < e.Count; i++)
				{
					LuaRunner.PushContext(this, e[i], desc);

					try
					{
						if (Effect != null && Effect.CanRun)
							Effect.Run();
					}
					finally { LuaRunner.PopContext(); }
				}
			}
			
			public void Activate(Entity e)
			{
				// The filter's User is set to the owner before matching, since the filter is
				// shared between copies and may still point at another owner.
				if (TargetFilter != null)
					TargetFilter.User = Owner;
				
				// With no filter every entity matches.
				if (TargetFilter == null || TargetFilter.Matches(e))
					Apply(e);
			}

			public void Activate(List<Entity> e)
			{
				var targets = e;
				if (TargetFilter != null)
				{
					TargetFilter.User = Owner;
					// Only the entities the filter selects are passed on; the input list itself is
					// left unchanged.
					targets = e.AllSel(TargetFilter);
				}
				Apply(targets);
			}

			public void Activate()
			{
				Activate(Global.Session.Objects);
			}

			#endregion
			
			#region Entity Component methods

			public List<Entity> GetTargets(List<Entity> objects)
			{
				// This needs a TargetFilter; with none set it throws.
				TargetFilter.User = Owner;
				return TargetFilter.All(objects);
			}
			
			public override void Update()
			{
				base.Update();
				
				// With OnUpdate set, the effect fires on every update against all session objects.
				if (Enabled && OnUpdate)
					Activate();
			} // Update
			
			#endregion

			public override IEntityComponent Copy()
			{
				return new EffectComponent<ValueType>(this);
			}
		} // class EffectComponent
	} // namespace Components
} // namespace Yargis
