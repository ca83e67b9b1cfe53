/*
 * Edits a shortcut entry that switches to another repository. The stored repository ID, name and
 * folder are shown in three text entries, the user can pick a repository in a selection window,
 * and the picked repository is written back on save. The chosen repository is held in vaultEntity.
 * It is looked up from the data source when the view loads and replaced when the browse window
 * returns OK. Saving reads that field, not the ID text box, so typing an ID by hand has no effect
 * on what is stored.
 */
using System.Linq;
using Client.Utils;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.ShortcutSettings
{
    [EditorForTypeDescriptor(typeof(RepositoryConnectionTypeDescriptor))]
    public class RepositoryConnectionSettingsView : BaseConnectionSettingsView
    {
        [UI] private readonly Entry txtVaultID = null;
        [UI] private readonly Entry txtName = null;
        [UI] private readonly Entry txtFolder = null;

        private readonly BaseConnectionDataSource dataSource = null;
        private RepositoryEntity vaultEntity = null;

        public RepositoryConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode mode) : base(engine, connection, mode, GetResourceName())
        {
            // dataSource must be assigned before LoadSettings runs, because LoadSettings uses it
            // for the repository lookup.
            this.dataSource = Engine.DataSource;
            LoadSettings();
        }

        private void LoadSettings()
        {
            // The lookup runs only when an ID is stored. With no ID, vaultEntity stays null, and
            // saving a SwitchRepository entry fails validation until a repository is browsed.
            if (!string.IsNullOrEmpty(Connection.SwitchRepositoryID))
            {
                vaultEntity = this.dataSource.Security.GetRepository(Connection.SwitchRepositoryID);
            }

            txtVaultID.Text = Connection.SwitchRepositoryID;
            txtName.Text = Connection.SwitchRepositoryName;
            txtFolder.Text = Connection.SwitchRepositoryFolder;
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // For any other connection type the repository ID is cleared and the save succeeds
            // without validation. The stored name and folder are left as they were.
            if (connectionToSave.ConnectionType != ConnectionType.SwitchRepository)
            {
                connectionToSave.SwitchRepositoryID = string.Empty;
                return true;
            }

            if (this.vaultEntity == null)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheRepositoryIsRequired, this.txtVaultID);
                return false;
            }

            // The ID and name come from the selected entity, not from the text entries; only the
            // folder is taken as typed.
            connectionToSave.SwitchRepositoryID = vaultEntity.IDString;
            connectionToSave.SwitchRepositoryName = vaultEntity.Name;
            connectionToSave.SwitchRepositoryFolder = txtFolder.Text;

            return true;
        }

        private void OnBrowseRepository(object sender, System.EventArgs args)
        {
            var allVaults = RepositoryManager.Repositories;

            RepositoryEntity selectedRepository = null;

            // Preselects the repository whose ID string equals the current ID text, so the window
            // opens on it. An empty list or no match leaves it null.
            if (allVaults != null && allVaults.Length > 0)
            {
                selectedRepository =
                    allVaults.FirstOrDefault(repo => repo.ID.ToString() == this.txtVaultID.Text);
            }

            using (SelectRepositoryWindow sourceVaultWindow =
                new SelectRepositoryWindow(this.dataSource.Engine, allVaults, selectedRepository, false, false))
            {
                // Any response other than OK keeps the previous selection and text unchanged. The
                // folder entry is never touched here.
                if (sourceVaultWindow.Run() == (int)ResponseType.Ok)
                {
                    this.vaultEntity = sourceVaultWindow.FavoriteVaultEntity.Repository;
                    this.txtName.Text = sourceVaultWindow.FavoriteVaultEntity.Name;
                    this.txtVaultID.Text = sourceVaultWindow.FavoriteVaultEntity.IDString;
                }
            }
        }
    }
}
