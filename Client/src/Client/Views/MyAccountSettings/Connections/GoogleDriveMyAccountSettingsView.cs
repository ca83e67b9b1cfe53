/*
 * Edits the account name and the stored refresh token for a cloud drive connection in the user's
 * account settings. Construction loads the widgets from a builder, binds the marked fields and
 * translates labels. SetControlStates then sets the status text and decides which controls
 * respond, based on whether a refresh token is held. The base class drives the overrides:
 * LoadSettings and SaveSettings copy the name and token between the widgets and a settings object.
 * The validate button replaces the token and refreshes the control states.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Client.Helpers;
using Object = Gtk.Builder.ObjectAttribute;

namespace Client.Views.MyAccountSettings.Connections
{
    public class GoogleDriveMyAccountSettingsView : BaseMyAccountSettingsView
    {
        #region Controls

        [Object] private readonly Entry txtGoogleUsername;

        [Object] private readonly Label lblAccountStatusDescription;

        [Object] private readonly Button butValidateGoogleDrive;

        #endregion

        /// <summary>
        /// Held outside any widget. An empty or null value means the account has not been
        /// validated, and SetControlStates uses that to unlock the name field.
        /// </summary>
        private string refreshToken;

        #region Constructors

        public GoogleDriveMyAccountSettingsView(ConnectionEngine engine)
            : this(engine, BuilderHelper.CreateBuilder())
        {
        }

        private GoogleDriveMyAccountSettingsView(ConnectionEngine engine, Builder builder)
            : base(engine, builder.GetRawOwnedObject(nameof(GoogleDriveMyAccountSettingsView)))
        {
            // Must run before SetControlStates, which reads the [Object] fields that Autoconnect
            // fills.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.SetControlStates();
        }

        #endregion

        #region Methods

        public override void ClearCredentials()
        {
            this.txtGoogleUsername.Text = string.Empty;
            this.refreshToken = string.Empty;
        }

        public override void SetControlStates()
        {
            base.SetControlStates();

            // With no token the status says the account is not validated and the name stays
            // editable. Once a token exists the name is locked, so it stays matched to the
            // validated account.
            if (string.IsNullOrEmpty(this.refreshToken))
            {
                this.lblAccountStatusDescription.Text = MsgResources.TheAccountNotValidatedYet;
                this.txtGoogleUsername.IsEditable = true;
            }
            else
            {
                this.lblAccountStatusDescription.Text = string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, this.txtGoogleUsername.Text);
                this.txtGoogleUsername.IsEditable = false;
            }

            // Validation is only offered once the name has non-whitespace text; a name of three
            // spaces leaves the button insensitive.
            this.butValidateGoogleDrive.Sensitive = !string.IsNullOrWhiteSpace(this.txtGoogleUsername.Text);
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.GoogleDriveUsername = string.Empty;
            userSettings.GoogleDriveRefreshToken = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            this.txtGoogleUsername.Text = userSettings.GoogleDriveUsername;
            this.refreshToken = userSettings.GoogleDriveRefreshToken;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.GoogleDriveUsername = this.txtGoogleUsername.Text;
            userSettings.GoogleDriveRefreshToken = this.refreshToken;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            this.Engine.Context.UserSettings.GoogleDriveSaveLocation = saveLocation;
        }
        private void ValidateGoogleAccount()
        {
            // The returned token replaces the held one, and SetControlStates then switches the
            // status text and locks the name field.
            this.refreshToken = GoogleDriveManager.ValidateGoogleDriveAccount(Engine, "YOUR_GOOGLE_CLIENT_ID", "YOUR_GOOGLE_CLIENT_SECRET", false);
            this.SetControlStates();
        }
        #endregion

        #region Events Handlers

        private void OnValidateGoogleDrive(object sender, EventArgs args)
        {
            this.ValidateGoogleAccount();
        }
        #endregion

        private void OnGoogleUsernameChanged(object sender, EventArgs args)
        {
            // Keeps the validate button's sensitivity in step with the typed name.
            this.SetControlStates();
        }
    }
}
