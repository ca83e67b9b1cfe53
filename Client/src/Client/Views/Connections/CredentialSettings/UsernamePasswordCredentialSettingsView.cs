/*
 * Edits the user name, domain, password and one-time-password settings of a connection. The
 * constructor links the password entry to its visibility button and strength meter and loads the
 * basic fields. It then builds an embedded OTPSettingsView, seeded from the connection's
 * credentials and meta information. SaveInConnection never rejects input: it copies the basic
 * fields, and then either the OTP view's values or, when the OTP view reports an OTPCredentialId,
 * a reset set of defaults. The sensitivity of the password widgets follows the always-ask check
 * box through OnAlwaysAskPassword.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(DefaultCredentialResolverConnectionTypeDescriptor))]
    public class UsernamePasswordCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Fields

        [Builder.Object]
        private readonly Box boxOTP;
        [Builder.Object]
        private readonly Button butHidePassword;
        [Builder.Object]
        private readonly Button butPasswordGenerator;
        [Builder.Object]
        private readonly CheckButton chkAlwaysAskPassword;
        [Builder.Object]
        private readonly Entry txtDomain;
        [Builder.Object]
        private readonly Entry txtUsername;
        [Builder.Object]
        private readonly Entry txtMnemonicPassword;
        [Builder.Object]
        private readonly PasswordStrength txtPasswordStrength;

        private readonly Controls.PasswordEntry txtPassword;
        private readonly OTPSettingsView otpSettingsView;

        #endregion

        #region Constructors

        public UsernamePasswordCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode) {
            new Controls.PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butHidePassword"));
            this.txtPassword = new Controls.PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"), this.Builder.GetObject("butHidePassword") as Button) {
                TouchConnection = this.Connection
            };
            // The strength meter holds the PasswordEntry itself, and OnPasswordChanged pushes each
            // new password to it for scoring.
            this.txtPasswordStrength.PasswordEntry = this.txtPassword;

            // This runs before otpSettingsView is created, which is fine because neither
            // LoadSettings nor OnAlwaysAskPassword touches it.
            this.LoadSettings(connection);

            this.otpSettingsView = new OTPSettingsView(this.Engine, this.Connection);
            this.otpSettingsView.IsPrivate = this.Connection.IsPrivate;
            this.otpSettingsView.OTPAccount = this.Connection.Credentials.OTPQRCodeAccountName;
            this.otpSettingsView.OTPApplication = this.Connection.Credentials.OTPQRCodeApplicationName;
            this.otpSettingsView.OTPCodeSize = this.Connection.Credentials.OTPCodeSize;
            this.otpSettingsView.OTPHashAlgorithm = this.Connection.Credentials.OTPHashAlgorithm;
            this.otpSettingsView.OTPKey = this.Connection.Credentials.OTPKey;
            this.otpSettingsView.OTPTimeStep = this.Connection.Credentials.OTPTimeStep;
            // Recovery codes come from MetaInformation rather than Credentials, and
            // SaveInConnection writes them back to MetaInformation too.
            this.otpSettingsView.OTPRecoveryCodes = this.Connection.MetaInformation.OTPRecoveryCodes;
            this.boxOTP.Add(this.otpSettingsView);
        }

        #endregion

        #region Override Methods

        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.Credentials.UserName = this.txtUsername.Text;
            connectionToSave.Credentials.Domain = this.txtDomain.Text;
            connectionToSave.Credentials.Password = this.txtPassword.Password;
            connectionToSave.Credentials.MnemonicPassword = this.txtMnemonicPassword.Text;
            connectionToSave.Credentials.PromptForPassword = this.chkAlwaysAskPassword.Active;

            // When the OTP view reports an OTPCredentialId, the inline OTP fields are reset to an
            // empty key, a 30 step, six digits and SHA1; OTPRecoveryCodes is not written in this
            // branch.
            if (!string.IsNullOrEmpty(this.otpSettingsView.OTPCredentialId))
            {
                connectionToSave.Credentials.OTPQRCodeAccountName = string.Empty;
                connectionToSave.Credentials.OTPQRCodeApplicationName = string.Empty;
                connectionToSave.Credentials.OTPKey = string.Empty;
                connectionToSave.Credentials.OTPTimeStep = 30;
                connectionToSave.Credentials.OTPCodeSize = OTPCodeSize.SixDigits;
                connectionToSave.Credentials.OTPHashAlgorithm = OTPHashAlgorithm.SHA1;
            }
            else
            {
                connectionToSave.Credentials.OTPQRCodeAccountName = this.otpSettingsView.OTPAccount;
                connectionToSave.Credentials.OTPQRCodeApplicationName = this.otpSettingsView.OTPApplication;
                // Spaces are stripped from the key, so a key typed in groups such as "ABCD EFGH"
                // is stored as "ABCDEFGH".
                connectionToSave.Credentials.OTPKey = this.otpSettingsView.OTPKey.Replace(" ", string.Empty);
                connectionToSave.Credentials.OTPTimeStep = this.otpSettingsView.OTPTimeStep;
                connectionToSave.Credentials.OTPCodeSize = this.otpSettingsView.OTPCodeSize;
                connectionToSave.Credentials.OTPHashAlgorithm = this.otpSettingsView.OTPHashAlgorithm;
                connectionToSave.MetaInformation.OTPRecoveryCodes = this.otpSettingsView.OTPRecoveryCodes;
            }

            return true;
        }

        #endregion

        #region Methods

        private void LoadSettings(Connection connection)
        {
            this.txtUsername.Text = connection.Credentials.UserName;
            this.txtDomain.Text = connection.Credentials.Domain;
            this.txtPassword.Password = connection.Credentials.Password;
            this.txtMnemonicPassword.Text = connection.Credentials.MnemonicPassword;
            this.chkAlwaysAskPassword.Active = connection.Credentials.PromptForPassword;

            // Calling the toggle handler directly sets the password widgets' sensitivity to match
            // the loaded PromptForPassword value.
            this.OnAlwaysAskPassword(this, EventArgs.Empty);
        }

        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            // The generator is given the complexity rule that the connection's
            // PasswordComplexityId refers to.
            var password = UIManager.ShowPasswordGenerator(this.Engine, true, PasswordComplexityManager.GetPasswordComplexity(this.Engine, this.Connection.Security.PasswordComplexityId));
            // A null or empty result keeps the current password unchanged.
            this.txtPassword.Password = !string.IsNullOrEmpty(password) ? password : this.txtPassword.Password;
        }

        private void OnAlwaysAskPassword(object sender, EventArgs args)
        {
            // While always-ask is checked, the visibility button, generator button and password
            // entry are disabled; SaveInConnection still saves whatever the entry holds.
            this.butHidePassword.Sensitive = !chkAlwaysAskPassword.Active;
            this.butPasswordGenerator.Sensitive = !chkAlwaysAskPassword.Active;
            this.txtPassword.Sensitive = !chkAlwaysAskPassword.Active;
        }

        private void OnPasswordChanged(object sender, EventArgs args)
        {
            // Each change re-scores the current password on the strength meter.
            this.txtPasswordStrength.SetPasswordStrength(this.txtPassword.Password);
        }

        #endregion
    }
}
