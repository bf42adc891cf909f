using System;

namespace Yargis
{
    /// <summary>
    /// Shows a selection of the available types for this property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class EditorTypeSelectAttribute : Attribute
    {
        /// <summary>
        /// Creates a new instance of <see cref="EditorTypeSelectAttribute"/>
        /// </summary>
        public EditorTypeSelectAttribute() : base()
        {
        }
    }
}
