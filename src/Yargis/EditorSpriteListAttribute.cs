using System;

namespace Yargis
{
    /// <summary>
    /// Causes a string to be edited by a texture list.
    /// This allows you to select a texture's file name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class EditorSpriteListAttribute : Attribute
    {
        /// <summary>
        /// Creates a new instance of <see cref="EditorSpriteListAttribute"/>
        /// </summary>
        public EditorSpriteListAttribute() : base()
        {
        }
    }
}
