using System;

namespace Suo
{
    /// <summary>
    /// Names an interaction command class under an external name and type name. Nothing in the
    /// program reads it; it only documents the mapping.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ObjMemberAttribute : Attribute
    {
        public string Name { get; set; }

        public string Type { get; set; }
    }
}
