// Stand-in for PlazSharp's SerializeIgnoreReadOnlyAttribute: a property marker read by JSON.
using System;

namespace PlazSharp.Serialization
{
    /// <summary>
    /// Serialize this property even though it is marked [ReadOnly(true)] for the editor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public sealed class SerializeIgnoreReadOnlyAttribute : Attribute
    {
    }
}
