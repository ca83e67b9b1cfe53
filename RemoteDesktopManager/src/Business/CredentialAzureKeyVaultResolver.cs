/*
 * Resolves a credential by reading a secret from Azure Key Vault into Password and taking the user
 * name from the entry after variable replacement. Execute takes the client ID and secret either
 * from the entry or from per-user account settings. It then either lets the user pick a secret
 * from a list or fetches the named secret directly, waiting on the async call synchronously.
 * InjectDynamicValue can overwrite the secret name beforehand. HasPromptForCredentials reports the
 * list prompt, and ClearPromptParameters switches it off.
 */
using Azure.Security.KeyVault.Secrets;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialAzureKeyVaultResolver : CredentialResolver
    {
        public CredentialAzureKeyVaultResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Automatic)
        {
        }

        /// <summary>
        /// Turns off the list prompt so a later Execute fetches the named secret without asking. A
        /// null entry is ignored.
        /// </summary>
        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (null == credentialConnection)
            {
                return;
            }

            credentialConnection.AzureKeyVaultAlwaysPromptWithList = false;
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination,
            ConnectionEngine engine, CredentialResolveParameters? resolveParameters = null, OpenConnectionParameter? openConnectionParameters = null)
        {
            // Any exception except a user cancel is logged, shown as an error and turned into
            // false, while cancels reach the caller.
            try
            {
                if (CredentialResolveMode == CredentialResolveMode.Disabled)
                {
                    return false;
                }

                base.Execute(credConnection, owner, destination, engine, resolveParameters);

                var credentialConnection = credConnection.Credentials;

                var vaultURL = credentialConnection.AzureKeyVaultURL;
                var tenantId = credentialConnection.AzureKeyVaultTenantID;
                var clientId = credentialConnection.AzureKeyVaultClientID;
                var clientSecret = credentialConnection.AzureKeyVaultClientSecret;

                // Account settings replace only the client ID and secret, so the vault URL and
                // tenant still come from the entry. When the policy disables account settings, the
                // entry's own values are used.
                if (credentialConnection.AzureKeyVaultUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
                {
                    var userSettings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.AzureKeyVaultSaveLocation, engine);
                    if (string.IsNullOrEmpty(userSettings.AzureKeyVaultClientID) || string.IsNullOrEmpty(userSettings.AzureKeyVaultClientSecret))
                    {
                        // Outside interactive mode no dialog may be shown, so missing account
                        // values end resolution with false.
                        if (CredentialResolveMode != CredentialResolveMode.Interactive)
                        {
                            return false;
                        }
                        if(!UIService.ShowMyAccountSettings(MyAccountSettingsType.AzureKeyVaultAccount, CurrentResolverEngine))
                        {
                            return false;
                        }
                    }
                    clientId = userSettings.AzureKeyVaultClientID;
                    clientSecret = userSettings.AzureKeyVaultClientSecret;
                }
#pragma warning disable CS0618
                // The user name is set before either secret path runs, so it is filled even when
                // the secret fetch later fails.
                this.UserName = VariableManager.ReplaceVariables(credentialConnection.AzureKeyVaultUsername, owner, 0, sessionDataResolver: engine);
#pragma warning restore CS0618
                if (credentialConnection.AzureKeyVaultAlwaysPromptWithList)
                {
                    // The dialog returns its own client, and that client is used for the fetch
                    // instead of one built from the values above.
                    var result = UIService.ShowSelectAzureKeyVaultEntry(vaultURL, tenantId, clientId, clientSecret);
                    if (result.Canceled || result.SelectedItem == null)
                    {
                        throw new UserCancelConnectionException();
                    }

                    // Task.Run moves the async call to the thread pool and .Result blocks until it
                    // finishes, which keeps Execute synchronous.
                    var getSecret = System.Threading.Tasks.Task.Run(async () => await AzureKeyVaultManager.GetSecret(result.Client, result.SelectedItem.Name)).Result;
                    if (!getSecret.success)
                    {
                        UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorFetchingTheSecret);
                        return false;
                    }

                    this.Password = getSecret.secret.Value;
                    return true;
                }

                var selectedSecretName = credentialConnection.AzureKeyVaultSecretName;
                var client = AzureKeyVaultManager.InitializeClient(vaultURL, tenantId, clientId, clientSecret);

                var result2 = System.Threading.Tasks.Task.Run(async () => await AzureKeyVaultManager.GetSecret(client, credentialConnection.AzureKeyVaultSecretName)).Result;
                if (!result2.success)
                {
                    UIManager.ShowErrorMessage(MsgResources.ThereWasAnErrorFetchingTheSecret);
                    return false;
                }

                // A successful call that returns no secret is treated as a cancel, so it bypasses
                // the generic error handler.
                if (result2.secret == null)
                {
                    throw new UserCancelConnectionException();
                }

                this.Password = result2.secret.Value;
                return true;
            }
            catch (Exception ex) when (ex is not UserCancelConnectionException)
            {
                LogManager.LogDebug(ex);
                UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                return false;
            }
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            // A dynamic value supplies the secret name for each use, so no prompt is reported.
            // Otherwise the answer comes from the resolver's own credentials, not from the
            // argument.
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
            {
                return false;
            }
            return credentialsConnection.AzureKeyVaultAlwaysPromptWithList;
        }

        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner is null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection)) return false;

            var dynamicValue = GetCredentialDynamicValue(owner, destination);
            // Empty and whitespace-only values are rejected, which leaves the stored secret name
            // unchanged.
            if (string.IsNullOrEmpty(dynamicValue) || string.IsNullOrWhiteSpace(dynamicValue)) return false;

            credentialConnection.Credentials.AzureKeyVaultSecretName = dynamicValue;
            return true;
        }
    }
}
