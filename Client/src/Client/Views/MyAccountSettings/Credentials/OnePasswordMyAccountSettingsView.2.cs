/*
 * Lets the user edit account settings for a credential provider: a login method, a username, a
 * password, a secret key, a service account token and a keep-in-memory option. The constructor
 * binds the widgets from a GTK builder, wraps the secret fields in PasswordEntry controls with
 * reveal buttons, then sets the initial widget states. LoadSettings copies a
 * DataSourceUserSettings object into the controls, and SaveSettings copies the controls back.
 * SetControlStates is re-run through the signal-handler overload and by OnClear. Each run shows
 * the widget group for the selected login method and locks the password widgets while
 * keep-in-memory is on.
 */
using System;
using Gtk;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client.Views.MyAccountSettings.Credentials
{
    public class OnePasswordMyAccountSettingsView : BaseMyAccountSettingsView
    {
        [Builder.Object] private readonly Button butClear;
        [Builder.Object] private readonly Button butRevealPassword;
        [Builder.Object] private readonly CheckButton chkKeepInMemory;
        [Builder.Object] private readonly ComboBox cbLoginMethod;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtPasswordStrength;
        [Builder.Object] private readonly Label lblEmail;
        [Builder.Object] private readonly Label lblSecretKey;
        [Builder.Object] private readonly Label lblPassword;
        [Builder.Object] private readonly SizeGroup sgDefault;
        [Builder.Object] private readonly SizeGroup sgServiceAccount;
        private readonly PasswordEntry txtSecretKey;
        private readonly PasswordEntry txtPassword;
        private readonly PasswordEntry txtServiceAccountToken;
        
        public OnePasswordMyAccountSettingsView() : this(BuilderHelper.CreateBuilder()) {}
        /// <summary>
        /// Autoconnect runs first because it fills the [Builder.Object] fields and connects signal
        /// handlers such as OnClear. The PasswordEntry wrappers below are only built after that,
        /// from the raw builder objects.
        /// </summary>
        private OnePasswordMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject("OnePasswordMyAccountSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            this.txtSecretKey = new PasswordEntry(builder.GetRawOwnedObject("txtSecretKey"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealSecretKey")));
            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealPassword")));
            // The strength wrapper reads from txtPassword. It wraps the same builder object that
            // the txtPasswordStrength field holds, so SetControlStates can still toggle that
            // widget through the field.
            var txtPasswordStrength = new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordStrength"), this.txtPassword);
            this.txtServiceAccountToken = new PasswordEntry(builder.GetRawOwnedObject("txtServiceAccountToken"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealToken")));
            
            // SetControlStates recomputes this later, combining the same policy flag with the
            // keep-in-memory state.
            this.butRevealPassword.Sensitive = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings;
            
            // Runs last so that visibility and sensitivity match the current combo and checkbox
            // values as soon as the view is built.
            SetControlStates();
        }

        /// <summary>
        /// A fully empty form counts as valid: no username, no password, no secret key and
        /// keep-in-memory off. Otherwise the username is required, the password is required unless
        /// keep-in-memory is on, and the secret key is always required. The service account token
        /// is never checked, whatever the login method. Example: username "a", empty password,
        /// keep-in-memory on and empty secret key passes the first two checks and fails at the
        /// secret-key check.
        /// </summary>
        public override bool CanSaveFromControls()
        {
            if (string.IsNullOrEmpty(txtUsername.Text) && string.IsNullOrEmpty(txtPassword.Password) && string.IsNullOrEmpty(txtSecretKey.Password) && !chkKeepInMemory.Active)
            {
                return true;
            }

            if (string.IsNullOrEmpty(txtUsername.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(txtPassword.Password) && !chkKeepInMemory.Active)
            {
                UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(txtSecretKey.Password))
            {
                UIManager.ShowErrorMessage(MsgResources.TheSecretKeyIsRequired);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resets the controls to the same empty, Default-method state that ClearSettings writes to
        /// the stored settings.
        /// </summary>
        public override void ClearCredentials()
        {
            this.txtUsername.Text = string.Empty;
            this.txtPassword.Password = string.Empty;
            this.txtSecretKey.Password = string.Empty;
            this.chkKeepInMemory.Active = false;
            this.txtServiceAccountToken.Password = string.Empty;
            this.cbLoginMethod.SelectValue(OnePasswordLoginMethod.Default);
        }

        /// <summary>
        /// The login method read from the combo decides which size group is visible; the widgets of
        /// the other group are hidden. Password widgets are disabled while keep-in-memory is on,
        /// because SaveSettings then stores an empty password whatever the entry holds.
        /// </summary>
        public override void SetControlStates()
        {
            var loginMethod = this.cbLoginMethod.GetSelectedValue<OnePasswordLoginMethod>();
            
            sgDefault.Widgets.ForEach(widget => widget.Visible = loginMethod == OnePasswordLoginMethod.Default);
            sgServiceAccount.Widgets.ForEach(widget => widget.Visible = loginMethod == OnePasswordLoginMethod.ServiceAccountToken);

            this.lblPassword.Sensitive = !this.chkKeepInMemory.Active;
            this.txtPassword.Sensitive = !this.chkKeepInMemory.Active; 
            this.butRevealPassword.Sensitive = !this.chkKeepInMemory.Active && !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings; 
            this.txtPasswordStrength.Sensitive = !this.chkKeepInMemory.Active;
            
            // The clear button shows only while an in-memory value exists under this fixed field
            // key. OnClear removes the value under the same key.
            this.butClear.Visible = InMemoryFieldManager.InMemoryFieldExists("CD1047AF-3306-4A9D-9FA3-04259F0AC6CE");
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.OnePasswordLoginMethod = OnePasswordLoginMethod.Default;
            userSettings.OnePasswordUsername = string.Empty;
            userSettings.OnePasswordPassword = string.Empty;
            userSettings.OnePasswordSecretKey = string.Empty;
            userSettings.OnePasswordKeepPasswordInMemory = false;
            userSettings.OnePasswordServiceAccountToken = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            this.txtUsername.Text = userSettings.OnePasswordUsername;
            this.txtPassword.Password = userSettings.OnePasswordPassword;
            this.txtSecretKey.Password = userSettings.OnePasswordSecretKey;
            this.chkKeepInMemory.Active = userSettings.OnePasswordKeepPasswordInMemory;
            // The combo is filled here with localized enum values, and the stored login method is
            // preselected.
            this.cbLoginMethod.PopulateLocalized<OnePasswordLoginMethod>(value => value == userSettings.OnePasswordLoginMethod);
            this.txtServiceAccountToken.Password = userSettings.OnePasswordServiceAccountToken;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            // Only the username is trimmed; the other fields are saved exactly as typed, so " bob
            // " is stored as "bob".
            userSettings.OnePasswordUsername = this.txtUsername.Text.Trim();
            // With keep-in-memory on, an empty string is stored in place of the typed password.
            userSettings.OnePasswordPassword = this.chkKeepInMemory.Active ? string.Empty : this.txtPassword.Password;
            userSettings.OnePasswordSecretKey = this.txtSecretKey.Password;
            userSettings.OnePasswordKeepPasswordInMemory = this.chkKeepInMemory.Active;
            userSettings.OnePasswordLoginMethod = cbLoginMethod.GetSelectedValue<OnePasswordLoginMethod>();
            userSettings.OnePasswordServiceAccountToken = this.txtServiceAccountToken.Password;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            // Writes to the global DataSourceManager.UserSettings instead of a passed-in settings
            // object.
            DataSourceManager.UserSettings.OnePasswordSaveLocation = saveLocation;
        }

        #region events

        /// <summary>
        /// Removes the in-memory value, then refreshes the states so that butClear is hidden again.
        /// </summary>
        private void OnClear(object sender, EventArgs args)
        {
            InMemoryFieldManager.ClearInMemoryField("CD1047AF-3306-4A9D-9FA3-04259F0AC6CE");
            SetControlStates();
        }

        /// <summary>
        /// Signal-handler overload that forwards to the parameterless SetControlStates.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }

        #endregion
    }
}
