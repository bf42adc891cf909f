// The game's hook for rewriting the assembly names found in serialized type names.
namespace Yargis
{
    /// <summary>Rewrites the type and assembly name of a serialized type before the type is looked up.</summary>
    public delegate void AssemblyNameReplacer(ref string typeName, ref string assemblyName);

    public static class AssemblyReplace
    {
        /// <summary>Installed by SerializationSupport.Register; null until then.</summary>
        public static AssemblyNameReplacer Hook;
    }
}
