/*
 * A GTK panel for Dashlane username and password credentials. The password sits in a
 * PasswordEntry, whose reveal button is shown only when policy allows revealing passwords.
 * CanSaveFromControls accepts the two fields either both empty or both filled. LoadSettings and
 * SaveSettings copy the two values unchanged to and from the Dashlane user settings.
 */
using Client.Helpers;
using Client.ViewModels;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.MyAccountSettings.Credentials
{
	public class DashlaneMyAccountSettingsView : BaseMyAccountSettingsView
    {
        #region UI Controls
        [Builder.ObjectAttribute] private readonly Entry txtUsername = null;

        private readonly PasswordEntry txtPassword;

        #endregion UI Controls

        public DashlaneMyAccountSettingsView() : this(BuilderHelper.CreateBuilder()) { }
		
        private DashlaneMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject("DashlaneMyAccountSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
			
            // The button is built first because its Visible flag decides whether the entry gets it
            // or null.
            var butPasswordVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordShowHide")) { Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings };
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), butPasswordVisibility.Visible ? butPasswordVisibility : null);

            SetControlStates();
        }
		
        public override bool CanSaveFromControls()
        {
            // Both fields empty is valid and means no Dashlane credentials. Example: username "a"
            // with an empty password reaches the password-required error.
            if (string.IsNullOrEmpty(txtUsername.Text) && string.IsNullOrEmpty(txtPassword.Password))
                return true;
			
            // Only the first missing field is reported, username before password.
            if (string.IsNullOrEmpty(txtUsername.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, txtUsername);
                return false;
            }
			
            if (string.IsNullOrEmpty(txtPassword.Password))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.ThePasswordIsRequired, txtPassword);
                return false;
            }
			
            return true;
        }

        public override void ClearCredentials()
        {
            txtUsername.Text = string.Empty;
            txtPassword.Password = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.DashlaneUsername = string.Empty;
            userSettings.DashlanePassword = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            txtUsername.Text = userSettings.DashlaneUsername;
            txtPassword.Password = userSettings.DashlanePassword;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.DashlaneUsername = txtUsername.Text;
            userSettings.DashlanePassword = txtPassword.Password;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            // Only the save location goes to the global DataSourceManager.UserSettings; the
            // credentials go to the userSettings argument in SaveSettings.
            DataSourceManager.UserSettings.DashlaneSaveLocation = saveLocation;
        }
    }
}
