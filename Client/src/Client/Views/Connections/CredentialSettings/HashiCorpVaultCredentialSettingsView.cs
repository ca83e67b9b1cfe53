/*
 * Edits the vault credential settings of a connection in a Gtk panel. The authentication method
 * chosen in the combo box drives the rest. SetControlStates shows only the token or the username
 * and password rows for that method, and greys out fields covered by My Account Settings or the
 * list prompt. Each toggle and combo handler calls it again. CanSaveFromControls checks the
 * widgets for both saving and browsing, requiring the secret path only on save. OnBrowseSecrets
 * resolves the credentials to use, opens the secret picker, and keeps the chosen path and engine
 * type, which SaveInConnection then writes with the other fields.
 */
using System;
using Client.Views.Connections;
using Client.Views.Controls;
using Client.Windows.Login;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIService = Daldevel.RemoteDesktopManager.Managers.UIService;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(HashiCorpVaultCredentialResolverConnectionTypeDescriptor))]
    public partial class HashiCorpVaultCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Fields

        /// <summary>
        /// Index of the store column that holds the HashiCorpVaultAuthenticationMethod value of
        /// each combo row. CurrentAuthenticationMethod casts that cell back to the enum.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

#pragma warning disable CS0169, CS0649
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
#pragma warning restore CS0169, CS0649

        /// <summary>
        /// Wrappers built in the constructor over raw builder widgets rather than bound by the
        /// Builder.Object attribute.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        private readonly PasswordEntry txtToken;

        /// <summary>
        /// Engine type of the secret last picked by browsing. When it is still null at save time,
        /// KeyValueVersion2 is written.
        /// </summary>
        private HashiCorpVaultEngineType? selectedEngineType;

        #endregion

        #region Constructors

        public HashiCorpVaultCredentialSettingsView(ConnectionEngine engine, Business.Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            // Each password entry is paired with its reveal button taken from the same builder,
            // and is given this connection as TouchConnection.
            this.txtPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butRevealPassword"))) { TouchConnection = this.Connection };
            this.txtToken = new PasswordEntry(this.Builder.GetRawOwnedObject("txtToken"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butRevealToken"))) { TouchConnection = this.Connection };
            
            this.LoadSettings();
        }

        #endregion

        #region Properties

        private HashiCorpVaultAuthenticationMethod CurrentAuthenticationMethod
        {
            get
            {
                TreeIter it;
                // With no active row, Token is reported, so validation, saving and control states
                // all treat an unselected combo as the token method.
                if (!this.cbAuthenticationMethod.GetActiveIter(out it))
                    return HashiCorpVaultAuthenticationMethod.Token;

                return (HashiCorpVaultAuthenticationMethod)this.storeAuthenticationMethod.GetValue(it, COMBOBOX_COLUMN_VALUE);
            }
        }

        #endregion

        #region Override Methods

        public override bool SaveInConnection(Business.Connection connectionToSave)
        {
            if (!this.CanSaveFromControls())
                return false;

            var username = String.Empty;
            var password = String.Empty;
            var token = String.Empty;

            // Only the fields used by the current method are filled; the others stay empty and are
            // saved empty. For example, switching from LDAP to Token and saving clears the stored
            // username and password.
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
            // With the list prompt on, no fixed secret path is stored, even if one is still typed.
            connectionToSave.Credentials.HashiCorpVaultSecretPath = this.chkAlwaysPromptWithList.Active ? String.Empty : this.txtSecret.Text;
            connectionToSave.Credentials.HashiCorpVaultUseMyAccountSettings = this.chkUseMyAccountSettings.Active;
            connectionToSave.Credentials.HashiCorpVaultAlwaysPromptWithList = this.chkAlwaysPromptWithList.Active;
            // The box is visible only for the three username and password methods, so with Token
            // the flag is saved as false whatever the box shows.
            connectionToSave.Credentials.HashiCorpVaultAlwaysAskPassword = this.chkAlwaysAskPassword.Visible && this.chkAlwaysAskPassword.Active;
            connectionToSave.Credentials.HashiCorpVaultEngineType = this.selectedEngineType ?? HashiCorpVaultEngineType.KeyValueVersion2;

            return true;
        }

        /// <summary>
        /// isBrowse is true when called from the browse button; the secret path may then be empty,
        /// since browsing is how it gets filled. The checks run in order and stop at the first
        /// failure, showing its message.
        /// </summary>
        private bool CanSaveFromControls(bool isBrowse = false)
        {
            if (String.IsNullOrEmpty(this.txtServer.Text))
            {
                Managers.UIManager.ShowValidationErrorMessage(MsgResources.TheHostIsRequired, this.txtServer);
                return false;
            }

            // With My Account Settings on, the token and username come from the user's settings,
            // so the panel's fields are not required.
            if (!this.chkUseMyAccountSettings.Active)
            {
                if (this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.Token)
                {
                    if (String.IsNullOrEmpty(this.txtToken.Password))
                    {
                        Managers.UIManager.ShowErrorMessage(MsgResources.TheTokenIsRequired);
                        return false;
                    }
                }
                else
                {
                    if (String.IsNullOrEmpty(this.txtUsername.Text))
                    {
                        Managers.UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, this.txtUsername);
                        return false;
                    }
                }
            }

            // A password is required only for the username and password methods. It is not
            // required when My Account Settings is on or Always ask password is ticked.
            if (!this.chkUseMyAccountSettings.Active && !this.chkAlwaysAskPassword.Active
                && this.CurrentAuthenticationMethod != HashiCorpVaultAuthenticationMethod.Token
                && String.IsNullOrEmpty(this.txtPassword.Password))
            {
                Managers.UIManager.ShowValidationErrorMessage(MsgResources.ThePasswordIsRequired, this.txtPassword);
                return false;
            }

            if (!isBrowse && !this.chkAlwaysPromptWithList.Active && String.IsNullOrEmpty(this.txtSecret.Text))
            {
                Managers.UIManager.ShowValidationErrorMessage(MsgResources.TheSecretIsRequired, this.txtSecret);
                return false;
            }

            return true;
        }

        #endregion

        #region Private Methods

        private void SetControlStates()
        {
            bool authRequiresUserPass =
                this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.OKTA ||
                this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.LDAP ||
                this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.UserPass;

            // The mount path is shown for the same three methods and hidden for Token.
            bool mountPathSupported =
                this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.OKTA ||
                this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.LDAP ||
                this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.UserPass;

            this.lblToken.Visible = this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.Token;
            this.txtToken.Visible = this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.Token;
            this.butRevealToken.Visible = this.CurrentAuthenticationMethod == HashiCorpVaultAuthenticationMethod.Token;

            this.lblUsername.Visible = authRequiresUserPass;
            this.txtUsername.Visible = authRequiresUserPass;
            this.lblPassword.Visible = authRequiresUserPass;
            this.txtPassword.Visible = authRequiresUserPass;
            this.butRevealPassword.Visible = authRequiresUserPass;
            this.chkAlwaysAskPassword.Visible = authRequiresUserPass;

            // All widgets in the mount path size group show or hide together.
            this.sgMountPath.Widgets.ForEach(widget => widget.Visible = mountPathSupported);

            // My Account Settings greys out every credential input, including the method combo and
            // the mount path.
            this.chkAlwaysAskPassword.Sensitive = !this.chkUseMyAccountSettings.Active;
            this.txtToken.Sensitive = !this.chkUseMyAccountSettings.Active;
            this.txtUsername.Sensitive = !this.chkUseMyAccountSettings.Active;
            // The shared-password setting of the data source also locks the password field and its
            // reveal button.
            this.txtPassword.Sensitive = !this.chkUseMyAccountSettings.Active && !this.chkAlwaysAskPassword.Active && !ConnectionManager.DataSourceSettings.DisableSharedPassword;
            // The reveal button follows the same three conditions as the password entry it belongs
            // to.
            this.butRevealPassword.Sensitive = !this.chkUseMyAccountSettings.Active && !this.chkAlwaysAskPassword.Active && !ConnectionManager.DataSourceSettings.DisableSharedPassword;
            this.cbAuthenticationMethod.Sensitive = !this.chkUseMyAccountSettings.Active;
            this.txtMountPath.Sensitive = !this.chkUseMyAccountSettings.Active;

            this.txtSecret.Sensitive = !this.chkAlwaysPromptWithList.Active;
            this.butBrowseSecrets.Sensitive = !this.chkAlwaysPromptWithList.Active;

            // Each label copies the sensitivity of its control, so these lines must stay after the
            // controls are set. The secret label follows the browse button, which has the same
            // value as the secret entry.
            this.lblUsername.Sensitive = this.txtUsername.Sensitive;
            this.lblPassword.Sensitive = this.txtPassword.Sensitive;
            this.lblSecret.Sensitive = this.butBrowseSecrets.Sensitive;
            this.lblAuthenticationMethod.Sensitive = this.cbAuthenticationMethod.Sensitive;
            this.lblToken.Sensitive = this.txtToken.Sensitive;
        }

        #endregion

        #region Events

        private void OnBrowseSecrets(object sender, EventArgs args)
        {
            if (!this.CanSaveFromControls(true))
                return;

            // Panel values are copied first and may be replaced below, so the picker receives one
            // consistent set.
            var currentAuthenticationMethod = this.CurrentAuthenticationMethod;
            var token = this.txtToken.Password;
            var username = this.txtUsername.Text;
            var password = this.txtPassword.Password;
            var mountPoint = this.txtMountPath.Text;

            if (this.chkUseMyAccountSettings.Active)
            {
                var userSettings = MyAccountSettingsManager.GetUserSettings(this.Engine, this.Engine.Context.UserSettings.HashiCorpVaultSaveLocation);

                // User settings count as incomplete when the token method has no token, or when
                // any other method lacks a username or a password. The dialog is then shown;
                // cancelling it aborts the browse, and otherwise the settings are read again.
                if ((userSettings.HashiCorpVaultAuthenticationMethod == HashiCorpVaultAuthenticationMethod.Token && String.IsNullOrEmpty(userSettings.HashiCorpVaultToken))
                    || (userSettings.HashiCorpVaultAuthenticationMethod != HashiCorpVaultAuthenticationMethod.Token && (String.IsNullOrEmpty(userSettings.HashiCorpVaultUsername) || String.IsNullOrEmpty(userSettings.HashiCorpVaultPassword))))
                {
                    if (!Kernel.UIService.ShowMyAccountSettings(this.Engine, MyAccountSettingsType.HashiCorpVaultPAM))
                    {
                        return;
                    }

                    userSettings = MyAccountSettingsManager.GetUserSettings(this.Engine, this.Engine.Context.UserSettings.HashiCorpVaultSaveLocation);
                }

                // All five values, including the method, come from the user settings, so the
                // panel's combo choice is ignored here.
                currentAuthenticationMethod = userSettings.HashiCorpVaultAuthenticationMethod;
                token = userSettings.HashiCorpVaultToken;
                username = userSettings.HashiCorpVaultUsername;
                password = userSettings.HashiCorpVaultPassword;
                mountPoint = userSettings.HashiCorpVaultMountPoint;
            }

            // This test reads the panel's own method and checkbox, not the user settings, so a
            // ticked box can replace a password that came from My Account Settings.
            if (this.chkAlwaysAskPassword.Visible && this.chkAlwaysAskPassword.Active)
            {
                // The window is disposed by the using block after the password is read. Any
                // response other than Ok aborts the browse.
                using (var loginPasswordWindow = new LoginPasswordWindow(global::Daldevel.RemoteDesktopManager.Properties.BusinessResources.CredentialResolverConnectionType_HashiCorpVault, ImageResources.GetSvgLargeImage(SvgNames.Credentials)))
                {
                    if (loginPasswordWindow.Run() != (int)ResponseType.Ok)
                        return;

                    password = loginPasswordWindow.Password;
                }
            }

            // Cancelling leaves both the secret path and the engine type as they were.
            var selectionResult = Kernel.UIService.ShowSelectHashiCorpVaultEntry(this.Engine, currentAuthenticationMethod, this.txtServer.Text, this.txtNamespace.Text, username, password, token, mountPoint);
            if (selectionResult.Canceled)
                return;

            this.txtSecret.Text = selectionResult.Path;
            this.selectedEngineType = selectionResult.EngineType;
        }

        /// <summary>
        /// All four handlers rebuild the whole control state, since each widget's visibility and
        /// sensitivity depend on several other widgets at once.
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
    }
}
