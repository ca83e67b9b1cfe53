using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Backup to the maker's online backup service. The service is not reachable from this build, so
    /// the descriptor keeps the base answers: not configured, and every operation fails.
    /// </summary>
    public class OnlineBackupDescriptor : BackupDescriptor
    {
        public OnlineBackupDescriptor() : base(BackupConnectionType.Online)
        {
            Name = StaticResources.DaldevelOnlineBackup;
        }
    }
}
