using System.ComponentModel;
using System.Linq;

namespace Yargis
{
    /// <summary>
    /// A criteria which always matches or always fails to match, depending on its boolean value.
    /// </summary>
    /// <typeparam name="SelectionType">The type of object selected for by the collection of criteria.</typeparam>
    [CriteriaDescriptor("Constant", "A criteria that always matches or excludes.")]
    public class ConstantCriteria<SelectionType> : ICriteria<SelectionType>
    {
        bool val;

        /// <summary>
        /// Instantiates a new ConstantCriteria with a value of "Matches" as false.
        /// </summary>
        public ConstantCriteria()
        {
            // A new instance matches nothing until it is set otherwise.
            Value = false;
        }
        /// <summary>
        /// Instantiates a new ConstantCriteria as a copy of an existing criteria.
        /// </summary>
        /// <param name="toCopy">The criteria to copy from.</param>
        public ConstantCriteria(ConstantCriteria<SelectionType> toCopy)
            : base(toCopy)
        {
            Value = toCopy.Value;
        }
        /// <summary>
        /// Instantiates a new ConstantCriteria with whether it matches indicated by the provided value.
        /// </summary>
        /// <param name="_v">If true, this criteria matches all objects, and if false, none.</param>
        public ConstantCriteria(bool _v)
        {
            Value = _v;
        }


        [Description("If true, this criteria matches all objects. If false, this criteria matches no objects.")]
        /// <summary>
        /// If true, this criteria matches all objects. If false, this criteria matches no objects.
        /// </summary>
        public bool Value
        {
            get { return val; }
            set { val = value; }
        }


        /// <summary>
        /// Copies this ConstantCriteria.
        /// </summary>
        /// <returns>A new ConstantCriteria with the same value as this one.</returns>
        public override ICriteria<SelectionType> Copy()
        {
            return new ConstantCriteria<SelectionType>(this);
        }

        /// <summary>
        /// Checks whether this criteria matches the indicated object, based on the value of the criteria, not the
        /// object.
        /// </summary>
        protected override bool Matches(SelectionType obj)
        {
            // The object is ignored; every object gets the same result.
            return Value;
        }
    }
}
