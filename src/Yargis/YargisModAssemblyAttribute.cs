using System;
using System.Reflection;

namespace Yargis
{
    // Identifies an assembly containing a mod (implements IYargisMod)
    [AttributeUsage(AttributeTargets.Assembly,AllowMultiple=false)]
    public sealed class YargisModAssemblyAttribute : Attribute
    {
        /// <summary>
        /// Marker only: it carries no data, and at most one may be applied per assembly.
        /// </summary>
        public YargisModAssemblyAttribute() : base()
        {
            
        }
    }
}
