using System;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Extra traits of an enum value or property for the editors that list them (CanNotBeEdited: shown
    /// but not offered for editing).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public sealed class ExtendedPropertyAttribute : Attribute
    {
        public enum PropertyFlag
        {
            CanNotBeEdited,
        }

        public ExtendedPropertyAttribute(PropertyFlag flag)
        {
            this.Flag = flag;
        }

        public PropertyFlag Flag { get; }
    }
}
