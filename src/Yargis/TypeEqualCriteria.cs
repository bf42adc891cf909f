using System;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Yargis
{
    /// <summary>
    /// Criteria that matches an object by checking its type.
    /// </summary>
    [CriteriaDescriptor("Type Equals", "Matches based on whether the target's type is the given type.")]
    public class TypeEqualCriteria<SelectionType> : ICriteria<SelectionType>
    {
        #region Constructors

        /// <summary>
        /// Default TypeCriteria constructor.
        /// </summary>
        public TypeEqualCriteria()
        {
            this.EqualityCheck = null;
        }
        /// <summary>
        /// Copy constructor.
        /// </summary>
        public TypeEqualCriteria(TypeEqualCriteria<SelectionType> toCopy)
            : base(toCopy)
        {
            this.EqualityCheck = toCopy.EqualityCheck;
        }
        /// <summary>
        /// Constructs criteria that will match to the given class.
        /// </summary>
        /// <param name="mustBeEqualTo">Matches will be equal to this type.</param>
        public TypeEqualCriteria(Type mustBeEqualTo)
        {
            this.EqualityCheck = mustBeEqualTo;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Type of the target.
        /// </summary>
        [Browsable(false)]
        public Type EqualityCheck
        { get; set; }

        /// <summary>
        /// Not serialized; it is a name-based view of EqualityCheck for the editor.
        /// </summary>
        [IgnoreDataMember]
        [Description("Full type name to require.")]
        [EditorTypeSelect]
        public string EqualityCheckType
        {
            get
            {
                // A null type shows as an empty string in the editor.
                if (EqualityCheck == null)
                    return "";
                return EqualityCheck.ToString();
            }
            set
            {
                // Lookup ignores case and does not throw; a name that cannot be resolved sets
                // EqualityCheck to null.
                EqualityCheck = Type.GetType(value, false, true);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets a copy of the Criteria.
        /// </summary>
        /// <returns>Copy of the Criteria.</returns>
        public override ICriteria<SelectionType> Copy()
        {
            return new TypeEqualCriteria<SelectionType>(this);
        }

        /// <summary>
        /// Determines if the object matches the given criteria.
        /// </summary>
        /// <param name="obj">Object to check.</param>
        /// <returns>True if the object matches, false otherwise.</returns>
        protected override bool Matches(SelectionType obj)
        {
            // With no type set, nothing matches.
            if (EqualityCheck == null)
                return false;
            // IsInstanceOfType also accepts subclasses and implementers, not just the exact type,
            // and returns false for null.
            return EqualityCheck.IsInstanceOfType(obj);
        }

        #endregion

        #region Implicit Conversions

        /// <summary>
        /// Converts from a TypeEqualCriteria to a Type.
        /// </summary>
        /// <param name="type">The source TypeEqualCriteria to convert.</param>
        /// <returns>The converted Type.</returns>
        public static implicit operator Type(TypeEqualCriteria<SelectionType> type)
        {
            // Throws on a null criteria because EqualityCheck is read directly.
            return type.EqualityCheck;
        }
        /// <summary>
        /// Converts from a Type to a TypeEqualCriteria.
        /// </summary>
        /// <param name="type">The source Type to convert.</param>
        /// <returns>The converted TypeEqualCriteria.</returns>
        public static implicit operator TypeEqualCriteria<SelectionType>(Type type)
        {
            return new TypeEqualCriteria<SelectionType>(type);
        }

        #endregion
    }
}
