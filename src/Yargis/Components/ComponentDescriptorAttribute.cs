/*
 * Holds the category, display name and description for a component class, at most one per class.
 */
using System;

namespace Yargis.Components
{
    /// <summary>
    /// For defining yargis-specific metadata about the component.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ComponentDescriptorAttribute : Attribute
    {
        /// <summary>
        /// Used with named property setters, as on the component classes above.
        /// </summary>
        public ComponentDescriptorAttribute()
        { }

        /// <summary>
        /// Sets all three values positionally.
        /// </summary>
        public ComponentDescriptorAttribute(ComponentCategory category, string friendlyName, string description)
        {
            ComponentCategory = category;
            FriendlyName = friendlyName;
            Description = description;
        }

        private ComponentCategory componentCategory;
        public ComponentCategory ComponentCategory
        {
            get { return componentCategory; }
            set { componentCategory = value; }
        }

        private string friendlyName;
        public string FriendlyName
        {
            get { return friendlyName; }
            set { friendlyName = value; }
        }

        private string description;
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
    }
}
