/*
 * A GTK settings view that edits how a connection resolves credentials from HashiCorp Vault:
 * server, namespace, authentication method, credentials, mount path and a secret path or
 * prompt-with-list mode. The constructor wraps the token and password entries in PasswordEntry
 * objects with reveal buttons, then calls LoadSettings. SetControlStates derives every widget's
 * visibility and sensitivity from the chosen authentication method and the three checkboxes; each
 * change handler just reruns it. CanSaveFromControls guards both saving and browsing. The browse
 * handler gathers credentials from the widgets or the my-account settings, may ask for a password,
 * and opens a Vault browser whose result fills the secret path and the engine type used by
 * SaveInConnection.
 */
using Client.ConnectionEditors.ConnectionEditorBase;
using Client.Views.Controls;
using Client.Windows.Login;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Client.Views.Connections.CredentialSettings
{
    [System.ComponentModel.EditorForTypeDescriptor(typeof(HashiCorpVaultCredentialResolverConnectionTypeDescriptor))]
    public partial class HashiCorpVaultCredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Index of the column in storeAuthenticationMethod that holds the
        /// HashiCorpVaultAuthenticationMethod value; column 0 is not read here.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #region UI

        [Builder.Object] private readonly Label lblAuthenticationMethod;
        [Builder.Object] private readonly Label lblToken;
        [Builder.Object] private readonly Label lblUsername;
        [Builder.Object] private readonly Label lblPassword;
        [Builder.Object] private readonly Label lblSecret;
        [Builder.Object] private readonly Button butBrowseSecrets;
        [Builder.Object] private readonly Button butRevealToken;
        [Builder.Object] private readonly Button butRevealPassword;
        [Builder.Object] private readonly CheckButton chkUseMyAccountSettings;
        [Builder.Object] private readonly CheckButton chkAlwaysPromptWithList;
        [Builder.Object] private readonly CheckButton chkAlwaysAskPassword;
        [Builder.Object] private readonly Entry txtServer;
        [Builder.Object] private readonly Entry txtNamespace;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtMountPath;
        [Builder.Object] private readonly Entry txtSecret;
        [Builder.Object] private readonly ComboBox cbAuthenticationMethod;
        [Builder.Object] private readonly ListStore storeAuthenticationMethod;
        [Builder.Object] private readonly SizeGroup sgMountPath;
        /// <summary>
        /// These two are not builder-bound; the constructor wraps the raw builder widgets so the
        /// reveal buttons can toggle them.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        private readonly PasswordEntry txtToken;

        #endregion

        /// <summary>
        /// Set by a successful browse. When it is still null at save time, KVV2 is written.
        /// </summary>
        private HashiCorpVaultEngineType? selectedEngineType;

        /// <summary>
        /// Reads the enum from the active combo row. With no row active it falls back to Token, so
        /// validation and visibility then treat the view as token-based.
        /// </summary>
        private HashiCorpVaultAuthenticationMethod CurrentAuthenticationMethod
        {
            get
            {
                if (this.cbAuthenticationMethod.GetActiveIter(out TreeIter selectedItem))
                {
                    return (HashiCorpVaultAuthenticationMethod)this.storeAuthenticationMethod.GetValue(selectedItem, COMBOBOX_COLUMN_VALUE);
                }

                return HashiCorpVaultAuthenticationMethod.Token;
            }
        }

        public HashiCorpVaultCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            this.txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassword"))) { TouchConnection = Connection };
            this.txtToken = new PasswordEntry(Builder.GetRawOwnedObject("txtToken"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealToken"))) { TouchConnection = Connection };

            LoadSettings();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (!this.CanSaveFromControls())
            {
                return false;
            }

            // All three start empty, so credentials of a method that is no longer selected are
            // cleared. For example, after switching from Token to LDAP the old token is saved as
            // empty.
            string username = string.Empty;
            string password = string.Empty;
            string token = string.Empty;

            // A method not listed in this switch saves all three values empty.
            switch (this.CurrentAuthenticationMethod)
            {
                case HashiCorpVaultAuthenticationMethod.UserPass:
                case HashiCorpVaultAuthenticationMethod.LDAP:
                case HashiCorpVaultAuthenticationMethod.OKTA:
                    username = this.txtUsername.Text;
                    password = this.txtPassword.Password;
                    break;
                case HashiCorpVaultAuthenticationMethod.Token:
                    token = this.txtToken.Password;
                    break;
            }

            connectionToSave.Credentials.HashiCorpVaultUsername = username;
            connectionToSave.Credentials.HashiCorpVaultPassword = password;
            connectionToSave.Credentials.HashiCorpVaultToken = token;

            connectionToSave.Credentials.HashiCorpVaultServer = this.txtServer.Text;
            connectionToSave.Credentials.HashiCorpVaultNamespace = this.txtNamespace.Text;
            connectionToSave.Credentials.HashiCorpVaultAuthenticationMethod = this.CurrentAuthenticationMethod;
            connectionToSave.Credentials.HashiCorpVaultMountPoint = this.txtMountPath.Text;
            // In prompt-with-list mode the secret is chosen at connect time, so any typed path is
            // dropped.
            connectionToSave.Credentials.HashiCorpVaultSecretPath = this.chkAlwaysPromptWithList.Active ? string.Empty : this.txtSecret.Text;
            connectionToSave.Credentials.HashiCorpVaultUseMyAccountSettings = this.chkUseMyAccountSettings.Active;
            connectionToSave.Credentials.HashiCorpVaultAlwaysPromptWithList = this.chkAlwaysPromptWithList.Active;
            // The checkbox is hidden for Token, so a box left ticked from an earlier method saves
            // as false.
            connectionToSave.Credentials.HashiCorpVaultAlwaysAskPassword = this.chkAlwaysAskPassword.Visible && this.chkAlwaysAskPassword.Active;
            connectionToSave.Credentials.HashiCorpVaultEngineType = this.selectedEngineType ?? HashiCorpVaultEngineType.KVV2;

            return true;
        }

        /// <summary>
        /// The checks run in this order: server, credentials, password, secret. The first failure
        /// shows its message and returns false. isBrowse skips the secret-path check, because
        /// browsing is how the path gets filled.
        /// </summary>
        private bool CanSaveFromControls(bool isBrowse = false)
        {
            if (string.IsNullOrEmpty(this.txtServer.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheHostIsRequired, this.txtServer);
                return false;
            }

            // With my-account settings the token, user name and password come from the stored
            // account settings, so the typed values are not checked.
            if (!this.chkUseMyAccountSettings.Active)
            {
                if (this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.Token)
                {
                    if (string.IsNullOrEmpty(this.txtToken.Password))
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheTokenIsRequired);
                        return false;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(this.txtUsername.Text))
                    {
                        UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, this.txtUsername);
                        return false;
                    }
                }
            }

            // A password is needed only for non-token methods, and only when it is not asked for
            // at connect time. For example, LDAP with the box unticked and an empty password fails
            // here.
            if (!this.chkUseMyAccountSettings.Active && 
                !this.chkAlwaysAskPassword.Active && 
                this.CurrentAuthenticationMethod != HashiCorpVaultAuthenticationMethod.Token && 
                string.IsNullOrEmpty(this.txtPassword.Password))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.ThePasswordIsRequired, this.txtPassword);
                return false;
            }

            if (!isBrowse && !this.chkAlwaysPromptWithList.Active && string.IsNullOrEmpty(this.txtSecret.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheSecretIsRequired, this.txtSecret);
                return false;
            }

            return true;
        }

        private void SetControlStates()
        {
            // Both flags currently use the same three methods; they are kept separate so the
            // secret-path and mount-path rows can be changed independently.
            bool isSecretPathSupported = this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.UserPass || 
                                         this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.LDAP || 
                                         this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.OKTA;

            bool mountPathSupported = this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.UserPass ||
                                      this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.LDAP ||
                                      this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.OKTA;

            this.lblToken.Visible = this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.Token;
            this.txtToken.Visible = this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.Token;
            this.butRevealToken.Visible = this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.Token;
            this.lblUsername.Visible = isSecretPathSupported;
            this.txtUsername.Visible = isSecretPathSupported;
            this.lblPassword.Visible = isSecretPathSupported;
            this.txtPassword.Visible = isSecretPathSupported;
            this.butRevealPassword.Visible = isSecretPathSupported;
            this.chkAlwaysAskPassword.Visible = isSecretPathSupported;
            // Every widget in the size group is hidden or shown together, which covers the mount
            // path label and entry as a unit.
            this.sgMountPath.Widgets.ForEach(widget => widget.Visible = mountPathSupported);

            // Sensitivity is set apart from visibility: my-account settings lock the credential
            // inputs, whichever method's fields are showing.
            this.chkAlwaysAskPassword.Sensitive = !this.chkUseMyAccountSettings.Active;
            this.txtToken.Sensitive = !this.chkUseMyAccountSettings.Active;
            this.txtUsername.Sensitive = !this.chkUseMyAccountSettings.Active;
            // The password and its reveal button also stay locked when the data source disables
            // shared passwords.
            this.txtPassword.Sensitive = !this.chkUseMyAccountSettings.Active && !this.chkAlwaysAskPassword.Active && !ConnectionManager.DataSourceSettings.DisableSharedPassword;
            this.butRevealPassword.Sensitive = !this.chkUseMyAccountSettings.Active && !this.chkAlwaysAskPassword.Active && !ConnectionManager.DataSourceSettings.DisableSharedPassword;
            this.cbAuthenticationMethod.Sensitive = !this.chkUseMyAccountSettings.Active;
            this.txtMountPath.Sensitive = !this.chkUseMyAccountSettings.Active;
            this.txtSecret.Sensitive = !this.chkAlwaysPromptWithList.Active;
            this.butBrowseSecrets.Sensitive = !this.chkAlwaysPromptWithList.Active;

            // The labels copy their fields' final sensitivity, so they must come after the field
            // assignments above. lblSecret follows the browse button, which shares the secret
            // entry's rule.
            this.lblUsername.Sensitive = this.txtUsername.Sensitive;
            this.lblPassword.Sensitive = this.txtPassword.Sensitive;
            this.lblSecret.Sensitive = this.butBrowseSecrets.Sensitive;
            this.lblAuthenticationMethod.Sensitive = this.cbAuthenticationMethod.Sensitive;
            this.lblToken.Sensitive = this.txtToken.Sensitive;
        }

        #region Event Handler

        private void OnBrowseSecrets(object sender, EventArgs args)
        {
            // Passing true skips the secret-path requirement, since the path is what this browse
            // produces.
            if (!this.CanSaveFromControls(true))
            {
                return;
            }

            // The widget values are the defaults; in my-account mode all five are replaced by the
            // stored settings below.
            HashiCorpVaultAuthenticationMethod authenticationMethod = this.CurrentAuthenticationMethod;
            string hashiCorpVaultToken = this.txtToken.Password;
            string hashiCorpVaultUsername = this.txtUsername.Text;
            string hashiCorpVaultPassword = this.txtPassword.Password;
            string hashiCorpVaultMountPoint = this.txtMountPath.Text;

            if (this.chkUseMyAccountSettings.Active)
            {
                DataSourceUserSettings userSettings = MyAccountSettingsManager.GetUserSettings(Engine.Context.UserSettings.HashiCorpVaultSaveLocation, Engine);
                // The dialog opens when the stored settings lack what their own method needs: a
                // token for Token, or both user name and password otherwise. For example, stored
                // LDAP settings with a user name but no password trigger it.
                if ((userSettings.HashiCorpVaultAuthenticationMethod == HashiCorpVaultAuthenticationMethod.Token && string.IsNullOrEmpty(userSettings.HashiCorpVaultToken)) ||
                    userSettings.HashiCorpVaultAuthenticationMethod != HashiCorpVaultAuthenticationMethod.Token && (string.IsNullOrEmpty(userSettings.HashiCorpVaultUsername) || string.IsNullOrEmpty(userSettings.HashiCorpVaultPassword)))
                {
                    // Closing the dialog without accepting ends the browse.
                    if (!Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.HashiCorpVaultSecretResolver, Engine))
                    {
                        return;
                    }

                    userSettings = MyAccountSettingsManager.GetUserSettings(Engine.Context.UserSettings.HashiCorpVaultSaveLocation, Engine);
                }
                // The settings are read again after the dialog, so changes made in the dialog are
                // used by this browse.
                authenticationMethod = userSettings.HashiCorpVaultAuthenticationMethod;
                hashiCorpVaultToken = userSettings.HashiCorpVaultToken;
                hashiCorpVaultUsername = userSettings.HashiCorpVaultUsername;
                hashiCorpVaultPassword = userSettings.HashiCorpVaultPassword;
                hashiCorpVaultMountPoint = userSettings.HashiCorpVaultMountPoint;
            }

            // The prompted password replaces whichever password was chosen above, including one
            // from my-account settings. Visible limits this to methods that use a password.
            if (this.chkAlwaysAskPassword.Visible && this.chkAlwaysAskPassword.Active)
            {
                LoginPasswordWindow loginForm = new LoginPasswordWindow(BusinessResources.CredentialResolverConnectionType_HashiCorpVault, ImageResources.RibbonCredentialsLarge);
                try
                {
                    if (loginForm.Run() != (int)ResponseType.Ok)
                    {
                        return;
                    }

                    hashiCorpVaultPassword = loginForm.Password;
                }
                finally
                {
                    // The window is disposed whether the prompt was accepted or cancelled.
                    loginForm.Dispose();
                }
            }

            // The server and namespace always come from the text fields, even in my-account mode.
            var result = Kernel.UIService.ShowSelectHashiCorpVaultEntry(authenticationMethod, this.txtServer.Text, this.txtNamespace.Text, hashiCorpVaultUsername, hashiCorpVaultPassword, hashiCorpVaultToken, hashiCorpVaultMountPoint);
            if (result.Canceled)
            {
                return;
            }

            this.txtSecret.Text = result.Path;
            // Only a browse sets the engine type, so a typed path keeps whatever value was last
            // set.
            this.selectedEngineType = result.EngineType;
        }

        /// <summary>
        /// This handler and the three below only recompute the widget states; none of them changes
        /// stored values.
        /// </summary>
        private void OnAuthenticationMethodChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnUseMyAccountSettings(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnAlwaysAskPassword(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnAlwaysPromptWithList(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        #endregion

        #region Value Comparisons

        /// <summary>
        /// Compares against the method saved on the connection being edited, not the current combo
        /// selection.
        /// </summary>
        private bool IsConnectionAuthenticationMethod(HashiCorpVaultAuthenticationMethod value)
        {
            return value == this.Connection.Credentials.HashiCorpVaultAuthenticationMethod;
        }

        #endregion
    }
}
