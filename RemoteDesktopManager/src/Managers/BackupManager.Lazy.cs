using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The data source's backup history read lazily, one backup per item, as GetBackupHistory reads it whole.
    /// </summary>
    internal static class BackupManagerLazy
    {
        extension(BackupManager)
        {
            public static Lazy<BackupHistory>[] GetBackupHistoryLazy(BaseConnectionDataSource dataSource) => BackupManager.GetBackupDescriptor(dataSource).GetBackupHistoryLazy();
        }
    }
}
