/*
 * Resolves a username and password from a Vault server. It authenticates through the VaultSharp
 * auth-method types, then lets the user pick an entry from a list or reads a configured secret
 * path. Execute first gathers auth values, a token or a username and password with a mount point,
 * from personal account settings or from the entry, and prompts when they are missing or a
 * password is always asked for. It then shows the selection dialog or starts a client and looks up
 * the secret by the last item of its path. InjectDynamicValue parses a pipe-separated value into
 * the mount point, secret path and engine type that this lookup reads.
 */
using System;
using System.Collections.Generic;
using Core;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using VaultSharp.V1.AuthMethods;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialHashiCorpVaultResolver : CredentialResolver
    {
        /// <summary>
        /// Starts in ForceCredential mode, which Execute checks before it acts on prompts.
        /// </summary>
        public CredentialHashiCorpVaultResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.ForceCredential)
        {

        }

        /// <summary>
        /// Only the list flag is cleared; a null argument is ignored.
        /// </summary>
        public override void ClearPromptParameters(CredentialsConnection? credentialConnection)
        {
            if (credentialConnection == null)
            {
                return;
            }

            credentialConnection.HashiCorpVaultAlwaysPromptWithList = false;
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters? resolveParameters = null, OpenConnectionParameter? openConnectionParameters = null)
        {
            try
            {
                if (CredentialResolveMode == CredentialResolveMode.NoCredentialResolution)
                {
                    return false;
                }

                base.Execute(credConnection, owner, destination, engine, resolveParameters);
                var credentialsConnection = credConnection.Credentials;

                HashiCorpVaultAuthenticationMethod authenticationMethod;

                // All four start empty, and only those that fit the chosen auth method are filled;
                // the rest go to later calls as empty strings.
                var hcvUsername = string.Empty;
                var hcvPassword = string.Empty;
                var hcvMountPoint = string.Empty;
                var hcvToken = string.Empty;

                if (credentialsConnection.HashiCorpVaultUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
                {
                    var userSettings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.HashiCorpVaultSaveLocation, engine);

                    // Settings count as incomplete when the token method has no token, or when any
                    // other method lacks a username or a password; the mount point is not checked.
                    if ((userSettings.HashiCorpVaultAuthenticationMethod == HashiCorpVaultAuthenticationMethod.Token && string.IsNullOrEmpty(userSettings.HashiCorpVaultToken)) ||
                        (userSettings.HashiCorpVaultAuthenticationMethod != HashiCorpVaultAuthenticationMethod.Token && (string.IsNullOrEmpty(userSettings.HashiCorpVaultUsername) || string.IsNullOrEmpty(userSettings.HashiCorpVaultPassword))))
                    {
                        if (CredentialResolveMode != CredentialResolveMode.ForceCredential) { return false; }
                        // The settings are read again after the dialog, so values entered in it
                        // are used by this call.
                        if (!Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.HashiCorpVault, engine))
                        {
                            throw new UserCancelConnectionException();
                        }

                        userSettings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.HashiCorpVaultSaveLocation, engine);
                    }

                    // Methods not listed here leave every value empty, but the method is still
                    // recorded below.
                    switch (userSettings.HashiCorpVaultAuthenticationMethod)
                    {
                        case HashiCorpVaultAuthenticationMethod.Token:
                            hcvToken = userSettings.HashiCorpVaultToken;
                            break;
                        case HashiCorpVaultAuthenticationMethod.UserAndPassword:
                        case HashiCorpVaultAuthenticationMethod.UserAndPasswordLdap:
                        case HashiCorpVaultAuthenticationMethod.UserAndPasswordKerberos:
                            hcvUsername = userSettings.HashiCorpVaultUsername;
                            hcvPassword = userSettings.HashiCorpVaultPassword;
                            hcvMountPoint = userSettings.HashiCorpVaultMountPoint;
                            break;
                    }

                    authenticationMethod = userSettings.HashiCorpVaultAuthenticationMethod;
                }
                else
                {
                    // With the entry's own values, the token method uses only the token, and every
                    // other method uses a username and password.
                    if (credentialsConnection.HashiCorpVaultAuthenticationMethod == HashiCorpVaultAuthenticationMethod.Token)
                    {
                        hcvToken = credentialsConnection.HashiCorpVaultToken;
                    }
                    else
                    {
                        hcvUsername = credentialsConnection.HashiCorpVaultUsername;
                        hcvPassword = credentialsConnection.HashiCorpVaultPassword;

                        // The password dialog runs first. Outside ForceCredential its answer is
                        // discarded and false is returned, and an empty answer counts as a cancel.
                        if (credentialsConnection.HashiCorpVaultAlwaysAskPassword)
                        {
                            var loginPassword = Kernel.UIService.ShowLoginPassword(BusinessResources.CredentialResolverConnectionType_HashiCorpVault, silentOnStartup: true);

                            if (CredentialResolveMode != CredentialResolveMode.ForceCredential)
                            {
                                return false;
                            }

                            if (string.IsNullOrEmpty(loginPassword))
                            {
                                throw new UserCancelConnectionException();
                            }

                            hcvPassword = loginPassword;
                        }
                    }

                    // The mount point comes from the entry in both branches.
                    hcvMountPoint = credentialsConnection.HashiCorpVaultMountPoint;
                    authenticationMethod = credentialsConnection.HashiCorpVaultAuthenticationMethod;

                }

                // The dialog receives the server, namespace and every auth value; the chosen
                // item's Key and Value become the username and password.
                if (credentialsConnection.HashiCorpVaultAlwaysPromptWithList)
                {
                    var selectedItem = Kernel.UIService.ShowSelectHashiCorpVaultEntry(authenticationMethod, credentialsConnection.HashiCorpVaultServer, credentialsConnection.HashiCorpVaultNamespace, hcvUsername,
                        hcvPassword, hcvToken, hcvMountPoint);

                    if (CredentialResolveMode != CredentialResolveMode.ForceCredential)
                    {
                        return false;
                    }

                    if (selectedItem.Canceled)
                    {
                        throw new UserCancelConnectionException();
                    }

                    // A null key or value becomes an empty string.
                    UserName = selectedItem?.Key ?? string.Empty;
                    Password = selectedItem?.Value ?? string.Empty;

                    return true;
                }
                else
                {
                    // The direct lookup needs the client to be started with these auth values
                    // before versions are listed.
                    IAuthMethodInfo authMethod = HashiCorpVaultManager.GenerateAuthenticationMethodInfo(authenticationMethod, hcvToken, hcvUsername,
                        hcvPassword, hcvMountPoint);

                    HashiCorpVaultManager.InitializeClient(credentialsConnection.HashiCorpVaultServer, credentialsConnection.HashiCorpVaultNamespace,
                        authMethod);

                    // The mount point set by InjectDynamicValue takes priority; otherwise it is
                    // derived from the secret path. The path is passed without its mount point and
                    // version, and a null result cancels.
                    IDictionary<string, object>? secrets = HashiCorpVaultManager.ListVersions(
                        HashiCorpVaultManager.GetPathWithoutMountPointAndVersion(credentialsConnection.HashiCorpVaultSecretPath, credentialsConnection.HashiCorpVaultGeneratedMountPoint),
                        string.IsNullOrEmpty(credentialsConnection.HashiCorpVaultGeneratedMountPoint) ?
                            HashiCorpVaultManager.GetMountPointFromPath(credentialsConnection.HashiCorpVaultSecretPath) : credentialsConnection.HashiCorpVaultGeneratedMountPoint,
                        credentialsConnection.HashiCorpVaultEngineType);

                    if (secrets == null)
                    {
                        throw new UserCancelConnectionException();
                    }

                    // The result of GetLastItemInPath serves both as the lookup key and as the
                    // username.
                    var itemName = HashiCorpVaultManager.GetLastItemInPath(credentialsConnection.HashiCorpVaultSecretPath);

                    // A missing key leaves itemPassword null and cancels; otherwise the password
                    // is the stored object's ToString().
                    secrets.TryGetValue(itemName, out object? itemPassword);

                    if (itemPassword == null)
                    {
                        throw new UserCancelConnectionException();
                    }

                    UserName = itemName;
                    Password = itemPassword.ToString();

                    return true;
                }
            }
            catch (Exception e) when (e is not UserCancelConnectionException)
            {
                // The filter lets cancellations propagate. Any other error is logged at debug
                // level and gives a generic error message and a false return.
                LogManager.LogDebug(e);
                UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);

                return false;
            }
        }

        /// <summary>
        /// A connection with a dynamic value never prompts. Otherwise the resolver's own
        /// credentials decide, not the connection argument.
        /// </summary>
        public override bool HasPromptForCredentials(Connection connection)
        {
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
            {
                return false;
            }

            return credentialsConnection.HashiCorpVaultAlwaysPromptWithList;
        }

        /// <summary>
        /// Needs an owner, a connection and a credential type that supports dynamic values; an
        /// empty dynamic value gives false.
        /// </summary>
        public override bool InjectDynamicValue(Connection credentialConnection, Connection? owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
            {
                return false;
            }

            var dynamicInjectedValue = GetCredentialDynamicValue(owner, destination);

            if (string.IsNullOrEmpty(dynamicInjectedValue))
            {
                return false;
            }

            // With fewer than two parts, nothing is changed and false is returned.
            var splitValues = dynamicInjectedValue.Split('|');

            if (splitValues.Length < 2)
            {
                return false;
            }

            switch (splitValues.Length)
            {
                // SecretPath + EngineType
                case 2:
                    // Two parts such as "secret/app|KV1" give the path "secret/app" and the engine
                    // parsed from "KV1". Any earlier generated mount point stays in place, and
                    // Execute then prefers it.
                    credentialConnection.Credentials.HashiCorpVaultSecretPath = splitValues[0];
                    credentialConnection.Credentials.HashiCorpVaultEngineType = HashiCorpVaultManager.StringToEngineType(splitValues[1]);
                    return true;
                // MountPoint + SecretPath + EngineType
                case 3:
                // Three parts such as "kv/|app/db|KV2" give the mount "kv/", the path "kv/app/db"
                // (joined with no separator) and the engine parsed from "KV2"; parts after the
                // third are ignored.
                default:
                    credentialConnection.Credentials.HashiCorpVaultGeneratedMountPoint = splitValues[0];
                    credentialConnection.Credentials.HashiCorpVaultSecretPath = splitValues[0] + splitValues[1];
                    credentialConnection.Credentials.HashiCorpVaultEngineType = HashiCorpVaultManager.StringToEngineType(splitValues[2]);
                    return true;
            }
        }
    }
}
