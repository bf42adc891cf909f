using System;

namespace Yargis
{
    /// <summary>
    /// Modifies a string property to support selecting a particle.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class EditorParticleListAttribute : Attribute
    {
        /// <summary>
        /// Creates a new instance of <see cref="EditorParticleListAttribute"/>
        /// </summary>
        public EditorParticleListAttribute()
            : base()
        {
        }
    }
}
