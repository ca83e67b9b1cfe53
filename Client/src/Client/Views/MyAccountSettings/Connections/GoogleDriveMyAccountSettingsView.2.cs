/*
 * Holds a Google Drive username and the refresh token obtained by validating that account, and
 * moves both between the controls and the data source user settings. The refresh token is the
 * view's validation state. While it is empty, the account shows as not validated and the username
 * stays editable. Once validation returns a token, the username is locked and the status label
 * names it. SetControlStates recomputes this after construction, after validation and on every
 * username change, while ClearCredentials resets both values without recomputing.
 */
using System;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Model.MyAccount.Settings;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Preferences = Client.Views.Windows.Preferences;
using Gtk;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Views.MyAccountSettings.Connections
{
    public class GoogleDriveMyAccountSettingsView : BaseMyAccountSettingsView
    {
        [Builder.Object]
        private readonly Entry txtGoogleUsername;
        [Builder.Object]
        private readonly Gtk.Label lblAccountStatusDescription;
        [Builder.Object]
        private readonly Gtk.Button butValidateGoogleDrive;

        /// <summary>
        /// Null or empty means the account is not validated; in this class it is assigned only by
        /// LoadSettings, ValidateGoogleAccount and ClearCredentials.
        /// </summary>
        private string refreshToken;

        public GoogleDriveMyAccountSettingsView(ConnectionEngine engine) : this(engine, BuilderHelper.CreateBuilder())
        {
        }

        private GoogleDriveMyAccountSettingsView(ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(GoogleDriveMyAccountSettingsView)))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            SetControlStates();
        }

        public override void ClearCredentials()
        {
            txtGoogleUsername.Text = string.Empty;
            refreshToken = string.Empty;
        }

        public override void SetControlStates()
        {
            base.SetControlStates();
            if (string.IsNullOrEmpty(refreshToken))
            {
                lblAccountStatusDescription.Text = MsgResources.TheAccountNotValidatedYet;
                txtGoogleUsername.IsEditable = true;
            }
            else
            {
                lblAccountStatusDescription.Text = string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, txtGoogleUsername.Text);
                txtGoogleUsername.IsEditable = false;
            }

            // The validate button needs a username that is not blank, whether or not a token is
            // already held.
            butValidateGoogleDrive.Sensitive = !string.IsNullOrWhiteSpace(txtGoogleUsername.Text);
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.GoogleDriveUsername = string.Empty;
            userSettings.GoogleDriveRefreshToken = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            txtGoogleUsername.Text = userSettings.GoogleDriveUsername;
            refreshToken = userSettings.GoogleDriveRefreshToken;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.GoogleDriveUsername = txtGoogleUsername.Text;
            userSettings.GoogleDriveRefreshToken = refreshToken;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            // Unlike the stored username and token, the save location is written to the engine
            // context's user settings.
            Engine.Context.UserSettings.GoogleDriveSaveLocation = saveLocation;
        }

        #region Private methods

        void ValidateGoogleAccount()
        {
            // The returned token replaces the current one, so a validation that yields an empty
            // token puts the view back in the not-validated state.
            refreshToken = GoogleDriveManager.ValidateGoogleDriveAccount("YOUR_GOOGLE_CLIENT_ID", "YOUR_GOOGLE_CLIENT_SECRET", false, null);
            SetControlStates();
        }
        #endregion

        #region Event subscriptions

        void OnValidateGoogleDrive(object sender, EventArgs args)
        {
            ValidateGoogleAccount();
        }

        void OnGoogleUsernameChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        #endregion
    }
}
