/*
 * Collects an email, an account password and a master password and copies them to and from the
 * user-settings fields. Both passwords are PasswordEntry wrappers built in the constructor; when
 * policy disables revealing passwords, their reveal buttons are hidden and not attached.
 * CanSaveFromControls accepts all three blank or all three filled and reports the first one
 * missing. Two generator handlers fill either password from the shared password generator.
 */
using Client.Helpers;
using Client.Views.MyAccountSettings.General;
using Daldevel.RemoteDesktopManager;
using System;
using Client.Views.Controls;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.MyAccountSettings.Credentials
{
    public class KasperskyMyAccountSettingsView : BaseMyAccountSettingsView
    {
        [Gtk.Builder.Object] private readonly Gtk.Entry txtEmail;
        /// <summary>
        /// Strength indicator from the builder; the constructor points it at txtPassword only, so
        /// the master password is not rated.
        /// </summary>
        [Gtk.Builder.Object] private readonly PasswordStrength txtPasswordVisibility;
        private readonly PasswordEntry txtPassword;
        private readonly PasswordEntry txtMasterPassword;

        public KasperskyMyAccountSettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        private KasperskyMyAccountSettingsView(Gtk.Builder builder, Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject(nameof(KasperskyMyAccountSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // The reveal button is hidden when policy forbids revealing, and is then passed as
            // null so the entry gets no reveal control.
            var passwordVisibilityButton = new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"))
            {
                Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings
            };
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtPassword)), passwordVisibilityButton.Visible ? passwordVisibilityButton : null);
            // Has to follow creation of txtPassword, because the indicator needs the wrapper,
            // which Autoconnect does not supply.
            txtPasswordVisibility.PasswordEntry = txtPassword;

            var masterPasswordVisibilityButton = new PasswordVisibilityButton(builder.GetRawOwnedObject("butMasterPasswordVisibility"))
            {
                Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings
            };
            // Same policy rule as the first password: a hidden button is not attached to the
            // master password entry.
            txtMasterPassword = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtMasterPassword)), masterPasswordVisibilityButton.Visible ? masterPasswordVisibilityButton : null);
            this.SetControlStates();
        }

        public override bool CanSaveFromControls()
        {
            // All three blank means no credentials and is allowed; otherwise checks run email,
            // password, master password and stop at the first empty one. Example: email and master
            // password filled with password empty shows the password-required message and returns
            // false.
            if (string.IsNullOrEmpty(this.txtEmail.Text) && string.IsNullOrEmpty(this.txtPassword.Password) && string.IsNullOrEmpty(this.txtMasterPassword.Password))
            {
                return true;
            }

            if (string.IsNullOrEmpty(this.txtEmail.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheEmailIsRequired, this.txtEmail);
                return false;
            }

            if (string.IsNullOrEmpty(this.txtPassword.Password))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.ThePasswordIsRequired, this.txtPassword);
                return false;
            }

            if (string.IsNullOrEmpty(this.txtMasterPassword.Password))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheMasterPasswordIsRequired, this.txtMasterPassword);
                return false;
            }

            return true;
        }

        public override void ClearCredentials()
        {
            this.txtEmail.Text = string.Empty;
            this.txtPassword.Password = string.Empty;
            this.txtMasterPassword.Password = string.Empty;
        }

        protected override void ClearSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            userSettings.KasperskyEmail = string.Empty;
            userSettings.KasperskyPassword = string.Empty;
            userSettings.KasperskyMasterPassword = string.Empty;
        }

        protected override void LoadSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            this.txtEmail.Text = userSettings.KasperskyEmail;
            this.txtPassword.Password = userSettings.KasperskyPassword;
            this.txtMasterPassword.Password = userSettings.KasperskyMasterPassword;
        }

        protected override void SaveSettings(Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings userSettings)
        {
            // No validation here; the all-or-none rule lives in CanSaveFromControls.
            userSettings.KasperskyEmail = this.txtEmail.Text;
            userSettings.KasperskyPassword = this.txtPassword.Password;
            userSettings.KasperskyMasterPassword = this.txtMasterPassword.Password;
        }

        protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
        {
            DataSourceManager.UserSettings.KasperskySaveLocation = saveLocation;
        }

        private void OnPasswordGenerator(object sender, EventArgs args)
        {
            // A null or empty result leaves the current password unchanged.
            var password = UIManager.ShowPasswordGenerator(Engine, true);

            if (!string.IsNullOrEmpty(password))
                this.txtPassword.Password = password;
        }

        private void OnMasterPasswordGenerator(object sender, EventArgs args)
        {
            // Same rule as the password generator: only a non-empty result replaces the master
            // password.
            var password = UIManager.ShowPasswordGenerator(Engine, true);

            if (!string.IsNullOrEmpty(password))
                this.txtMasterPassword.Password = password;
        }
    }
}
