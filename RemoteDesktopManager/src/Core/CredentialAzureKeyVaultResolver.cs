/*
 * Resolves a connection's username and password from Azure Key Vault. Execute takes the client ID
 * and secret either from the user's My Account settings, when the connection asks for them and
 * policy allows it, or from the credentials connection itself. It then fetches a secret, either
 * one the user picks from a list or the one named on the connection, and stores its value in
 * Password. InjectDynamicValue can replace the secret name and turn off the list, which changes
 * both the path Execute takes and what HasPromptForCredentials reports.
 */
using Daldevel.RemoteDesktopManager.Business;

using System;

using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Threading.Tasks;

namespace Core
{
    public class CredentialAzureKeyVaultResolver : CredentialResolver
    {
        /// <summary>
        /// Hands Auto mode to the base, which is the only mode in which Execute may open the My
        /// Account settings dialog when stored client credentials are missing.
        /// </summary>
        public CredentialAzureKeyVaultResolver(CredentialsConnection credentialsConnection)
            : base(credentialsConnection, CredentialResolveMode.Auto)
        {

        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            try
            {
                // Manual mode fails at once, before any vault call or dialog.
                if (CredentialResolveMode == CredentialResolveMode.Manual)
                    return false;

                // The base result is discarded, so Execute's return value depends only on the
                // vault lookup below.
                base.Execute(credConnection, owner, destination);

                CredentialsConnection credentialsConnection = credConnection.Credentials;

                // Starts as the connection's vault URL; the else branch sets the same value.
                string url = credentialsConnection.AzureKeyVaultURL;
                string clientId;
                string secret;

                if (credentialsConnection.AzureKeyVaultUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
                {
                    DataSourceUserSettings userSettings = MyAccountSettingsManager.GetUserSettings(DataSourceManager.UserSettings.AzureKeyVaultSaveLocation);
                    // If either stored value is missing, only Auto mode may prompt for them, and a
                    // dismissed dialog makes resolution fail.
                    if (string.IsNullOrEmpty(userSettings.AzureKeyVaultClientID) || string.IsNullOrEmpty(userSettings.AzureKeyVaultClientSecret))
                    {
                        if (this.CredentialResolveMode != CredentialResolveMode.Auto)
                            return false;

                        if (!UIService.ShowMyAccountSettings(MyAccountSettingsType.AzureKeyVault))
                            return false;
                    }

                    clientId = userSettings.AzureKeyVaultClientID;
                    secret = userSettings.AzureKeyVaultClientSecret;
                }
                else
                {
                    url = credentialsConnection.AzureKeyVaultURL;
                    clientId = credentialsConnection.AzureKeyVaultClientID;
                    secret = credentialsConnection.AzureKeyVaultClientSecret;
                }

                // UserName is set before any secret is fetched, so it keeps this value even when a
                // later step returns false.
                UserName = VariableManager.ReplaceVariables(credentialsConnection.AzureKeyVaultUsername, owner, 0, true);

                if (credentialsConnection.AzureKeyVaultAlwaysPromptWithList)
                {
                    // This path retrieves the secret with the client returned by the dialog, not
                    // with clientId and secret directly.
                    var result = UIService.ShowSelectAzureKeyVaultEntry(url, clientId, secret);
                    if(result.Canceled)
                        return false;

                    if(result.SelectedItem == null)
                        return false;

                    // Running the await inside Task.Run and blocking on Result waits synchronously
                    // without resuming on the caller's synchronization context.
                    var response = Task.Run(async () => 
                    {
                        return await AzureKeyVaultManager.RetrieveSecret(result.SelectedItem.Id, result.Client);
                    }).Result;

                    // The response pairs a secret bundle (Item1) with error text (Item2). Any
                    // non-empty error is logged, shown to the user and turns into a false result.
                    var exception = response.Item2;

                    if (!string.IsNullOrEmpty(exception))
                    {
                        LogManager.LogError(exception);
                        UIService.ShowErrorMessage(exception);
                        return false;
                    }

                    var secretBundle = response.Item1;
                    Password = secretBundle.Value;

                    return true;
                }
                else
                {
                    string secretName = credentialsConnection.AzureKeyVaultSecretName;

                    var client = AzureKeyVaultManager.InitializeClient(clientId, secret);
                    var response = Task.Run(async () =>
                    {
                        return await AzureKeyVaultManager.RetrieveSecret(secretName, client);
                    }).Result;

                    var exception = response.Item2;

                    if (!string.IsNullOrEmpty(exception))
                    {
                        LogManager.LogError(exception);
                        UIService.ShowErrorMessage(exception);
                        return false;
                    }

                    var secretBundle = response.Item1;
                    // A null bundle with no error is treated as a cancelled connection. The catch
                    // filter below lets this exception reach the caller.
                    if (secretBundle == null)
                        throw new UserCancelConnectionException();

                    Password = secretBundle.Value;

                    return true;
                }
            }
            catch (Exception ex) when (!(ex is UserCancelConnectionException))
            {
                LogManager.LogDebug(ex);
                UIService.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                return false;
            }
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            // A dynamic value means InjectDynamicValue will supply the secret name and turn off
            // the list, so no prompt is expected.
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
                return false;
            // Reads the resolver's own credentials connection, not the connection parameter.
            return credentialsConnection.AzureKeyVaultAlwaysPromptWithList;
        }

        public override bool InjectDynamicValue(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            var dynamicValue = GetCredentialDynamicValue(owner, destination);

            if (owner == null || credentialConnection == null || string.IsNullOrEmpty(dynamicValue))
                return false;

            if (string.IsNullOrWhiteSpace(dynamicValue))
                return false;

            // Changes the passed credentials connection in place. Turning off the list sends
            // Execute down the named-secret path.
            credentialConnection.AzureKeyVaultSecretName = dynamicValue;
            credentialConnection.AzureKeyVaultAlwaysPromptWithList = false;

            return true;
        }
    }
}
