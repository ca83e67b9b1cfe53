using Client.Utils;
using Daldevel.RemoteDesktopManager;

namespace Client.Views.Connections.CredentialSettings
{
    public partial class HashiCorpVaultCredentialSettingsView
    {
        /// <summary>
        /// Shows the entry's stored HashiCorp Vault settings, the values SaveInConnection writes back.
        /// </summary>
        private void LoadSettings()
        {
            var credentials = Connection.Credentials;
            cbAuthenticationMethod.PopulateLocalized(credentials.HashiCorpVaultAuthenticationMethod);
            txtServer.Text = credentials.HashiCorpVaultServer ?? string.Empty;
            txtNamespace.Text = credentials.HashiCorpVaultNamespace ?? string.Empty;
            txtUsername.Text = credentials.HashiCorpVaultUsername ?? string.Empty;
            txtPassword.Password = credentials.HashiCorpVaultPassword ?? string.Empty;
            txtToken.Password = credentials.HashiCorpVaultToken ?? string.Empty;
            txtMountPath.Text = credentials.HashiCorpVaultMountPoint ?? string.Empty;
            txtSecret.Text = credentials.HashiCorpVaultSecretPath ?? string.Empty;
            chkUseMyAccountSettings.Active = credentials.HashiCorpVaultUseMyAccountSettings;
            chkAlwaysPromptWithList.Active = credentials.HashiCorpVaultAlwaysPromptWithList;
            chkAlwaysAskPassword.Active = credentials.HashiCorpVaultAlwaysAskPassword;
            selectedEngineType = credentials.HashiCorpVaultEngineType;

            SetControlStates();
        }
    }
}
