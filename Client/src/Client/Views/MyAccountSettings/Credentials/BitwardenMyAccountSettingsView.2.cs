/*
 * A GTK panel for Bitwarden API-key credentials: client ID, client secret and master password. The
 * constructor wraps the secret and master-password widgets in PasswordEntry controls, and their
 * reveal buttons appear only when policy allows it. CanSaveFromControls accepts either all three
 * fields empty or all three filled. LoadSettings and SaveSettings copy values between the controls
 * and the Bitwarden user settings. The two generator handlers fill a secret field from the
 * password generator dialog.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Client.ViewModels;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Passwords;
using Daldevel.RemoteDesktopManager.Passwords.Protocol;
using Daldevel.RemoteDesktopManager.Properties;
using GLib;
using Gtk;

namespace Client.Views.MyAccountSettings.Credentials
{
	public class BitwardenMyAccountSettingsView : BaseMyAccountSettingsView
    {
        #region UI Controls

        [Builder.ObjectAttribute] private readonly Entry txtClientId = null;
        [Builder.ObjectAttribute] private readonly Label lblClientId = null;
        [Builder.ObjectAttribute] private readonly Label lblClientSecret = null;
        [Builder.ObjectAttribute] private readonly Button butClientSecretGenerator = null;

        /// <summary>
        /// These PasswordEntry wrappers are built by hand in the constructor around builder
        /// widgets, so Autoconnect does not set them.
        /// </summary>
        private readonly PasswordEntry txtClientSecret;
        private readonly PasswordEntry txtMasterPassword;
        private readonly PasswordVisibilityButton butMasterPasswordVisibility;
        private readonly PasswordVisibilityButton butClientSecretVisibility;

        #endregion UI Controls
        
        public BitwardenMyAccountSettingsView() : this(BuilderHelper.CreateBuilder()) { }
		
        private BitwardenMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject("BitwardenMyAccountSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
			
            // The visibility button is created first because its Visible flag decides whether it
            // is passed to the entry. When policy forbids revealing, the button is hidden and the
            // entry gets null instead.
            butMasterPasswordVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject("butMasterPasswordVisibility")) { Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings };
            txtMasterPassword = new PasswordEntry(builder.GetRawOwnedObject("txtMasterPassword"), butMasterPasswordVisibility.Visible ? butMasterPasswordVisibility : null);

            butClientSecretVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject("butClientSecretVisibility")) { Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings };
            txtClientSecret = new PasswordEntry(builder.GetRawOwnedObject("txtClientSecret"), butClientSecretVisibility.Visible ? butClientSecretVisibility : null);

            SetControlStates();
        }

        #region Properties
        /// <summary>
        /// This is fixed to ApiKeys, so the mode test in CanSaveFromControls always passes and
        /// SaveSettings always stores ApiKeys.
        /// </summary>
        private BitwardenAuthenticationMode CurrentAuthenticationMode { get { return BitwardenAuthenticationMode.ApiKeys; } }
        #endregion Properties

        #region Base Overrides

        public override bool CanSaveFromControls()
        {
            // Leaving all three fields empty is valid and means no Bitwarden credentials. Example:
            // only the client ID "abc" filled fails this test, passes the client-ID check, then
            // stops on the missing secret.
            if (CurrentAuthenticationMode == BitwardenAuthenticationMode.ApiKeys && string.IsNullOrEmpty(txtClientId.Text) && string.IsNullOrEmpty(txtClientSecret.Password) && string.IsNullOrEmpty(txtMasterPassword.Password))
                return true;

            // The checks run in a fixed order, and only the first missing field is reported.
            if (string.IsNullOrEmpty(txtClientId.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheClientIdIsRequired, txtClientId);
                return false;
            }

            if (string.IsNullOrEmpty(txtClientSecret.Password))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheClientSecretIsRequired, txtClientSecret);
                return false;
            }

            if (string.IsNullOrEmpty(txtMasterPassword.Password))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.ThePasswordIsRequired, txtMasterPassword);
                return false;
            }

            return true;
        }

        public override void ClearCredentials()
        {
            txtClientId.Text = string.Empty;
            txtClientSecret.Password = string.Empty;
            txtMasterPassword.Password = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            // The username is reset here as well, even though this panel has no control for it.
            userSettings.BitwardenAuthenticationMode = BitwardenAuthenticationMode.ApiKeys;
            userSettings.BitwardenUsername = string.Empty;
            userSettings.BitwardenClientID = string.Empty;
            userSettings.BitwardenClientSecret = string.Empty;
            userSettings.BitwardenPassword = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            txtClientId.Text = userSettings.BitwardenClientID;
            txtClientSecret.Password = userSettings.BitwardenClientSecret;
            txtMasterPassword.Password = userSettings.BitwardenPassword;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.BitwardenAuthenticationMode = CurrentAuthenticationMode;
            userSettings.BitwardenClientID = txtClientId.Text;
            userSettings.BitwardenClientSecret = txtClientSecret.Password;
            userSettings.BitwardenUsername = string.Empty; //The username can no longer be changed, so it is emptied out.
            userSettings.BitwardenPassword = txtMasterPassword.Password;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            DataSourceManager.UserSettings.BitwardenSaveLocation = saveLocation;
        }
        #endregion Base Overrides

        #region Event Handlers
        /// <summary>
        /// An empty result, such as a cancelled generator, leaves the current master password
        /// untouched.
        /// </summary>
        private void OnMasterPasswordGenerator(object sender, EventArgs args)
        {
            string password = UIManager.ShowPasswordGenerator();

            if (string.IsNullOrEmpty(password))
                return;

            txtMasterPassword.Password = password;
        }

        private void OnClientSecretGenerator(object sender, EventArgs args)
        {
            // This is the same pattern as the master-password generator: an empty result changes
            // nothing.
            string password = UIManager.ShowPasswordGenerator();

            if (string.IsNullOrEmpty(password))
                return;

            txtClientSecret.Password = password;
        }
        #endregion Event Handlers
    }
}
