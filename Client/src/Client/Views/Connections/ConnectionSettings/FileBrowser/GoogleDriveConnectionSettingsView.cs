/*
 * Edits a connection's Google Drive settings in a GTK view. The constructor copies stored values
 * into the widgets and into a private refresh token. The event handlers change that token or the
 * local path and then re-run SetControlStates. SaveInConnection writes the widget values and the
 * token back. The token held by the view decides whether the account shows as validated, so
 * validating or clearing changes nothing stored until a save. When policy disables account
 * settings, the use-my-account option is forced off on both load and save.
 */
using System;
using Client.Managers;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.Controls.ComboBoxes;
using Client.Views.Profiles.Administration;
using Client.Views.Utils;
using Daldevel.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Widget.Buttons;
using Gdk;
using Gtk;
using RemoteDesktopManager.GoogleDrive;
using Window = Gtk.Window;

namespace Client.Views.Connections.ConnectionSettings.FileBrowser
{
    [EditorForTypeDescriptor(typeof(GoogleDriveConnectionTypeDescriptor))]
    public class GoogleDriveConnectionSettingsView : BaseConnectionSettingsView
    {
        #region Controls declaration
        #region Widget binding
        [Builder.Object] private readonly Label lblAccountStatus;
        [Builder.Object] private readonly Label lblAccountStatusDescription;
        [Builder.Object] private readonly Entry txtGoogleUsername;
        [Builder.Object] private readonly CheckButton chkUseMyAccountSettings;
        [Builder.Object] private readonly CheckButton chkShowFilesInTreeView;
        [Builder.Object] private readonly Button butValidateGoogleDrive;
        [Builder.Object] private readonly Button butClearValidation;
        [Builder.Object] private readonly Entry txtLocalPath;
        [Builder.Object] private readonly CheckButton chkShowLocalFiles;
        #endregion Widget binding

        private GoogleDriveClient client;        
        /// <summary>
        /// Taken from the connection on load or returned by validation; null or empty means not
        /// validated, which SetControlStates uses to pick labels, buttons and what can be edited.
        /// </summary>
        private string refreshToken;

        #endregion Controls declaration

        #region Constructor/destructor
        public GoogleDriveConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            // LoadSettings must run first because SetControlStates reads refreshToken and the
            // checkbox states it fills in.
            LoadSettings();
            SetControlStates();
        }
        #endregion
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The policy check repeats here so a checkbox left active cannot store
            // UseMyAccountSettings while the policy forbids it.
            connectionToSave.GoogleDrive.UseMyAccountSettings = chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings;

            if (connectionToSave.GoogleDrive.UseMyAccountSettings)
            {
                // With account settings in use, the per-connection name and token are blanked, so
                // a token obtained in this view is not kept.
                connectionToSave.GoogleDrive.UserName = string.Empty;
                connectionToSave.GoogleDrive.RefreshToken = string.Empty;
            }
            else
            {
                connectionToSave.GoogleDrive.UserName = this.txtGoogleUsername.Text;
                connectionToSave.GoogleDrive.RefreshToken = refreshToken;
            }

            connectionToSave.GoogleDrive.ShowLocalFiles = chkShowLocalFiles.Active;
            connectionToSave.GoogleDrive.LocalPath = txtLocalPath.Text;
            connectionToSave.GoogleDrive.ShowFilesInTreeView = chkShowFilesInTreeView.Active;
            // Every save clears FirstSave, whatever the other values are.
            connectionToSave.GoogleDrive.FirstSave = false;

            return true;
        }
        #region Private Methodss
        private void LoadSettings()
        {
            chkUseMyAccountSettings.Active = Connection.GoogleDrive.UseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
            // When the credential repository is used, the stored user name is not copied in and
            // the field keeps its builder value.
            if (!Connection.GoogleDrive.UseCredentialRepository)
            {
                txtGoogleUsername.Text = Connection.GoogleDrive.UserName;
            }
            chkShowFilesInTreeView.Active = Connection.GoogleDrive.ShowFilesInTreeView;
            chkShowLocalFiles.Active = Connection.GoogleDrive.ShowLocalFiles;
            txtLocalPath.Text = Connection.GoogleDrive.LocalPath;

            this.refreshToken = this.Connection.GoogleDrive.RefreshToken;
        }

        #endregion
        #region Events

        private void OnBrowse(object sender, EventArgs args)
        {
            // The folder dialog starts in the directory part of the current path, and only a
            // non-blank selection replaces the field.
            UIManager.ShowSelectFolder(filename =>
            {
                if (!string.IsNullOrWhiteSpace(filename)) 
                    txtLocalPath.Text = filename;
            }, Daldevel.Hub.Interoperability.Common.FileUtils.GetDirectoryName(txtLocalPath.Text));
            SetControlStates();
        }

        private void OnShowLocalFiles(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnValidateGoogleDrive(object sender, EventArgs args)
        {
            // Validation uses the ClientID and ClientSecret stored on the connection, and the
            // returned value replaces the token outright; an empty result leaves the view showing
            // the account as not validated.
            this.refreshToken = GoogleDriveManager.ValidateGoogleDriveAccount(this.Engine, Connection.GoogleDrive.ClientID, Connection.GoogleDrive.ClientSecret, false);
            SetControlStates();
        }

        private void OnClearValidation(object sender, EventArgs args)
        {
            // Only the in-view token is dropped; the stored token is replaced by null only if the
            // view is saved.
            this.refreshToken = null;
            SetControlStates();
        }

        private void OnUseMyAccountSettings(object sender, EventArgs args)
        {
            SetControlStates();
        }
        #region SetControlState
        private void SetControlStates()
        {
            // Exactly one of the validate and clear buttons is visible: validate while there is no
            // token, clear once there is one.
            if (string.IsNullOrEmpty(this.refreshToken))
            {
                lblAccountStatusDescription.Text = MsgResources.TheAccountNotValidatedYet;
                butValidateGoogleDrive.Visible = true;
            }
            else
            {
                lblAccountStatusDescription.Text = string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, txtGoogleUsername.Text);
                butValidateGoogleDrive.Visible = false;
            }
            butClearValidation.Visible = !butValidateGoogleDrive.Visible;

            chkUseMyAccountSettings.Visible = !PolicyManager.Policy.DisableMyAccountSettings;
            // Once a token exists the use-my-account box is locked and forced off, so a validated
            // token is always saved together with the user name.
            chkUseMyAccountSettings.Sensitive = string.IsNullOrEmpty(this.refreshToken);

            if (!chkUseMyAccountSettings.Sensitive)
            {
                chkUseMyAccountSettings.Active = false;
            }
            
            // The user name is locked once validated, so the name shown in the validated message
            // cannot be edited away from it.
            txtGoogleUsername.Sensitive = !chkUseMyAccountSettings.Active && string.IsNullOrEmpty(this.refreshToken);
            lblAccountStatus.Sensitive = !chkUseMyAccountSettings.Active;
            lblAccountStatusDescription.Sensitive = !chkUseMyAccountSettings.Active;
            butClearValidation.Sensitive = !chkUseMyAccountSettings.Active;               
            butValidateGoogleDrive.Sensitive = !chkUseMyAccountSettings.Active;       
            // The local path can only be edited while local files are shown; its value is still
            // saved either way.
            txtLocalPath.Sensitive = chkShowLocalFiles.Active;
        }
        #endregion
        #endregion
    }
}
