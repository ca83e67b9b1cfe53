/*
 * Moves a Secret Server username, domain and password between the controls and the data source
 * user settings. The username and domain entries come from the builder. The password entry is
 * wrapped by hand after Autoconnect, together with its optional reveal button. Load, Save,
 * ClearSettings and ClearCredentials each touch the same three values, and the save location is
 * kept apart in the global user settings.
 */
using System;
using System.Windows.Forms;
using Gtk;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Preferences = Client.Views.Windows.Preferences;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Application = Daldevel.RemoteDesktopManager.Kernel.Application;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Views.MyAccountSettings.Credentials
{
    public class SecretServerMyAccountSettingsView : BaseMyAccountSettingsView
    {
        [Builder.Object]
        private readonly Entry txtUsername, txtDomain;

        private readonly PasswordEntry txtPassword;

        public SecretServerMyAccountSettingsView() : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The native widget is the builder object named after this class. Autoconnect binds
        /// txtUsername and txtDomain before the password entry and reveal button are wrapped from
        /// their own builder objects.
        /// </summary>
        private SecretServerMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject(nameof(SecretServerMyAccountSettingsView)))
        {
            builder.Autoconnect(this);
            
            BuilderHelper.Translate(this);

            // The reveal policy is applied to the visibility button before it is checked, so it is
            // handed over only when revealing is allowed.
            var butPasswordVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"))
            {
                Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings
            };
            // The reveal policy sets the visibility of the reveal button, not of the
            // password entry itself.
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), butPasswordVisibility.Visible ? butPasswordVisibility : null);

            SetControlStates();
        }

        /// <summary>
        /// Empties the controls only; the settings object keeps its values until ClearSettings or
        /// SaveSettings writes to it.
        /// </summary>
        public override void ClearCredentials()
        {
            txtUsername.Text = string.Empty;
            txtDomain.Text = string.Empty;
            txtPassword.Password = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.SecretServerUsername = string.Empty;
            userSettings.SecretServerDomain = string.Empty;
            userSettings.SecretServerPassword = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            txtUsername.Text = userSettings.SecretServerUsername;
            txtDomain.Text = userSettings.SecretServerDomain;
            txtPassword.Password = userSettings.SecretServerPassword;
        }

        /// <summary>
        /// Writes exactly the three fields that LoadSettings reads and ClearSettings empties.
        /// </summary>
        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.SecretServerUsername = txtUsername.Text;
            userSettings.SecretServerDomain = txtDomain.Text;
            userSettings.SecretServerPassword = txtPassword.Password;
        }

        /// <summary>
        /// The save location is stored on the global DataSourceManager user settings, not on the
        /// settings object the other overrides receive.
        /// </summary>
        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            DataSourceManager.UserSettings.SecretServerSaveLocation = saveLocation;
        }
    }
}
