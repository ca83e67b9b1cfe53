/*
 * Edits the Google Drive part of a connection. LoadSettings copies the stored values into the
 * widgets and into a held refresh token, the event handlers change that token or the local path
 * and then recompute widget states, and SaveInConnection writes everything back. The refresh token
 * is the state shared by all of these: when it is null or empty the account counts as not
 * validated. SetControlStates uses it to pick the status text, to choose which of the validate and
 * clear buttons is shown, and to decide whether the username and the my-account check can be
 * edited.
 */
#region Using Directives
using Client.Utils;
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.GoogleDrive;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;
#endregion

namespace Client.Views.Connections.ConnectionSettings.FileBrowser
{
    [EditorForTypeDescriptor(typeof(GoogleDriveConnectionTypeDescriptor))]
    public class GoogleDriveConnectionSettingsView : BaseConnectionSettingsView
    {
#pragma warning disable 649
        /// <summary>
        /// These widgets are bound by name from the UI definition through the builder, so code
        /// never assigns them and warning 649 is suppressed.
        /// </summary>
        [Builder.Object] private readonly Label lblAccountStatus;
        [Builder.Object] private readonly Label lblAccountStatusDescription;
        [Builder.Object] private readonly Entry txtGoogleUsername;
        [Builder.Object] private readonly CheckButton chkUseMyAccountSettings;
        [Builder.Object] private readonly CheckButton chkShowFilesInTreeView;
        [Builder.Object] private readonly Button butValidateGoogleDrive;
        [Builder.Object] private readonly Button butClearValidation;
        [Builder.Object] private readonly Entry txtLocalPath;
        [Builder.Object] private readonly CheckButton chkShowLocalFiles;
#pragma warning restore 649

        #region Private Fields

        private GoogleDriveClient client;
        /// <summary>
        /// Holds the token from the stored connection or from the last validation. It reaches the
        /// connection only through SaveInConnection.
        /// </summary>
        private string refreshToken;

        #endregion

        public GoogleDriveConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode, BuilderHelper.GetSourceFile())
        {
            // Loading must come first, because SetControlStates reads the loaded token and check
            // states.
            this.LoadSettings();
            this.SetControlStates();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The DisableMyAccountSettings policy overrides the check, so a disabled policy always
            // saves false here even if the box is ticked.
            connectionToSave.GoogleDrive.UseMyAccountSettings = this.chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings;

            if (connectionToSave.GoogleDrive.UseMyAccountSettings)
            {
                // With my-account settings in use, no per-connection username or token is kept.
                connectionToSave.GoogleDrive.UserName = string.Empty;
                connectionToSave.GoogleDrive.RefreshToken = string.Empty;
            }
            else
            {
                connectionToSave.GoogleDrive.UserName = this.txtGoogleUsername.Text;
                connectionToSave.GoogleDrive.RefreshToken = this.refreshToken;
            }

            connectionToSave.GoogleDrive.ShowLocalFiles = this.chkShowLocalFiles.Active;
            connectionToSave.GoogleDrive.LocalPath = this.txtLocalPath.Text;
            connectionToSave.GoogleDrive.ShowFilesInTreeView = this.chkShowFilesInTreeView.Active;
            // This is cleared on every successful save.
            connectionToSave.GoogleDrive.FirstSave = false;
            
            return true;
        }

        #region Private Methods

        private void LoadSettings()
        {
            this.chkUseMyAccountSettings.Active = this.Connection.GoogleDrive.UseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
            // When the credential repository is used, the stored username is not shown and the
            // entry keeps its initial text.
            if (!this.Connection.GoogleDrive.UseCredentialRepository)
            {
                this.txtGoogleUsername.Text = this.Connection.GoogleDrive.UserName;
            }
            this.chkShowFilesInTreeView.Active = this.Connection.GoogleDrive.ShowFilesInTreeView;
            this.chkShowLocalFiles.Active = this.Connection.GoogleDrive.ShowLocalFiles;
            this.txtLocalPath.Text = this.Connection.GoogleDrive.LocalPath;
            this.refreshToken = this.Connection.GoogleDrive.RefreshToken;
        }

        #endregion

        #region Events

        private void OnBrowse(object sender, EventArgs args)
        {
            // The folder dialog starts in the directory of the current local path. A blank or
            // whitespace selection leaves the path unchanged.
            UIManager.ShowSelectFolder((filename) =>
            {
                if (string.IsNullOrWhiteSpace(filename))
                {
                    return;
                }

                this.txtLocalPath.Text = filename;

            }, Daldevel.Hub.Interoperability.Common.FileUtils.GetDirectoryName(this.txtLocalPath.Text));

            SetControlStates();
        }

        private void OnShowLocalFiles(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnValidateGoogleDrive(object sender, EventArgs args)
        {
            // Whatever the validation returns replaces the held token, including an empty result.
            // It is persisted only when the view is saved.
            this.refreshToken = GoogleDriveManager.ValidateGoogleDriveAccount(GoogleDriveConnection.ClientID, GoogleDriveConnection.ClientSecret);
            SetControlStates();
        }

        private void OnClearValidation(object sender, EventArgs args)
        {
            // Null is treated like an empty token, so the view goes back to the "not validated"
            // state. If my-account settings are off, saving then writes null as the connection's
            // token.
            this.refreshToken = null;
            SetControlStates();
        }

        private void OnUseMyAccountSettings(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void SetControlStates()
        {
            if (string.IsNullOrEmpty(this.refreshToken))
            {
                this.lblAccountStatusDescription.Text = MsgResources.TheAccountNotValidatedYet;
                this.butValidateGoogleDrive.Visible = true;
            }
            else
            {
                // The status text is formatted with the current username entry text.
                this.lblAccountStatusDescription.Text = string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, this.txtGoogleUsername.Text);
                this.butValidateGoogleDrive.Visible = false;
            }
            // The clear button is visible exactly when the validate button is hidden.
            this.butClearValidation.Visible = !this.butValidateGoogleDrive.Visible;

            this.chkUseMyAccountSettings.Visible = !PolicyManager.Policy.DisableMyAccountSettings;
            // Once a token is held, the my-account check is disabled and forced off. For example,
            // with the token "abc", Sensitive is false and Active is false, so the username entry
            // is also insensitive and the account widgets stay enabled.
            this.chkUseMyAccountSettings.Sensitive = string.IsNullOrEmpty(this.refreshToken);
            if (!this.chkUseMyAccountSettings.Sensitive)
            {
                this.chkUseMyAccountSettings.Active = false;
            }

            this.txtGoogleUsername.Sensitive = !this.chkUseMyAccountSettings.Active && string.IsNullOrEmpty(this.refreshToken);
            this.lblAccountStatus.Sensitive = !this.chkUseMyAccountSettings.Active;
            this.lblAccountStatusDescription.Sensitive = !this.chkUseMyAccountSettings.Active;
            this.butClearValidation.Sensitive = !this.chkUseMyAccountSettings.Active;
            this.butValidateGoogleDrive.Sensitive = !this.chkUseMyAccountSettings.Active;
            // The local path can be edited only while local files are shown. Its text is still
            // saved either way.
            this.txtLocalPath.Sensitive = this.chkShowLocalFiles.Active;
        }

        #endregion
    }
}
