/*
 * Describes the Azure Key Vault credential kind: its display name, its password-manager category,
 * its resolver and its flow for picking a secret as a dynamic value. BrowseDynamicValue expands
 * variables in the credential entry and takes the vault URL, tenant and client identity from it.
 * The client identity can come from the user's account settings instead, read through the base
 * class's GetUserSettings at the location SaveLocation gives. It passes all four values to
 * GetCredentialDynamicParameterBrowseResult, which opens a picker dialog and fetches the chosen
 * secret through AzureKeyVaultManager.
 */
using Azure.Security.KeyVault.Secrets;
using System.Threading.Tasks;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class AzureKeyVaultCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public AzureKeyVaultCredentialResolverConnectionTypeDescriptor() :
            base(BusinessResources.CredentialResolverConnectionType_AzureKeyVault,
                CredentialResolverConnectionType.AzureKeyVault, SvgNames.AzureKeyVault)
        {
        }

        public override CredentialCategory Category => CredentialCategory.PasswordManager;

        public override MyAccountSettingsSaveLocation SaveLocation => Engine.Context.UserSettings.AzureKeyVaultSaveLocation;

        public override CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credentials, string credentialDynamicValue, string credentialDynamicDescription)
        {
            // The entry is saved to a string, variables in that string are replaced using the
            // entry itself, and the string is loaded back as the Connection the rest of the method
            // reads.
            credentials = SerializationManager.LoadObjectFromString<Connection>(VariableManager.ReplaceVariables(SerializationManager.SaveObjectToString(credentials), credentials), true);
            var KeyVaultURL = credentials.Credentials.AzureKeyVaultURL;
            var TenantId = credentials.Credentials.AzureKeyVaultTenantID;
            var ClientId = credentials.Credentials.AzureKeyVaultClientID;
            var ClientSecret = credentials.Credentials.AzureKeyVaultClientSecret;

            // Account settings replace only the client ID and secret; the URL and tenant always
            // come from the entry. When the policy disables account settings, the entry's own
            // values are used even if the entry asks for account settings.
            if (credentials.Credentials.AzureKeyVaultUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                var settings = GetUserSettings();

                // If either the client ID or the secret is empty, the account-settings dialog
                // opens, and declining it ends the browse with a failed result.
                if (string.IsNullOrEmpty(settings.AzureKeyVaultClientID) || string.IsNullOrEmpty(settings.AzureKeyVaultClientSecret))
                {
                    if (!ShowMyAccountSettings())
                    {
                        return new CredentialDynamicParameterBrowseResult(false);
                    }
                }
                ClientId = settings.AzureKeyVaultClientID;
                ClientSecret = settings.AzureKeyVaultClientSecret;
            }
            return GetCredentialDynamicParameterBrowseResult(KeyVaultURL, TenantId, ClientId, ClientSecret);
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialAzureKeyVaultResolver(credentialsConnection);
        }

        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.AzureKeyVault && connection.Credentials.AzureKeyVaultAlwaysPromptWithList;
        }

        public CredentialDynamicParameterBrowseResult GetCredentialDynamicParameterBrowseResult(string url, string tenantID, string clientID, string clientSecret)
        {
            // A null result, a cancel and an empty selection each count as a failed browse.
            var result = UIService.ShowSelectAzureKeyVaultEntry(url, tenantID, clientID, clientSecret);
            if (result == null || result.Canceled || result.SelectedItem == null)
            {
                return new CredentialDynamicParameterBrowseResult(false);
            }

            // The async fetch runs on the thread pool, and Result blocks until it ends, so this
            // method stays synchronous for its callers.
            var keyVaultResult = Task.Run(async () =>
            {
                return await AzureKeyVaultManager.GetSecret(result.Client, result.SelectedItem.Name);
            }).Result;

            // When the fetch fails, an error message is shown and null is returned rather than a
            // failed result object, so callers must handle null here.
            if (!keyVaultResult.success)
            {
                UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorFetchingTheSecret);
                return null;
            }
            // The secret name is used as both the stored value and its description.
            return new CredentialDynamicParameterBrowseResult(true, keyVaultResult.secret.Name, keyVaultResult.secret.Name);
        }

        public override bool ShowMyAccountSettings()
        {
            return UIService.ShowMyAccountSettings(MyAccountSettingsType.AzureKeyVault, Engine);
        }

    }
    
}
