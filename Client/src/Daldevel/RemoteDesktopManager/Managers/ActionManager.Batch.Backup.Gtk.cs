using Client.Windows;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The GTK form of ViewBackupConfiguration (moved whole from ActionManager.Batch.cs): runs the GTK backup configuration
    /// window. The macOS form, built in its place, is 024's src/Managers/ActionManager.Mac.Backup.cs.
    /// </summary>
    public static partial class ActionManager
    {
        public static bool ViewBackupConfiguration(BaseConnectionDataSource dataSource)
        {
            using var form = new BackupConfigurationWindow(dataSource);
            form.Run();
            UIManager.FrmMain.SetControlStates();
            return BackupManager.Current.IsConnected;
        }
    }
}
