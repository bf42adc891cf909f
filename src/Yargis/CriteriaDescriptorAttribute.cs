using System;

namespace Yargis
{
    /// <summary>
    /// Describes a criteria to be used with a Selector.
    /// </summary>
    /// <remarks>Used for serialization/deserialization purposes.</remarks>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class CriteriaDescriptorAttribute : Attribute
    {
        /// <summary>
        /// Read to show and serialize criteria types by name.
        /// </summary>
        private string friendlyName;
        private string description;

        /// <summary>
        /// Instantiates a new descriptor for a criteria object.
        /// </summary>
        /// <param name="friendlyName">The friendly name of the criteria.</param>
        /// <param name="desc">The description.</param>
        public CriteriaDescriptorAttribute(string friendlyName, string desc)
        {
            FriendlyName = friendlyName;
            Description = desc;
        }

        /// <summary>
        /// The friendly name of the criteria.
        /// </summary>
        public string FriendlyName
        {
            get { return friendlyName; }
            set { friendlyName = value; }
        }
        /// <summary>
        /// The description of the criteria.
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
    }
}
