using System;

namespace Yargis
{
    /// <summary>
    /// Causes a string to be edited by a multi-lined text box.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class EditorMultiLineStringAttribute : Attribute
    {
        /// <summary>
        /// Creates a new instance of <see cref="EditorMultiLineStringAttribute"/>
        /// </summary>
        public EditorMultiLineStringAttribute() : base()
        {
        }
    }
}
