/*
 * Intercepts a value on another component by running a Lua script. Each Operate overload pushes a
 * context with this component, the input value and, in the two-argument form, the intercepted
 * component. It then runs Effect and converts the script's first result to ValueType, and pops the
 * context in a finally block. If Run returns nothing, the input value is passed through unchanged.
 */
using System;
using System.ComponentModel;
using Yargis;

namespace Yargis.Components
{
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay,
        FriendlyName = "Lua Interceptor",
        Description = "Intercepts a value on another component with a Lua script.")]
    public class LuaInterceptorComponent<ValueType> : EffectComponent<ValueType>, ICopyable<IEntityComponent>, IDisposable, IEntityComponent, IInterceptorComp, IValueComponent, IGameSerializable
    {
        private bool _IsGetter;
        private bool _IsSetter;
        private ComponentSelector _ValueSelector;

        public LuaInterceptorComponent()
        {
        }

        public LuaInterceptorComponent(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Chains to the name-only constructor, then sets the value, target filter, selector,
        /// script and flags.
        /// </summary>
        public LuaInterceptorComponent(string name, ValueType value,
            LuaRunner effect, ComponentSelector targetComp, EntitySelector selector,
            bool get, bool set)
            : this(name)
        {
            UnModifiedValue = value;
            TargetFilter = selector;
            ValueSelector = targetComp;
            Effect = effect;
            IsGetter = get;
            IsSetter = set;
        }

        public LuaInterceptorComponent(LuaInterceptorComponent<ValueType> copy)
            : base(copy)
        {
            ValueSelector = copy.ValueSelector;
            IsGetter = copy.IsGetter;
            IsSetter = copy.IsSetter;
        }

        public bool IsGetter
        {
            get { return _IsGetter; }
            set { _IsGetter = value; }
        }

        public bool IsSetter
        {
            get { return _IsSetter; }
            set { _IsSetter = value; }
        }

        public ComponentSelector ValueSelector
        {
            get { return _ValueSelector; }
            set { _ValueSelector = value; }
        }

        public override IEntityComponent Copy()
        {
            return new LuaInterceptorComponent<ValueType>(this);
        }

        public object Operate(object inputValue)
        {
            // The context is pushed before the script runs, so the script can read the input. The
            // finally block pops it even if Run or the conversion throws.
            LuaRunner.PushContext(this, null, inputValue, null, null);
            try
            {
                // The script's first value is the replacement; a script that fails (reported by
                // Run) leaves the value as it came in.
                var results = Effect.Run();
                // For example, a first result of 2.0 (a double) with ValueType int converts to 2.
                return results != null ? Convert.ChangeType(results[0], typeof(ValueType)) : inputValue;
            }
            finally
            {
                LuaRunner.PopContext();
            }
        }

        public object Operate(IValueComponent interceptedComponent, object inputValue)
        {
            // Same as the single-argument form, except the intercepted component is passed as the
            // context's second entry.
            LuaRunner.PushContext(this, interceptedComponent, inputValue, null, null);
            try
            {
                // The script's first value is the replacement; a script that fails (reported by
                // Run) leaves the value as it came in.
                var results = Effect.Run();
                return results != null ? Convert.ChangeType(results[0], typeof(ValueType)) : inputValue;
            }
            finally
            {
                LuaRunner.PopContext();
            }
        }
    }
}
