/*
 * Edits root-level options of a data source: the description, rich-text description, clearing
 * password history, data entry multi-select and information notes. The options are only usable,
 * and only saved, when the current connection manager is not the private one and the user is an
 * admin or vault owner. The constructor sets visibility, then LoadSettings fills the controls from
 * Connection.Root.
 */
using System;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Connections
{
    public class ConnectionRootSettingsView : BaseConnectionSettingsView
    {
        [UI]
        readonly Gtk.Box boxDescription;

        [UI]
        readonly Gtk.TextView txtDescription;

        [UI]
        readonly Gtk.CheckButton chkAllowRTFDescription;

        [UI]
        readonly Gtk.CheckButton chkAllowClearPasswordHistory;

        [UI]
        readonly Gtk.CheckButton chkAllowDataEntryMultiSelect;

        [UI]
        readonly Gtk.CheckButton chkAllowInformationNote;

        [UI]
        readonly Gtk.Label lblVersion;

        public ConnectionRootSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            // For other users the RTF option stays visible but disabled, while the other three
            // options are hidden.
            chkAllowRTFDescription.Sensitive = !PrivateConnectionManager.IsCurrent && Engine.IsAdminOrVaultOwner;
            chkAllowClearPasswordHistory.Visible = !PrivateConnectionManager.IsCurrent && Engine.IsAdminOrVaultOwner;
            chkAllowDataEntryMultiSelect.Visible = !PrivateConnectionManager.IsCurrent && Engine.IsAdminOrVaultOwner;
            chkAllowInformationNote.Visible = !PrivateConnectionManager.IsCurrent && Engine.IsAdminOrVaultOwner;
            // The description box only shows in RootEdit mode.
            boxDescription.Visible = ConnectionEditMode == ConnectionEditMode.RootEdit;

            LoadSettings();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Without these rights nothing is written. With them, the description is written even
            // when its box is hidden, which carries back the loaded text.
            if (!PrivateConnectionManager.IsCurrent && Engine.IsAdminOrVaultOwner)
            {
                connectionToSave.Root.Description = txtDescription.Buffer.Text;
                connectionToSave.Root.AllowRTF = chkAllowRTFDescription.Active;
                connectionToSave.Root.AllowClearPasswordHistory = chkAllowClearPasswordHistory.Active;
                connectionToSave.Root.AllowDataEntryMultiSelect = chkAllowDataEntryMultiSelect.Active;
                connectionToSave.Root.AllowInformationNote = chkAllowInformationNote.Active;
            }

            return true;
        }

        private void LoadSettings()
        {
            // RTF reads as off on the private connection manager, whatever the stored flag says.
            chkAllowRTFDescription.Active = Connection.Root.AllowRTF && !PrivateConnectionManager.IsCurrent;
            chkAllowClearPasswordHistory.Active = Connection.Root.AllowClearPasswordHistory;
            chkAllowDataEntryMultiSelect.Active = Connection.Root.AllowDataEntryMultiSelect;
            chkAllowInformationNote.Active = Connection.Root.AllowInformationNote;
            // Built as the data-version label, a colon and "1." followed by DataVersion; for
            // example DataVersion 5 gives "…: 1.5".
            lblVersion.Text = UIResources.lblDataVersion + ": 1." + Connection.Root.DataVersion;
            txtDescription.Buffer.Text = Connection.Root.Description;
        }
    }
}
