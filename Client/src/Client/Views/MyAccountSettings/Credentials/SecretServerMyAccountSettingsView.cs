/*
 * Edits the user name, domain and password kept in user settings for this credential source. The
 * constructor binds the builder widgets, then wraps the raw password widget in a PasswordEntry
 * whose reveal button is present only when policy allows revealing. LoadSettings and SaveSettings
 * copy the three values one to one between the widgets and the settings. ClearCredentials empties
 * the widgets, and ClearSettings empties the stored values.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Client.Helpers;
using Client.Views.Controls;
using Object = Gtk.Builder.ObjectAttribute;

namespace Client.Views.MyAccountSettings.Credentials
{
    public class SecretServerMyAccountSettingsView : BaseMyAccountSettingsView
    {
        #region Controls

        [Object] private readonly Entry txtUsername;
        [Object] private readonly Entry txtDomain;
        /// <summary>
        /// Built by hand in the constructor rather than bound by Autoconnect, since it wraps the
        /// raw widget with reveal handling.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        #endregion

        #region Constructors

        public SecretServerMyAccountSettingsView(ConnectionEngine engine)
            : this(engine, BuilderHelper.CreateBuilder())
        {
        }

        private SecretServerMyAccountSettingsView(ConnectionEngine engine, Builder builder)
            : base(engine, builder.GetRawOwnedObject(nameof(SecretServerMyAccountSettingsView)))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // When policy forbids revealing, the button is hidden and the entry gets null instead
            // of it.
            PasswordVisibilityButton visibilityButton = new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"))
            {
                Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings,
            };

            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"),
                visibilityButton.Visible ? visibilityButton : null);

            // Called only once every field, including txtPassword, has been assigned.
            this.SetControlStates();
        }
        #endregion

        #region Methods
        public override void ClearCredentials()
        {
            this.txtUsername.Text = string.Empty;
            this.txtDomain.Text = string.Empty;
            this.txtPassword.Password = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.SecretServerUsername = string.Empty;
            userSettings.SecretServerDomain = string.Empty;
            userSettings.SecretServerPassword = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            this.txtUsername.Text = userSettings.SecretServerUsername;
            this.txtDomain.Text = userSettings.SecretServerDomain;
            this.txtPassword.Password = userSettings.SecretServerPassword;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.SecretServerUsername = this.txtUsername.Text;
            userSettings.SecretServerDomain = this.txtDomain.Text;
            userSettings.SecretServerPassword = this.txtPassword.Password;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            // Only the save location is recorded here, on DataSourceManager.UserSettings.
            DataSourceManager.UserSettings.SecretServerSaveLocation = saveLocation;
        }
        #endregion
    }
}
