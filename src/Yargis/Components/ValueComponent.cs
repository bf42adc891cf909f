using System;
using System.Collections.Generic;
using CoreClasses;
using XEL;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Yargis.Components
{
    /// <summary>
    /// Represents a component that has a value. Provides interceptor support
    /// for get and set. Note this is the base class for the 
    /// TypeSwitch.cs file generated ValueComponent types.  
    /// </summary>
    /// <typeparam name="ValueType">The type of value stored.</typeparam>

    [ComponentDescriptor(ComponentCategory.Gameplay, "Value",
    "Stores a value, such as a number or a vector.")]
    public class ValueComponent<ValueType> : EntityComponent, ICopyable<IEntityComponent>, IDisposable,
        IEntityComponent, IValueComponent, IGameSerializable
    {

        /// <summary>
        /// Temp storage for the value over time
        /// </summary>
        protected ValueType _value;

        /// <summary>
        /// Creats a new instance of a ValueComponent.
        /// </summary>
        public ValueComponent()
        {
            // New instances run interceptors by default, matching the DefaultValue(true) on
            // UseInterceptors, whereas the backing field starts out false.
            UseInterceptors = true;
        }

        /// <summary>
        /// copy constructor, doesn't deep clone the value.
        /// </summary>
        /// <param name="toCopy">the instance to clone</param>
        public ValueComponent(ValueComponent<ValueType> toCopy)
            : base(toCopy)
        {
            // Reference-type values end up shared between the copy and the original.
            _value = toCopy._value;
            UseInterceptors = toCopy.UseInterceptors;
            IgnoreAsProperty = toCopy.IgnoreAsProperty;
            ShowAs = toCopy.ShowAs;
            ChangeScript = toCopy.ChangeScript;
        }

        /// <summary>
        /// Creates an instance with a name, and uses interceptors.
        /// </summary>
        /// <param name="name">the name</param>
        public ValueComponent(string name)
            : base(name)
        {
            UseInterceptors = true;
        }

        /// <summary>
        /// Creates a specific instance of a component with a name.
        /// </summary>
        /// <param name="name">general category</param>
        /// <param name="value">the value</param>
        public ValueComponent(string name, ValueType value) 
            : base(name)
        {
            _value = value;
            UseInterceptors = true;
        }

        /// <summary>
        /// Creates a specific instance of a component 
        /// </summary>
        /// <param name="value">the value</param>
        public ValueComponent(ValueType value)
        {
            _value = value;
            UseInterceptors = true;
        }

        bool ignoreAsProperty = false;
        /// <summary>
        /// Whether to ignore for display in the hangar. False to display.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(false)]
        [Description("Whether to ignore for display in the hangar. False to display.")]
        public bool IgnoreAsProperty
        {
            get { return ignoreAsProperty; }
            set { ignoreAsProperty = value; }
        }

        ShowAsFormat showAs = ShowAsFormat.Number;
        /// <summary>
        /// Gets or sets how to show this value's display text.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(ShowAsFormat.Number)]
        [Description("How the value is displayed (as a number, as a percentage, as money, in kilos, etc.)")]
        public ShowAsFormat ShowAs
        {
            get { return showAs; }
            set { showAs = value; }
        }

        #region Value

        /// <summary>
        /// Typeless value. Just here to make it easier to develop with.
        /// </summary>
        [Browsable(false)]
        [IgnoreDataMember]
        public object TypelessValue
        {
            get { return Value; }
            set { Value = (ValueType)value; }
        }

        /// <summary>
        /// Gets or sets the Value. 
        /// The value returned is the "interceptor-processed" value.
        /// The value set is the value set, unless <see cref="UseInterceptors"/> is true,
        /// in which case the change in value is passed through the interceptors.
        /// </summary>
        [IgnoreDataMember]
        [Description("Set or retrieve the value. UseInterceptors will intercept this property.")]
        [ReadOnly(true)]
        public virtual ValueType Value 
        {
            get 
            {
                if (UseInterceptors)
                {
                    return ModifiedValue; // run for interceptors
                }
                else
                {
                    return UnModifiedValue; // return the real stored value
                }
            }
            set 
            {
                // For arithmetic types, a set becomes a delta (new minus stored) sent through
                // Change, so set interceptors scale the change rather than the absolute value.
                // Other types are stored directly.
                if (UseInterceptors && ArithmeticExt.IsArithmeticType(typeof(ValueType)))
                { // getting here means we are settings
                    Change = (ValueType)ArithmeticExt.Evaluate(
                        ArithmeticRole.Subtrahend,
                        UnModifiedValue, value
                        );
                }
                else
                {
                    UnModifiedValue = value;
                }
            }
        }
        #endregion


        #region Change

        /// <summary>
        /// Whether the change script will run
        /// </summary>
        [Browsable(false)]
        public bool UseChangeScript
        {
            // The change script needs an Owner as well as a runnable script.
            get { return ChangeScript != null && ChangeScript.CanRun && Owner != null; }
        }

        LuaRunner _changeScript;
        /// <summary>
        /// The change script will be run after the value changes.
        /// It may alter the value further.
        /// </summary>
        [Category("Change")]
        public LuaRunner ChangeScript 
        {
            get { return _changeScript; }
            set { _changeScript = value; }
        }

        bool _useInterceptors = false;
        /// <summary>
        /// Whether to run the "real" value through interceptors before gets, and changes.
        /// You can still get and set the "real" value to use interceptors.
        /// </summary>
        [Category("Change")]
        [Description("Whether interceptors should be fired when the value is changed. Only works for float and vector types.")]
        [DefaultValue(true)]
        public bool UseInterceptors
        {
            get { return _useInterceptors; }
            set { _useInterceptors = value; }
        }


        /// <summary>
        /// Sets the value without needing to retrieve it first.
        /// The change value will be subject to interceptors.
        /// </summary>
        [Category("Change")]
        [Description("Changes the Value, using interceptors if enabled. Only works for float and vector types.")]
        public virtual ValueType Change
        {
            set
            {
                // The delta passes through set interceptors before it is added to the stored
                // value. For example, stored 10 and a set to 14 give a delta of 4; a setter
                // doubling it stores 18.
                if ( UseInterceptors )
                    UnModifiedValue = (ValueType)ArithmeticExt.Evaluate(ArithmeticRole.Addend,
                              UnModifiedValue, ProcessInterceptorsSet(value));
                else
                    UnModifiedValue = (ValueType)ArithmeticExt.Evaluate(ArithmeticRole.Addend,
                          UnModifiedValue, value);
            }
        }
        #endregion



        /// <summary>
        /// Gets or sets the unmodified value. interceptors will not be considered.
        /// <b>Use ModifiedValue or Value to get interceptor processed values.</b>
        /// </summary>
        [Description("The value, without interceptors. ChangeScript will still be run if changed.")]
        public ValueType UnModifiedValue
        {
            get 
            {
                return _value;
            }
            set 
            {
                // The previous value is captured before overwriting, so the change script receives
                // both the old and the new value.
                object previous = _value;
                _value = value;
                
                if (UseChangeScript)
                {
                    // PopContext is in a finally block so a failing script never leaves its
                    // context pushed for later runs.
                    LuaRunner.PushContext(this, null, previous, _value, Name + " value");
                    try
                    {
                        ChangeScript.Run();
                    }
                    finally
                    {
                        LuaRunner.PopContext();
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets the modified value. interceptors will be considered.
        /// </summary>
        [Browsable(false), IgnoreDataMember]
        [Description("The value, with interceptors applied.")]
        public ValueType ModifiedValue
        {
            get { return ProcessInterceptorsGet(_value); }
            // This writes the field directly, so unlike UnModifiedValue it never fires the change
            // script.
            set { _value = ProcessInterceptorsSet(value); }
        }

        /// <summary>
        /// Retrieves all interceptors on this component's owner, and returns them in a collection
        /// if they reference this specifically.
        /// </summary>
        /// <returns>a collection of references to this specific interceptors</returns>
        public ComponentList GetInterceptors()
        {
            // Without an Owner there are no interceptors; callers treat the null result as "no
            // interceptors".
            if (Owner != null)
            {
                ComponentList comps = Owner.Components.GetAll<IInterceptorComp>();
                // Iterates backwards so that removing entries does not skip the next item.
                for (int i = comps.Count - 1; i > -1; i--)
                {
                    IInterceptorComp comp = comps[i] as IInterceptorComp;

                    if (comp == null
                        || comp.ValueSelector == null
                        || comp.ValueSelector.Matches(this) == false)
                    { // it may reference another one of my components. it is not an interceptor at all
                        // or the valueselector does not match this instance.
                        comps.Remove(comps[i]);
                    }
                }
                return comps;
            }
            return null;
        }

        /// <summary>
        /// Processes this instance's get interceptors, allowing the
        /// outgoing value to be most likely changed (eg a multiplier).
        /// </summary>
        /// <param name="outgoing">the outgoing value to modify</param>
        /// <returns>the modified value or the given value if there are no interceptors</returns>
        public ValueType ProcessInterceptorsGet(ValueType outgoing)
        {
            ValueType result = outgoing;
            ComponentList interceptors = GetInterceptors();
            if (interceptors != null)
            {
                // Interceptors run in component-list order, each feeding its result to the next,
                // so order matters when additive and multiplicative interceptors are mixed.
                for (int i = 0; i < interceptors.Count; i++)
                {
                    IInterceptorComp comp = interceptors[i] as IInterceptorComp;
                    if (comp != null && comp.IsGetter)
                    {
                        result = (ValueType)comp.Operate(result);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Processes this instance's set interceptors, allowing the
        /// incoming value to be most likely changed (eg a multiplier).
        /// </summary>
        /// <param name="incoming">the incoming value to modify</param>
        /// <returns>the modified value or the given value if there are no interceptors</returns>
        public ValueType ProcessInterceptorsSet(ValueType incoming)
        {
            ValueType result = incoming;
            ComponentList interceptors = GetInterceptors();
            if (interceptors != null)
            {
                for (int i = 0; i < interceptors.Count; i++)
                {
                    IInterceptorComp comp = interceptors[i] as IInterceptorComp;
                    if (comp != null && comp.IsSetter)
                    {
                        result = (ValueType)comp.Operate(result);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Processes this instance's get interceptors, allowing the
        /// outgoing value to be most likely changed (eg a multiplier).
        /// </summary>
        /// <param name="outgoing">the outgoing value to modify</param>
        /// <returns>the modified value or the given value if there are no interceptors</returns>
        public object ProcessInterceptorsGet(object outgoing)
        {
            return ProcessInterceptorsGet((ValueType)outgoing);
        }

        /// <summary>
        /// Processes this instance's set interceptors, allowing the
        /// incoming value to be most likely changed (eg a multiplier).
        /// </summary>
        /// <param name="incoming">the incoming value to modify</param>
        /// <returns>the modified value or the given value if there are no interceptors</returns>
        public object ProcessInterceptorsSet(object incoming)
        {
            return ProcessInterceptorsSet((ValueType)incoming);
        }


        /// <summary>
        /// Returns a copy of this instance.
        /// </summary>
        /// <returns>a copy of this instance</returns>
        public override IEntityComponent Copy()
        {
            return new ValueComponent<ValueType>(this);
        }

        /// <summary>
        /// Gets the display format of this component
        /// </summary>
        /// <returns>a string</returns>
        public string GetDisplayValue()
        {
            return ShowAs.FormatValue<ValueType>(Value);
        }
    }
}
