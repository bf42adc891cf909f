/*
 * Intercepts a value on another component by using the arithmetic effect behaviour of
 * OldEffectComponent. It adds two flags, IsGetter and IsSetter, which the full constructor and the
 * copy constructor set after the base constructor has run. Both Operate overloads end in the base
 * Operate, so the intercepted component passed to the two-argument form has no effect on the
 * result.
 */
using System;
using System.ComponentModel;
using Yargis;
using Microsoft.Xna.Framework;

namespace Yargis.Components
{
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay,
        FriendlyName = "Interceptor",
        Description = "Intercepts a value on another component.")]
    public class InterceptorComponent<ValueType> : OldEffectComponent<ValueType>, ICopyable<IEntityComponent>, IDisposable, IEntityComponent, IInterceptorComp, IValueComponent, IGameSerializable
    {
        private bool _IsGetter;
        private bool _IsSetter;

        public InterceptorComponent()
        {
        }

        public InterceptorComponent(string name)
            : base(name)
        {
        }

        public InterceptorComponent(string name, ValueType value)
            : base(name, value)
        {
        }

        public InterceptorComponent(ValueType value)
            : base(value)
        {
        }

        /// <summary>
        /// All effect settings go to the base constructor; only the getter and setter flags are
        /// stored here.
        /// </summary>
        public InterceptorComponent(string name, ValueType value, ArithmeticRole operation, 
            ComponentSelector targetComp, string targetProp, EntitySelector selector,
            bool collision, bool update, bool get, bool set)
            : base(name, value, operation, targetComp, targetProp, selector, collision, update)
        {
            IsGetter = get;
            IsSetter = set;
        }

        /// <summary>
        /// Copies base state through the base constructor, then copies the two flags.
        /// </summary>
        public InterceptorComponent(InterceptorComponent<ValueType> old)
            : base(old)
        {
            IsGetter = old.IsGetter;
            IsSetter = old.IsSetter;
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

        public override IEntityComponent Copy()
        {
            return new InterceptorComponent<ValueType>(this);
        }

        public override object Operate(object input)
        {
            return base.Operate(input);
        }
        /// <summary>
        /// The interceptedComponent argument is ignored; the result depends only on inputValue and
        /// the base operation.
        /// </summary>
        public virtual object Operate(IValueComponent interceptedComponent, object inputValue)
        {
            return Operate(inputValue);
        }
    }
}
