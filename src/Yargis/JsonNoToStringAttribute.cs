// The game's own marker attribute; it lives in the Newtonsoft.Json namespace where the callers name it, but is not part of the Json.NET package.
using System;

namespace Newtonsoft.Json
{
    /// <summary>
    /// Marks a type that JSON writes as an object with its members, never as the single string
    /// its ToString or type converter would give. Added to the XNA math types at run time through
    /// TypeDescriptor (see SerializationSupport.Register).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, Inherited = true)]
    public sealed class JsonNoToStringAttribute : Attribute
    {
    }
}
