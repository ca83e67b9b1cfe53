/*
 * Moves an RSA SecurID username and PIN between the controls and the data source user settings.
 * The PIN is held in a PasswordEntry built by hand after the builder has bound the other widgets.
 * A username is required only when a PIN has been entered.
 */
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Gtk;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.MyAccountSettings.Credentials
{
    public class RSASecurIDMyAccountSettingsView : BaseMyAccountSettingsView
    {
        [Builder.Object]
        private readonly Entry txtUsername;

        private readonly PasswordEntry txtPIN;

        public RSASecurIDMyAccountSettingsView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private RSASecurIDMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject(nameof(RSASecurIDMyAccountSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The reveal button is shown only when policy allows revealing, and PasswordEntry
            // receives it only in that case, otherwise null.
            var butRevealPIN = new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealPIN"))
            {
                Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings
            };

            txtPIN = new PasswordEntry(builder.GetRawOwnedObject("txtPIN"), butRevealPIN.Visible ? butRevealPIN : null);

            SetControlStates();
        }

        public override bool CanSaveFromControls()
        {
            // An empty PIN passes validation whatever the username; with a PIN set, an empty
            // username shows a message and blocks the save.
            if (string.IsNullOrEmpty(txtPIN.Password))
            {
                return true;
            }

            if (string.IsNullOrEmpty(txtUsername.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clears only the controls; the stored settings are emptied separately by ClearSettings.
        /// </summary>
        public override void ClearCredentials()
        {
            txtPIN.Password = string.Empty;
            txtUsername.Text = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.RSASecurIDUsername = string.Empty;
            userSettings.RSASecurIDPin = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            txtUsername.Text = userSettings.RSASecurIDUsername;
            txtPIN.Password = userSettings.RSASecurIDPin;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.RSASecurIDUsername = txtUsername.Text;
            userSettings.RSASecurIDPin = txtPIN.Password;
        }

        /// <summary>
        /// The save location goes to the global DataSourceManager user settings rather than to the
        /// settings object passed to SaveSettings.
        /// </summary>
        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            DataSourceManager.UserSettings.RSASecurIDSaveLocation = saveLocation;
        }
    }
}
