/*
 * Edits the Azure Key Vault credential settings of a connection. The constructor wraps the
 * client-secret entry with a visibility toggle, then LoadSettings copies the stored values from
 * Connection.Credentials into the widgets. SaveInConnection validates the form and writes every
 * value back to the connection it is given. OnBrowseSecret lets the user pick the secret name from
 * the vault, using either the form's client ID and secret or those from the user's account
 * settings. Two toggle handlers enable or disable the widgets held in the size groups.
 */
using System;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.Connections.CredentialSettings
{
    /// <summary>
    /// The attribute links this view to the Azure Key Vault credential resolver descriptor type.
    /// </summary>
    [EditorForTypeDescriptor(typeof(AzureKeyVaultCredentialResolverConnectionTypeDescriptor))]
    public class AzureKeyVaultCredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// The Builder.Object fields are filled from the builder's UI definition; the default
        /// initializer only gives the readonly fields a value at compile time.
        /// </summary>
        [Builder.Object] private readonly CheckButton chkUseAccountSettings = default;
        [Builder.Object] private readonly Entry txtUrl = default;
        [Builder.Object] private readonly Entry txtTenantId = default;
        [Builder.Object] private readonly Entry txtClientId = default;
        [Builder.Object] private readonly Entry txtUsername = default;
        [Builder.Object] private readonly Entry txtSecret = default;
        [Builder.Object] private readonly CheckButton chkPromptList = default;
        /// <summary>
        /// sgAccountSettings holds the widgets that are disabled while account settings are in use,
        /// and sgSecret holds those disabled while the list prompt is on.
        /// </summary>
        [Builder.Object] private readonly SizeGroup sgAccountSettings = default;
        [Builder.Object] private readonly SizeGroup sgSecret = default;
        /// <summary>
        /// This entry is built in the constructor from the raw builder object, so it is not a
        /// Builder.Object field.
        /// </summary>
        private readonly PasswordEntry txtClientSecret;

        public AzureKeyVaultCredentialSettingsView(ConnectionEngine engine, Business.Connection connection, ConnectionEditMode connectionEditMode) 
            : base(engine, connection, connectionEditMode)
        {
            // The visibility button is set up on the same builder object that the next line
            // fetches as a Button for the password entry.
            new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butVisibility"));
            this.txtClientSecret = new PasswordEntry(this.Builder.GetRawOwnedObject("txtClientSecret"), this.Builder.GetObject("butVisibility") as Button) { TouchConnection = Connection};
            // This must run after txtClientSecret is assigned, because LoadSettings writes its
            // Password.
            LoadSettings();
        }

        public override bool SaveInConnection(Business.Connection connectionToSave)
        {
            // The client ID and secret are required only when account settings are off. For
            // example, with the box checked and both fields blank, validation passes.
            if (!this.chkUseAccountSettings.Active && string.IsNullOrEmpty(this.txtClientId.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheClientIdIsRequired);
                return false;
            }

            if (!this.chkUseAccountSettings.Active && string.IsNullOrEmpty(this.txtClientSecret.Password))
            {
                UIManager.ShowErrorMessage(MsgResources.TheClientSecretIsRequired);
                return false;
            }

            // The secret name is needed unless the list prompt is on. Whitespace-only text is
            // rejected here, while the client fields only reject empty text.
            if (!this.chkPromptList.Active && string.IsNullOrWhiteSpace(this.txtSecret.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheSecretIsRequired);
                return false;
            }

            // Fields that are disabled are blanked before saving, so stale values are not
            // persisted. This also clears the visible widgets.
            if (this.chkPromptList.Active) this.txtSecret.Text = string.Empty;
            if (this.chkUseAccountSettings.Active)
            {
                this.txtClientId.Text = string.Empty;
                this.txtClientSecret.Password = string.Empty;
            }

            // Nothing is written until every check has passed, so a false return leaves
            // connectionToSave unchanged.
            connectionToSave.Credentials.AzureKeyVaultUseMyAccountSettings = this.chkUseAccountSettings.Active;
            connectionToSave.Credentials.AzureKeyVaultURL = this.txtUrl.Text;
            connectionToSave.Credentials.AzureKeyVaultTenantID = this.txtTenantId.Text;
            connectionToSave.Credentials.AzureKeyVaultClientID = this.txtClientId.Text;
            connectionToSave.Credentials.AzureKeyVaultClientSecret = this.txtClientSecret.Password;
            connectionToSave.Credentials.AzureKeyVaultUsername = this.txtUsername.Text;
            connectionToSave.Credentials.AzureKeyVaultSecretName = this.txtSecret.Text;
            connectionToSave.Credentials.AzureKeyVaultAlwaysPromptWithList = this.chkPromptList.Active;

            return true;
        }

        private void LoadSettings()
        {
            this.chkUseAccountSettings.Active = Connection.Credentials.AzureKeyVaultUseMyAccountSettings;
            this.txtUrl.Text = Connection.Credentials.AzureKeyVaultURL;
            this.txtTenantId.Text = Connection.Credentials.AzureKeyVaultTenantID;
            this.txtClientId.Text = Connection.Credentials.AzureKeyVaultClientID;
            this.txtClientSecret.Password = Connection.Credentials.AzureKeyVaultClientSecret;
            this.txtUsername.Text = Connection.Credentials.AzureKeyVaultUsername;
            this.txtSecret.Text = Connection.Credentials.AzureKeyVaultSecretName;
            this.chkPromptList.Active = Connection.Credentials.AzureKeyVaultAlwaysPromptWithList;
        }

        private void OnBrowseSecret(object sender, EventArgs args)
        {
            var uri = this.txtUrl.Text;
            var tenantId = this.txtTenantId.Text;
            var clientId = this.txtClientId.Text;
            var clientSecret = this.txtClientSecret.Password;

            // If the stored account client ID or secret is empty, the My Account dialog opens
            // first; a false return from it aborts the browse.
            if (this.chkUseAccountSettings.Active)
            {
                if (string.IsNullOrEmpty(DataSourceService.UserSettings.AzureKeyVaultClientID) ||
                    string.IsNullOrEmpty(DataSourceService.UserSettings.AzureKeyVaultClientSecret))
                {
                    if (!UIManager.ShowMyAccountSettings(MyAccountSettingsType.AzureKeyVault, Engine)) return;
                }

                clientId = DataSourceManager.UserSettings.AzureKeyVaultClientID;
                clientSecret = DataSourceManager.UserSettings.AzureKeyVaultClientSecret;
            }

            // These checks run after the account values have been substituted, so with account
            // settings on they check the account's client ID and secret.
            if (string.IsNullOrEmpty(uri))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                return;
            }
            if (string.IsNullOrEmpty(clientId))
            {
                UIManager.ShowErrorMessage(MsgResources.TheClientIdIsRequired);
                return;
            }
            if (string.IsNullOrEmpty(clientSecret))
            {
                UIManager.ShowErrorMessage(MsgResources.TheClientSecretIsRequired);
                return;
            }

            var result = UIService.ShowSelectAzureKeyVaultEntry(Engine, uri, tenantId, clientId, clientSecret);

            // Cancelling or choosing nothing leaves the secret name unchanged; only the item's
            // Name is copied.
            if (result.Canceled || result.SelectedItem == null) return;
            this.txtSecret.Text = result.SelectedItem.Name;
        }

        private void OnUseAccountSettings(object sender, EventArgs args)
        {
            // Each widget's Sensitive is set to the inverse of the check box.
            this.sgAccountSettings.Widgets.ForEach(widget => widget.Sensitive = !this.chkUseAccountSettings.Active);
        }

        private void OnPromptWithListToggle(object sender, EventArgs args)
        {
            this.sgSecret.Widgets.ForEach(widget => widget.Sensitive = !this.chkPromptList.Active);
        }
    }
}
