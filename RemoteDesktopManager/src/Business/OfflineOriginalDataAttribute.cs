using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Marks a property whose value as last read from the data source is kept for the offline cache.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OfflineOriginalDataAttribute : Attribute
    {
    }
}
