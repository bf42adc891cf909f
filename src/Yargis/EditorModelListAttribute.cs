using System;
using System.Linq;

namespace Yargis
{
    /// <summary>
    /// Modifies a string property to own a model list. This means it is a model name
    /// from the models library.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class EditorModelListAttribute : Attribute
    {
        /// <summary>
        /// Creates a new instance of <see cref="EditorModelListAttribute"/>
        /// </summary>
        public EditorModelListAttribute() : base()
        {
        }
    }
}
