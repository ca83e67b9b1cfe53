/*
 * Bit flags for how connections are refreshed; values combine with |, so Force | ClearCache is 1 +
 * 64 = 65.
 */
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Flags]
    public enum RefreshConnectionsMode
    {
        /// <summary>
        /// Zero sets no bit, so HasFlag(Normal) is true for any value.
        /// </summary>
        Normal = 0,
        Force = 1,
        Default = 2,
        DataSource = 4,
        Folder = 8,
        /// <summary>
        /// None is bit 16, not zero, so it combines like any other flag.
        /// </summary>
        None = 16,
        ForceRefresh = 32,
        ClearCache = 64,
        RegularRefreshAll = 128,
        DatasourceOnly = 256,
        ShowOptions = 512,
        ClearRepositoryCache = 1024,
    }
}
