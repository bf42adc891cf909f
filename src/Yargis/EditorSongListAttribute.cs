using System;

namespace Yargis
{
    /// <summary>
    /// Causes a string to be edited by a song list.
    /// This allows you to select a song's name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class EditorSongListAttribute : Attribute
    {
        /// <summary>
        /// Creates a new instance of <see cref="EditorSongListAttribute"/>
        /// </summary>
        public EditorSongListAttribute() : base()
        {
        }
    }
}
