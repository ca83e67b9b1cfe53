/*
 * Edits the Zoho Vault credential settings: a user name given as an email, a password, a
 * passphrase and a chosen account. Validation lives in ValidateCredentials, which both
 * SaveInConnection and OnBrowseAccount use. The browse path gets a password, initializes the vault
 * and shows an account list. It stores the picked account's ID straight into
 * Connection.Credentials, while only the account name goes into a widget. Two check boxes change
 * the rules. Always-ask-password makes the password optional and blanks it on save.
 * Prompt-with-list makes the account optional and clears it on save.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(ZohoVaultCredentialResolverConnectionTypeDescriptor))]
    public class ZohoVaultCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Fields

        [Builder.Object]
        private readonly Entry       txtEmail;
        [Builder.Object]
        private readonly CheckButton chkAskPassword;
        [Builder.Object]
        private readonly Entry       txtAccountName;
        [Builder.Object]
        private readonly CheckButton chkPromptList;

        [Builder.Object]
        private readonly SizeGroup   sgPassword;
        [Builder.Object]
        private readonly SizeGroup   sgAccount;

        private readonly Controls.PasswordEntry txtPassword;
        private readonly Controls.PasswordEntry txtPassphrase;

        #endregion

        #region Constructors

        public ZohoVaultCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode) {
            // Both visibility buttons are built before the entries that look them up through
            // GetObject; neither object is kept in a field.
            new Controls.PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butPasswordVisibility"));
            new Controls.PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butPassphraseVisibility"));
            this.txtPassword = new Controls.PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"), this.Builder.GetObject("butPasswordVisibility") as Button) {
                TouchConnection = this.Connection
            };
            this.txtPassphrase = new Controls.PasswordEntry(this.Builder.GetRawOwnedObject("txtPassphrase"), this.Builder.GetObject("butPassphraseVisibility") as Button) {
                TouchConnection = this.Connection
            };

            this.LoadSettings();
        }

        #endregion

        #region Override Methods

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // ValidateCredentials shows its own error message, so a failure here only returns
            // false.
            if (!this.ValidateCredentials())
            {
                return false;
            }
            else if (!this.chkPromptList.Active && string.IsNullOrEmpty(this.txtAccountName.Text))
            {
                UIService.ShowErrorMessage(MsgResources.YouMustSelectAnAccount);
                return false;
            }

            if (this.chkAskPassword.Active)
            {
                // When the password is asked for each time, it is cleared, so an empty
                // ZohoVaultPassword is saved below.
                this.txtPassword.Password = string.Empty;
            }

            if (this.chkPromptList.Active)
            {
                this.txtAccountName.Text = string.Empty;
                // No widget holds the account ID, so this is the only place SaveInConnection
                // writes it; OnBrowseAccount sets it on Connection.Credentials instead.
                connectionToSave.Credentials.ZohoVaultAccountID = string.Empty;
            }

            connectionToSave.Credentials.ZohoVaultUsername = this.txtEmail.Text;
            connectionToSave.Credentials.ZohoVaultPassword = this.txtPassword.Password;
            connectionToSave.Credentials.ZohoVaultAlwaysPromptForPassword = this.chkAskPassword.Active;
            connectionToSave.Credentials.ZohoVaultPassphrase = this.txtPassphrase.Password;
            connectionToSave.Credentials.ZohoVaultAccountName = this.txtAccountName.Text;
            connectionToSave.Credentials.ZohoVaultAlwaysPromptWithList = this.chkPromptList.Active;

            return true;
        }

        #endregion

        #region Methods

        private void LoadSettings()
        {
            this.txtEmail.Text = this.Connection.Credentials.ZohoVaultUsername;
            this.txtPassword.Password = this.Connection.Credentials.ZohoVaultPassword;
            this.chkAskPassword.Active = this.Connection.Credentials.ZohoVaultAlwaysPromptForPassword;
            this.txtPassphrase.Password = this.Connection.Credentials.ZohoVaultPassphrase;
            this.txtAccountName.Text = this.Connection.Credentials.ZohoVaultAccountName;
            this.chkPromptList.Active = this.Connection.Credentials.ZohoVaultAlwaysPromptWithList;
        }

        private bool ValidateCredentials()
        {
            // Checks run in the order email, password, passphrase, and only the first failure is
            // shown. The password is required only when always-ask is unchecked; the passphrase is
            // always required.
            if (string.IsNullOrEmpty(this.txtEmail.Text))
            {
                UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            if (!this.chkAskPassword.Active && string.IsNullOrEmpty(this.txtPassword.Password))
            {
                UIService.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(this.txtPassphrase.Password))
            {
                UIService.ShowErrorMessage(MsgResources.ThePassphraseIsRequired);
                return false;
            }

            return true;
        }

        private void OnPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator(this.Engine, true, PasswordComplexityManager.GetPasswordComplexity(this.Engine, this.Connection.Security.PasswordComplexityId));
            // A null or empty generator result keeps the current password; the complexity rule
            // comes from the connection's PasswordComplexityId.
            this.txtPassword.Password = !string.IsNullOrEmpty(password) ? password : this.txtPassword.Password;
        }

        private void OnPassphraseGenerator(object sender, EventArgs args)
        {
            // Unlike the password generator, no complexity rule is passed for the passphrase.
            var password = UIManager.ShowPasswordGenerator(this.Engine, true, null);
            this.txtPassphrase.Password = !string.IsNullOrEmpty(password) ? password : this.txtPassphrase.Password;
        }

        private void OnAskPasswordToggle(object sender, EventArgs args)
        {
            // Each widget in sgPassword is sensitive only while always-ask-password is unchecked;
            // OnPromptWithListToggle treats sgAccount the same way for the list prompt.
            this.sgPassword.Widgets.ForEach((widget) => { widget.Sensitive = !this.chkAskPassword.Active; });
        }

        private void OnPromptWithListToggle(object sender, EventArgs args)
        {
            this.sgAccount.Widgets.ForEach((widget) => { widget.Sensitive = !this.chkPromptList.Active; });
        }

        private void OnBrowseAccount(object sender, EventArgs args)
        {
            if (!this.ValidateCredentials())
            {
                return;
            }

            // With always-ask on, the typed password is replaced by one from the Zoho login
            // dialog; that password is used only for this browse and is never put into
            // txtPassword.
            var password = this.txtPassword.Password;

            if (this.chkAskPassword.Active)
            {
                var result = UIService.ShowZohoLogin();

                if (result.Cancel)
                {
                    return;
                }

                password = result.Password;
            }

            // If the vault fails to initialize, the method returns without a message of its own,
            // and the account list is never shown.
            if (!ZohoVaultService.InitializeVault(this.txtEmail.Text, password, this.txtPassphrase.Password))
            {
                return;
            }

            var entry = UIService.ShowSelectZohoVaulEntry(this.txtEmail.Text, password, this.txtPassphrase.Password);

            // Cancelling, or closing the list with no account chosen, leaves the current account
            // name and ID unchanged.
            if (entry.Canceled)
            {
                return;
            }

            if (entry.Account == null)
            {
                return;
            }

            // The ID goes straight into this view's Connection.Credentials because no widget holds
            // it. The name goes into txtAccountName, which SaveInConnection copies and also
            // requires when the list prompt is off.
            this.Connection.Credentials.ZohoVaultAccountID = entry.Account.Id;
            this.txtAccountName.Text = entry.Account.Name;
        }

        #endregion
    }
}
