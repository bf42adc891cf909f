using System;

namespace Yargis
{
    /// <summary>
    /// Indicates when a property should be handled as an
    ///  actual string regardless of the existence of a 
    ///  ReferenceIdListAttribute.
    /// 
    /// This also bypasses the normal IDEditor type, so
    ///  changing a property that has this attribute loses
    ///  a lot of the automatic extrapolation done by
    ///  IDEditor.
    /// </summary>
    [AttributeUsage( AttributeTargets.Property, AllowMultiple = false )]
    public sealed class IDEditorListIgnoreAttribute : System.Attribute
    {
    }
}
