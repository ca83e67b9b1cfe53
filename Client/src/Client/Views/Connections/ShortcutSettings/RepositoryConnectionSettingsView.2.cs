/*
 * Edits a shortcut that switches to another repository, called a vault in the code. The
 * constructor resolves the connection's data source, then shows the stored ID, name and folder.
 * The chosen RepositoryEntity is kept in vaultEntity, set either from the stored ID or by the
 * browse dialog. SaveInConnection takes the ID and name from that entity and the folder from its
 * text box.
 */
using System;
using System.Linq;

using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Services;
using Client.Utils;
using Client.Windows.Select;

namespace Client.Views.Connections.ShortcutSettings
{
    [EditorForTypeDescriptor(typeof(RepositoryConnectionTypeDescriptor))]
    public class RepositoryConnectionSettingsView : BaseConnectionSettingsView
    {
        private readonly BaseConnectionDataSource dataSource;
        
        public RepositoryConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode mode) : base(
            engine, connection, mode)
        {
            // The data source must be resolved before LoadSettings, which looks up the stored
            // repository through its Security object, and before browsing, which passes its engine
            // to the dialog.
            dataSource = DataSourceManager.FromConnection(connection);
            
            LoadSettings();
        }

        private void LoadSettings()
        {
            if (!string.IsNullOrEmpty(Connection.SwitchRepositoryID))
            {
                // vaultEntity stays null when no ID is saved. Save relies on this to detect a
                // missing vault.
                vaultEntity = dataSource.Security.GetRepository(Connection.SwitchRepositoryID);
                
            }
            
            // The boxes show the stored strings as saved, whatever the lookup above returned.
            txtVaultID.Text = Connection.SwitchRepositoryID;
            txtName.Text = Connection.SwitchRepositoryName;
            txtFolder.Text = Connection.SwitchRepositoryFolder;
            
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // For any other connection type the repository ID is cleared and the save succeeds;
            // name and folder are left as they were.
            if (connectionToSave.ConnectionType != ConnectionType.Repository)
            {
                connectionToSave.SwitchRepositoryID = string.Empty;
                return true;
            }

            // A vault is required in every mode, so vaultEntity is never null past this check.
            if (vaultEntity == null)
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheRepositoryIsRequired, txtVaultID);
                return false;
            }
            
            // ID and name come from the entity, not from the text boxes, so typing into txtVaultID
            // or txtName does not change what is saved; only the folder is read from its box.
            connectionToSave.SwitchRepositoryID = vaultEntity.IDString;
            connectionToSave.SwitchRepositoryName = vaultEntity.Name;
            connectionToSave.SwitchRepositoryFolder = txtFolder.Text;
            
            return true;
        }

        [UI] private readonly Gtk.Entry txtVaultID = null;
        [UI] private readonly Gtk.Entry txtName = null;
        [UI] private readonly Gtk.Entry txtFolder = null;

        private RepositoryEntity vaultEntity;
       
        #region Event raised

        private void OnBrowseRepository(object sender, EventArgs args)
        {
            RepositoryEntity[] repos = RepositoryManager.Repositories;
            // The repository whose ID string equals the txtVaultID text is passed as the current
            // one; with no match it is null.
            RepositoryEntity currentRepository = repos.FirstOrDefault(
                        repo => repo.ID.ToString() == txtVaultID.Text);

            using (SelectRepositoryWindow win = new SelectRepositoryWindow(dataSource.Engine, repos, currentRepository, false, false))
            {
                int response = win.Run();
                if (response != (int)ResponseType.Ok)
                {
                    return;
                }

                // A cancelled dialog returns before this point, leaving vaultEntity and the boxes
                // unchanged. On OK, the window's Repository replaces both.
                vaultEntity = win.Repository;

                txtName.Text = win.Repository.Name;
                txtVaultID.Text = win.Repository.IDString;
            }
        }
        
        #endregion
    }
}
