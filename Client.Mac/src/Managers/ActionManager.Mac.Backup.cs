using Client;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The macOS form of ViewBackupConfiguration: the AppKit BackupConfigurationViewController shown as a sheet,
    /// where the GTK form (021's ActionManager.Batch.Gtk.cs) runs the GTK BackupConfigurationWindow.
    /// </summary>
    public static partial class ActionManager
    {
        public static bool ViewBackupConfiguration(BaseConnectionDataSource dataSource)
        {
            var form = new BackupConfigurationViewController(dataSource);
            form.RunSheetForController();
            GlobalManager.MainForm.SetControlStates();
            return BackupManager.Current.IsConnected;
        }
    }
}
