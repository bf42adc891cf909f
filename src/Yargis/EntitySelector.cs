/*
 * Builds Selector<Entity> instances from entity criteria: relationship presets, component-presence
 * tests and combinations of existing selectors. Each static member returns a new selector, so
 * callers can extend the result without touching selectors handed out earlier.
 */
using System;
using System.Linq;

namespace Yargis
{
    public class EntitySelector : Selector<Entity>
    {
        public EntitySelector() { }

        public EntitySelector(EntitySelector toCopy) : base(toCopy) { }

        public EntitySelector(params ICriteria<Entity>[] criteria)
            : base(criteria)
        { }

        public static EntitySelector Self
        {
            get
            {
                return new EntitySelector(RelationshipCriteria.Self);
            }
        }

        public static EntitySelector Parent
        {
            get
            {
                return new EntitySelector(RelationshipCriteria.Parent);
            }
        }

        public static EntitySelector Children
        {
            get
            {
                return new EntitySelector(RelationshipCriteria.Children);
            }
        }

        /// <summary>
        /// All Has overloads end here: the component filter is wrapped in a HasComponentCriteria
        /// and becomes the new selector's only criterion.
        /// </summary>
        public static EntitySelector Has(ComponentSelector compFilter)
        {
            return new EntitySelector(new HasComponentCriteria(compFilter));
        }

        public static EntitySelector Has(Type compType)
        {
            return Has(new ComponentSelector(compType));
        }

        public static EntitySelector Has(string compName)
        {
            return Has(new ComponentSelector(compName));
        }

        /// <summary>
        /// ComponentSelector takes the name before the type, the reverse of this method's parameter
        /// order.
        /// </summary>
        public static EntitySelector Has(Type compType, string compName)
        {
            return Has(new ComponentSelector(compName, compType));
        }

        public static EntitySelector Union(EntitySelector first, EntitySelector second)
        {
            // Adds second to a new selector built from first, rather than to first itself.
            var union = new EntitySelector(first);
            union.Add(second);
            return union;
        }

        /// <summary>
        /// Reports only how many criteria the selector holds, not what they test.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[EntitySelector: Criteria Count={0}]", Criteria.Count);
        }
    }
}
