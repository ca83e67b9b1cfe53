/*
 * Edits the root entry's description, root-wide feature switches and forced default status, and
 * shows the data version. The feature checkboxes are shown or usable only for an admin or vault
 * owner outside the private connection manager, and saving under any other condition writes
 * nothing but still reports success.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Gtk;
using Client.Utils;
using Client.Views.Controls;

namespace Client.Views.Connections
{
    public class ConnectionRootSettingsView : BaseConnectionSettingsView
    {
        [UI] private readonly Box boxDescription = null;
        [UI] private readonly TextView txtDescription = null;
        [UI] private readonly CheckButton chkAllowRTFDescription = null;
        [UI] private readonly CheckButton chkAllowClearPasswordHistory = null;
        [UI] private readonly CheckButton chkAllowDataEntryMultiSelect = null;
        [UI] private readonly CheckButton chkAllowInformationNote = null;
        [UI] private readonly Label lblVersion = null;
        [UI] private readonly MenuButton _mnuDefaultStatus = null;
        private readonly StatusMenuButton mnuDefaultStatus;

        #region constructor

        public ConnectionRootSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {

            chkAllowRTFDescription.Sensitive = !PrivateConnectionManager.IsCurrent && engine.IsAdminOrVaultOwner;
            chkAllowClearPasswordHistory.Visible = !PrivateConnectionManager.IsCurrent && engine.IsAdminOrVaultOwner;
            chkAllowDataEntryMultiSelect.Visible = !PrivateConnectionManager.IsCurrent && engine.IsAdminOrVaultOwner;
            chkAllowInformationNote.Visible = !PrivateConnectionManager.IsCurrent && engine.IsAdminOrVaultOwner;
            // The description box is shown only in the information-panel edit mode, although its
            // text is always loaded and saved.
            boxDescription.Visible = ConnectionEditMode == ConnectionEditMode.InformationPanel;

            mnuDefaultStatus = new StatusMenuButton(engine, Connection, false);
            // Swaps the designer placeholder for the status button and points the placeholder
            // field at the new widget, so both refer to the same control.
            WidgetUtils.ReplaceBy(_mnuDefaultStatus, mnuDefaultStatus, true);
            _mnuDefaultStatus = mnuDefaultStatus;

            LoadSettings();
        }
        #endregion
        #region Public Overrides Methods

        /// <summary>
        /// To save the information in the local object to save to parameter
        /// </summary>
        /// <param name="connectionToSave"></param>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Returns true without writing, so the caller carries on as if the save had succeeded
            // while the root settings stay unchanged.
            if (PrivateConnectionManager.IsCurrent || !Engine.IsAdminOrVaultOwner)
                return true;


            connectionToSave.Root.Description = txtDescription.Buffer.Text;
            connectionToSave.Root.AllowRTF = chkAllowRTFDescription.Active;
            connectionToSave.Root.AllowClearPasswordHistory = chkAllowClearPasswordHistory.Active;
            connectionToSave.Root.AllowDataEntryMultiSelect = chkAllowDataEntryMultiSelect.Active;
            connectionToSave.Root.AllowInformationNote = chkAllowInformationNote.Active;

            // With no status chosen, an empty string is stored for the forced default status.
            connectionToSave.Root.ForceDefaultStatus = mnuDefaultStatus.CurrentStatus?.ID ?? string.Empty;
            connectionToSave.Root.ForceDefaultStatusMessage = mnuDefaultStatus.StatusMessage;

            return true;
        }
        #endregion
        #region Load & Set Values

        private void LoadSettings()
        {
            // RTF is always shown as off in the private connection manager, whatever the stored
            // value is.
            chkAllowRTFDescription.Active = Connection.Root.AllowRTF && !PrivateConnectionManager.IsCurrent;
            chkAllowClearPasswordHistory.Active = Connection.Root.AllowClearPasswordHistory;
            chkAllowDataEntryMultiSelect.Active = Connection.Root.AllowDataEntryMultiSelect;
            chkAllowInformationNote.Active = Connection.Root.AllowInformationNote;

            // The version is shown as "1." followed by the stored data version; for example, a
            // data version of 5 gives the text "1.5".
            lblVersion.Text = UIResources.lblDataVersion + ": 1." + Connection.Root.DataVersion;
            
            txtDescription.Buffer.Text = Connection.Root.Description;
        }
        #endregion

    }
}
