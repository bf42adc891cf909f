/*
 * Builds selectors over entity components from a name criteria, a type-equality criteria, both,
 * none, or any given list, all handed to the base Selector. Implicit conversions let a plain
 * string or Type stand wherever a ComponentSelector is expected.
 */
using System;
using System.Linq;
using Yargis.Components;

namespace Yargis
{
    /// <summary>
    /// Defines a collection of criteria that components must match to be considered a match for a component operation.
    /// </summary>
    public class ComponentSelector : Selector<IEntityComponent>
    {
        /// <summary>
        /// Passes two criteria to the base, the name criteria first and then the type criteria.
        /// </summary>
        public ComponentSelector(string name, Type type)
            : base(new RegexCriteria<IEntityComponent>(name), new TypeEqualCriteria<IEntityComponent>(type))
        { }

        public ComponentSelector(Type type)
            : base(new TypeEqualCriteria<IEntityComponent>(type))
        { }

        public ComponentSelector(string name)
            : base(new RegexCriteria<IEntityComponent>(name))
        { }
        
        public ComponentSelector() : base() { }

        public ComponentSelector(ComponentSelector toCopy) : base(toCopy) { }
        public ComponentSelector(params ICriteria<IEntityComponent>[] criteria) : base(criteria) { }

        /// <summary>
        /// Turns a string into a name-only selector, the same as the single-string constructor.
        /// </summary>
        public static implicit operator ComponentSelector(string name)
        {
            return new ComponentSelector(name);
        }

        public static implicit operator ComponentSelector(Type type)
        {
            return new ComponentSelector(type);
        }

        public override string ToString()
        {
            // Reports only how many criteria are held; a selector built from a name and a type
            // gives "Match 2 Criteria".
            return string.Format("Match {0} Criteria", Criteria.Count);
        }
    }
}
