/*
 * Hands interception to an interceptor component on another entity. On each Operate call,
 * HomeObjectFilter picks the first matching entity in Global.Objects, and HomeComponentFilter
 * picks the first matching component on it. The call is forwarded if that component implements
 * IInterceptorComp. The lookup is repeated on every call, so the target follows whichever entity
 * currently matches.
 */
using System.Linq;

namespace Yargis.Components
{
    /// <summary>
    /// This interceptor forwards to an interceptor found on a remote entity.
    /// </summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay, FriendlyName = "Remote Interceptor", Description = "Intercepts a value on another component with a linked interceptor.")]
    public class RemoteInterceptorComponent : InterceptorComponent<float>
    {
        public RemoteInterceptorComponent() { }

        public RemoteInterceptorComponent(string name) : base(name) { }

        public RemoteInterceptorComponent(string name, ComponentSelector homeCompFilter, EntitySelector homeObjectFilter, ComponentSelector targetCompFilter,
            EntitySelector targetObjectFilter, bool get, bool set)
            : this(name)
        {
            // The target filters go into the inherited ObjectFilter and ValueSelector, while the
            // home filters locate the interceptor that does the work.
            ObjectFilter = targetObjectFilter;
            ValueSelector = targetCompFilter;
            HomeObjectFilter = homeObjectFilter;
            HomeComponentFilter = homeCompFilter;
            IsGetter = get;
            IsSetter = set;
        }

        public RemoteInterceptorComponent(RemoteInterceptorComponent copy)
            : base(copy)
        {
            HomeObjectFilter = copy.HomeObjectFilter;
            HomeComponentFilter = copy.HomeComponentFilter;
        }

        public EntitySelector HomeObjectFilter;
        public ComponentSelector HomeComponentFilter;


        public IInterceptorComp GetRealInterceptor()
        {
            // With no home filter there is no remote interceptor, and both Operate overloads
            // return null.
            if (HomeObjectFilter != null)
            {
                Entity e = HomeObjectFilter.First(Global.Objects);
                if (e != null)
                {
                    var comp = HomeComponentFilter.First(e.Components);
                    // A matched component that is not an interceptor is treated the same as no
                    // match.
                    if (comp is IInterceptorComp)
                        return comp as IInterceptorComp;
                }
            }
            return null;
        }

        public override object Operate(object inputValue)
        {
            var comp = GetRealInterceptor();
            if(comp != null)
                return comp.Operate(inputValue);
            // Returns null, not inputValue, when no remote interceptor resolves.
            return null;
        }

        public override object Operate(IValueComponent interceptedComponent, object inputValue)
        {
            var comp = GetRealInterceptor();
            if (comp != null)
                return comp.Operate(interceptedComponent, inputValue);
            return null;
        }

        public override IEntityComponent Copy()
        {
            return new RemoteInterceptorComponent(this);
        }
    }
}
