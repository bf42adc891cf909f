using System;

namespace Yargis
{
    /// <summary>
    /// Allows <see cref="XNAEditor"/> to allow custom editing of an audio cue.
    /// Adds two buttons, Open and Play. Open opens a file dialog, play plays the current sound. Sets
    /// the sound as the default sound. Works on all property types, <see cref="Audio.CSBuffer"/> is the
    /// audio type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class EditorOggAudioCustomAttribute : Attribute
    {
        /// <summary>
        /// Creates a new instance of <see cref="EditorOggAudioCustomAttribute"/>
        /// </summary>
        public EditorOggAudioCustomAttribute() : base()
        {
        }
    }
}
