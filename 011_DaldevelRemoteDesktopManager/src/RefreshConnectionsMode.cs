using System;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// With Flags, Normal is 0 and so cannot be tested with HasFlag.
    /// </summary>
    [Flags]
    public enum RefreshConnectionsMode
    {
        Normal = 0,
        Force = 1
    }
}
