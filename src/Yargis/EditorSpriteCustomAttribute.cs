using System;

namespace Yargis
{
    /// <summary>
    /// Modifies the editor so that a sprite is loaded using the ResourceLoader.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class EditorSpriteCustomAttribute : Attribute
    {
        /// <summary>
        /// Creates a new instance of <see cref="EditorSpriteCustomAttribute"/>
        /// </summary>
        public EditorSpriteCustomAttribute()
            : base()
        {
        }
    }
}
