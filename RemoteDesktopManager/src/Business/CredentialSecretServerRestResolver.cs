/*
 * Resolves a connection's username, domain and password, or a private key, from a REST secret
 * store when the connection opens. Execute checks the license and picks the store login: the
 * entry's own fields, or the user's account settings, optionally with a password held in memory.
 * It then builds and authenticates a reader through SecretServerManager and finds a secret ID from
 * a list pick, a name search, a slug search or a stored ID. GetCredentials maps that secret's
 * fields into a result, which Execute copies into the inherited UserName, Domain, Password and
 * DataPrivateKey. Execute returns false only when the resolve mode is None; every other failure or
 * cancel it handles throws UserCancelConnectionException.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialSecretServerRestResolver : CredentialResolver
    {
        /// <summary>
        /// Starts in Interactive resolve mode, the value that Execute's mode checks compare
        /// against.
        /// </summary>
        public CredentialSecretServerRestResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Interactive)
        {
        }

        /// <summary>
        /// Turns off prompting and switches lookup to a stored secret ID, so a later Execute takes
        /// the default branch of its switch and opens no dialog. A null connection is ignored.
        /// </summary>
        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection == null)
            {
                return;
            }

            credentialConnection.PromptForCredential = false;
            credentialConnection.SecretServerCredentialMethod = SecretServerCredentialMethod.SecretID;
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine,
            CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            // The license check runs before anything else. An unlicensed run is logged and
            // cancelled, not just reported as unresolved.
            if (!RegistrationManager.IsLicensed(ProductLicense.ProductTypes.SecretServerREST, true))
            {
                LogManager.LogInvalidLicense(credConnection, ProductLicense.ProductTypes.SecretServerREST);
                throw new UserCancelConnectionException();
            }

            if (CredentialResolveMode == CredentialResolveMode.None)
                return false;

            base.Execute(credConnection, owner, destination, engine, resolveParameters);

            var credentialsConnection = credConnection.Credentials;

            // Starts from the login stored on the entry. The account-settings branch below may
            // replace username, domain and password, but the URL always comes from the entry.
            var url = credentialsConnection.SecretServerWebUrl;
            var username = credentialsConnection.SecretServerUsername;
            var domain = credentialsConnection.SecretServerDomain;
            var password = credentialsConnection.SecretServerPassword;
            
            // Personal account settings are used only when the entry asks for them and policy does
            // not disable them.
            if (credentialsConnection.SecretServerUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                var myAccountSetting = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.SecretServerSaveLocation, engine);

                // An empty saved username or password sends the user to the account settings
                // dialog. Closing it without confirming cancels the connection.
                if (string.IsNullOrEmpty(myAccountSetting.SecretServerUsername) || string.IsNullOrEmpty(myAccountSetting.SecretServerPassword))
                {
                    if (!UIService.ShowMyAccountSettings(MyAccountSettingsType.SecretServerREST, CurrentResolverEngine))
                    {
                        throw new UserCancelConnectionException();
                    }
                }

                username = myAccountSetting.SecretServerUsername;
                domain = myAccountSetting.SecretServerDomain;
                password = myAccountSetting.SecretServerPassword;

                // With keep-in-memory on, the password comes from the in-memory field store
                // instead of the saved settings. Setting up those fields can fail or be declined,
                // and either outcome cancels.
                if (myAccountSetting.SecretServerKeepPasswordInMemory)
                {
                    if (CredentialResolveMode == CredentialResolveMode.None)
                        return false;

                    if (!InMemoryFieldManager.SetupInMemoryFields(credConnection))
                    {
                        throw new UserCancelConnectionException();
                    }

                    password = InMemoryFieldManager.GetInMemoryFieldValue("3C58FCA4-B11D-4865-8F2F-B2B3AF036BB9");
                }
            }

            // The password is wrapped as a SecureString. The entry's two-factor, always-ask,
            // Windows authentication and authentication mode settings pass through unchanged, even
            // when the login came from account settings.
            var reader = SecretServerManager.InitializeReader(new SecretServerConfiguration(url, username, domain, password.ToSecureString(), credentialsConnection.SecretServerTwoFactorMode,
                credentialsConnection.SecretServerAlwaysAskPassword, credentialsConnection.SecretServerUseWindowsAuthentication, credentialsConnection.SecretServerAuthenticationMode));

            try
            {
                // Authentication happens once, before any lookup, so every branch below can query
                // the reader. A cancel raised inside it is rethrown as is. Any other error is
                // shown with its message and turned into a cancel.
                reader.Authenticate(false);
            }
            catch (UserCancelConnectionException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex.Message);
                throw new UserCancelConnectionException();
            }

            // Stays null if no branch sets it, for example when a stored ID is not a number. That
            // case is reported as credential not found below.
            int? id = null;

            switch (credentialsConnection.SecretServerCredentialMethod)
            {
                case SecretServerCredentialMethod.SelectFromList:
                    // The user picks a secret from the store's full list, and the picked ID is
                    // used.
                    var restResult = UIService.ShowSelectSecretServerRestEntry(reader);
                    if (restResult.Canceled)
                    {
                        throw new UserCancelConnectionException();
                    }

                    id = restResult.ID;
                    break;
                case SecretServerCredentialMethod.SecretName:
                    // Searches by name with the filter after variable expansion. Exact matching
                    // follows the entry's setting.
                    var filter = VariableManager.ExpandVariables(credentialsConnection.SecretServerFilter);
                    SecretSummary[] logins;

                    try
                    {
                        logins = reader.GetSecrets(new SecretRequestParameters {SearchText = filter, IsExactMatch = credentialsConnection.SecretServerSearchIsExactMatch});
                    }
                    catch (Exception ex)
                    {
                        // Errors other than a cancel are shown first. Both kinds end as a cancel.
                        if (!(ex is UserCancelConnectionException))
                        {
                            ShowErrorMessage(ex.Message);
                        }

                        throw new UserCancelConnectionException();
                    }

                    // No match is shown and logged with the expanded filter, then cancelled.
                    if (logins == null || logins.Length < 1)
                    {
                        ShowErrorMessage(string.Format(MsgResources.UnableToFindSecretNameX, filter));
                        LogManager.LogDebug(string.Format(MsgResources.UnableToFindSecretNameX, filter), DebugLevel.Low);
                        throw new UserCancelConnectionException();
                    }

                    // A single match is used directly. With more, the list dialog opens on just
                    // those matches: three hits show three rows, and the pick replaces the first
                    // hit's ID.
                    id = logins[0].ID;

                    if (logins.Length > 1)
                    {
                        var result = UIService.ShowSelectSecretServerRestEntry(reader, logins);
                        if (result.Canceled)
                        {
                            throw new UserCancelConnectionException();
                        }

                        id = result.ID;
                    }

                    break;
                case SecretServerCredentialMethod.SecretSlug:
                    // Same flow as the name search, except the request also carries the entry's
                    // slug and the not-found message names both the slug and the filter.
                    var filter2 = VariableManager.ExpandVariables(credentialsConnection.SecretServerFilter);
                    SecretSummary[] logins2;

                    try
                    {
                        logins2 = reader.GetSecrets(new SecretRequestParameters {SearchText = filter2, IsExactMatch = credentialsConnection.SecretServerSearchIsExactMatch, Slug = credentialsConnection.SecretServerSlug});
                    }
                    catch (Exception ex)
                    {
                        if (!(ex is UserCancelConnectionException))
                        {
                            ShowErrorMessage(ex.Message);
                        }

                        throw new UserCancelConnectionException();
                    }

                    if (logins2 == null || logins2.Length < 1)
                    {
                        ShowErrorMessage(string.Format(MsgResources.UnableToFindSecretSlugXWithValueY, credentialsConnection.SecretServerSlug, filter2));
                        LogManager.LogDebug(string.Format(MsgResources.UnableToFindSecretSlugXWithValueY, credentialsConnection.SecretServerSlug, filter2), DebugLevel.Low);
                        throw new UserCancelConnectionException();
                    }

                    id = logins2[0].ID;

                    if (logins2.Length > 1)
                    {
                        var result = UIService.ShowSelectSecretServerRestEntry(reader, logins2);
                        if (result.Canceled)
                        {
                            throw new UserCancelConnectionException();
                        }

                        id = result.ID;
                    }

                    break;
                default:
                    // Covers the stored-ID method. The text must parse as an int, so "1234" gives
                    // 1234, while "abc" or an empty value leaves id null.
                    var secretID = 0;
                    if (int.TryParse(credentialsConnection.SecretServerSecretId, out secretID))
                    {
                        id = secretID;
                    }
                    break;
            }

            if (!id.HasValue)
            {
                ShowErrorMessage(MsgResources.CredentialNotFound);
                throw new UserCancelConnectionException();
            }

            // GetCredentials returns null only after showing any error itself, so here the
            // connection is just cancelled.
            var credentials = GetCredentials(reader, credentialsConnection, id.Value);

            if (credentials == null)
            {
                throw new UserCancelConnectionException();
            }

            // In private-key mode, the secret's key text and passphrase are wrapped as inline
            // content with the passphrase prompt turned off.
            if (credentialsConnection.SecretServerCredentialMode == SecretServerCredentialMode.PrivateKey)
            {
                var pk = new DataPrivateKey
                {
                    PrivateKeyData = credentials.PrivateKey, PrivateKeyType = PrivateKeyType.CONTENT, PrivateKeyPassPhrase = credentials.PrivateKeyPassword, PrivateKeyPromptForPassPhrase = false
                };

                // The key is pushed into the owner's protocol settings only when its type supports
                // keys and is one of the listed types. Every type still gets the key through
                // DataPrivateKey below.
                var info = ConnectionTypeManager.Find(owner);
                if (info != null && info.SupportPrivateKey)
                {
                    switch (owner.ConnectionType)
                    {
                        case ConnectionType.Ssh:
                        case ConnectionType.SftpSsh:
                        case ConnectionType.ScpSsh:
                            owner.Terminal.SetPrivateKey(pk);
                            break;
                        case ConnectionType.Sftp:
                        case ConnectionType.FTP:
                            owner.Ftp.SetPrivateKey(pk);
                            break;
                        case ConnectionType.Telnet:
                            owner.Putty.SetPrivateKey(pk);
                            break;
                        case ConnectionType.Scp:
                            owner.Scp.SetPrivateKey(pk);
                            break;
                        case ConnectionType.WebDav:
                            owner.WebDav.SetPrivateKey(pk);
                            break;
                    }
                }

                DataPrivateKey = pk;

                // A username or domain set on the entry for key mode overrides the secret's. The
                // password always comes from the entry, never the secret.
                UserName = string.IsNullOrEmpty(credentialsConnection.SecretServerPrivateKeyModeUsername) ? credentials.Username : credentialsConnection.SecretServerPrivateKeyModeUsername;
                Domain = string.IsNullOrEmpty(credentialsConnection.SecretServerPrivateKeyModeDomain) ? credentials.Domain : credentialsConnection.SecretServerPrivateKeyModeDomain;
                Password = credentialsConnection.SecretServerPrivateKeyModePassword;
            }
            else
            {
                UserName = credentials.Username;
                var machineDomain = credentials.Domain;
                // With trimming on, only the text before the first dot is kept, so
                // "srv1.example.local" becomes "srv1". A value without a dot stays whole.
                if (!string.IsNullOrEmpty(machineDomain) && credentialsConnection.SecretServerTrimMachineDomainAfterFirstDot)
                {
                    machineDomain = machineDomain.Split('.', StringSplitOptions.None)[0];
                }

                Domain = machineDomain;
                Password = credentials.Password;
            }

            return true;
        }

        /// <summary>
        /// Takes a secret ID from the owner's dynamic value and stores it as the entry's secret ID.
        /// It returns false and changes nothing when either connection is null, the credential type
        /// lacks dynamic values, or no value is found. The lookup method is left as is, so Execute
        /// uses the ID only when the method falls through to the stored-ID branch.
        /// </summary>
        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
                return false;

            var id = GetCredentialDynamicValue(owner, destination);
            if (string.IsNullOrEmpty(id))
                return false;

            credentialConnection.Credentials.SecretServerSecretId = id;
            return true;
        }

        /// <summary>
        /// Fetches one secret and maps its fields to username, domain, password, key passphrase and
        /// key file. Returns null for a missing secret or any error, and shows the message unless
        /// the error was a cancel.
        /// </summary>
        private static SecretServerGetCredentialsResult GetCredentials(ISecretServerReader reader, CredentialsConnection credConnection, int secretID)
        {
            SecretModel response;

            try
            {
                response = reader.GetSecret(secretID);
            }
            catch (Exception ex)
            {
                if (ex is UserCancelConnectionException)
                {
                    return null;
                }

                UIManager.ShowErrorMessage(ex.Message);
                return null;
            }

            if (response == null)
            {
                return null;
            }

            var credentialResult = new SecretServerGetCredentialsResult();
            // The found flags mark a match on a field name configured on the entry. Such a match
            // locks the value. Before that, built-in names keep overwriting each other, so with
            // "Username"=a then "User Logon Name"=b and no configured match, b wins.
            var userFound = false;
            var domainFound = false;
            var passwordFound = false;

            foreach (var restSecretItem in response.Items)
            {
                if (!userFound && string.Equals(restSecretItem.FieldName, credConnection.SecretServerUsernameField, StringComparison.CurrentCultureIgnoreCase))
                {
                    credentialResult.Username = restSecretItem.ItemValue;
                    userFound = true;
                }
                else if (!userFound && (string.Equals(restSecretItem.FieldName, "USERNAME", StringComparison.OrdinalIgnoreCase) || restSecretItem.FieldName.StartsWith("USER LOGON", StringComparison.OrdinalIgnoreCase)))
                {
                    credentialResult.Username = restSecretItem.ItemValue;
                }

                if (!domainFound && string.Equals(restSecretItem.FieldName, credConnection.SecretServerDomainField, StringComparison.CurrentCultureIgnoreCase))
                {
                    credentialResult.Domain = restSecretItem.ItemValue;
                    domainFound = true;
                }
                else if (!domainFound && (string.Equals(restSecretItem.FieldName, "DOMAIN", StringComparison.OrdinalIgnoreCase) || string.Equals(restSecretItem.FieldName, "MACHINE", StringComparison.OrdinalIgnoreCase)))
                {
                    credentialResult.Domain = restSecretItem.ItemValue;
                }

                // A password field named as the key passphrase always goes to PrivateKeyPassword.
                // Otherwise the first password field is taken when no password field is
                // configured, or else the first one whose name matches the configured name.
                if (restSecretItem.IsPassword.HasValue && restSecretItem.IsPassword.Value)
                {
                    if (string.Equals(restSecretItem.FieldName, "PRIVATE KEY PASSPHRASE", StringComparison.OrdinalIgnoreCase))
                    {
                        credentialResult.PrivateKeyPassword = restSecretItem.ItemValue;
                    }
                    else if (!passwordFound && (string.IsNullOrEmpty(credConnection.SecretServerPasswordField) || string.Equals(restSecretItem.FieldName, credConnection.SecretServerPasswordField, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        credentialResult.Password = restSecretItem.ItemValue;
                        passwordFound = true;
                    }
                }


                // The key is downloaded as an attachment only for a file field of that name that
                // has an item ID. The field's slug identifies it in the request.
                if (string.Equals(restSecretItem.FieldName, "PRIVATE KEY", StringComparison.OrdinalIgnoreCase) && restSecretItem.IsFile.HasValue && restSecretItem.IsFile.Value && restSecretItem.ItemID.HasValue)
                {
                    credentialResult.PrivateKey = reader.GetAttachment(secretID.ToString(), restSecretItem.Slug);
                }
            }

            return credentialResult;
        }
    }
}
