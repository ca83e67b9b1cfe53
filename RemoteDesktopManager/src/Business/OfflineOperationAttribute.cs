using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Marks a property that the offline cache records as a pending change.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OfflineOperationAttribute : Attribute
    {
    }
}
