namespace Daldevel.RemoteDesktopManager.Managers;

using System;

public static partial class ConnectionManager
{
    /// <summary>
    /// Marks that no data source is loaded any more (as log-off does), so the next one selected loads afresh.
    /// </summary>
    public static void ClearLoadedDataSource()
    {
        LoadedDataSourceID = Guid.NewGuid();
    }
}
