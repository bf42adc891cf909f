using System;

namespace Yargis
{
    /// <summary>
    /// Marker with no data; only its presence on a class is meaningful.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class EditorForceUpdateAttribute : Attribute
    {
        /// <summary>
        /// Creates a new instance of <see cref="EditorForceUpdateAttribute"/>
        /// </summary>
        public EditorForceUpdateAttribute() : base()
        {
        }
    }
}
