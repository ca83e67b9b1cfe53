/*
 * Hosts a BackupDataSourceView inside a modal dialog for one data source. The view is loaded at
 * construction, in migration mode if asked, and OK saves its settings back into that same data
 * source object before the application options are saved.
 */
using Client.Views.DataSources;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using System;

namespace Client.Windows
{
    public class BackupConfigurationWindow : BaseModalDialog
    {
        [Gtk.Builder.Object] private readonly Gtk.Box boxSettings = null;

        private readonly BaseConnectionDataSource dataSource;
        private readonly BackupDataSourceView backupDataSourceView = new BackupDataSourceView();

        public BackupConfigurationWindow(BaseConnectionDataSource dataSource, bool isMigration = false) : base("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/BackupConfigurationWindow.cs")
        {
            this.dataSource = dataSource;
            backupDataSourceView.LoadDataSource(dataSource, isMigration);
            boxSettings.Add(backupDataSourceView);
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Invalid settings keep the dialog open with nothing saved.
            if (!backupDataSourceView.ValidateDataSource())
            {
                return;
            }

            // The data source is updated before the sensitive options are saved, then the dialog
            // answers Ok and hides itself.
            backupDataSourceView.SaveDataSource(dataSource);
            OptionManager.SaveOptionsSensitive();

            Respond(Gtk.ResponseType.Ok);
            Hide();
        }

    }
}
