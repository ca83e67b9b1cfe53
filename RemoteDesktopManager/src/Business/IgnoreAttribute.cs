using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Marks a property that is a view over another one, so it is skipped when an entry is compared or copied.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IgnoreAttribute : Attribute
    {
    }
}
