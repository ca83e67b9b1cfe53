using System;

namespace Daldevel.RemoteDesktopManager.Business.Connections.Attributes
{
    /// <summary>
    /// Marks a property whose value is protected as the given kind when the entry is stored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SensitivePropertyAttribute : Attribute
    {
        public SensitivePropertyAttribute(SensitivePropertyType type)
        {
            this.Type = type;
        }

        public SensitivePropertyType Type { get; }
    }
}
