/*
 * Resolves a credential from a password vault server through a console reader. Execute checks the
 * integration license and gathers the console login, from the entry or from per-user account
 * settings, with the password optionally held in memory or asked for each time. It then logs in,
 * finds the managed account through a list dialog or through stored request and entry IDs, and
 * requests its credential, accepting it only once approved. Most failures end in
 * UserCancelConnectionException rather than false. InjectDynamicValue fills the stored IDs from a
 * "request|entry" value, and ClearPromptParameters turns off all three prompt flags.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialBeyondTrustPasswordsafeResolver : CredentialResolver
    {
        public CredentialBeyondTrustPasswordsafeResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Automatic)
        {
        }

        /// <summary>
        /// Clears the generic prompt flag together with the list and password prompts, so Execute
        /// runs from stored values. A null entry is ignored.
        /// </summary>
        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (null == credentialConnection)
            {
                return;
            }

            credentialConnection.PromptForCredential = false;
            credentialConnection.BeyondTrustPasswordSafeAlwaysPromptWithList = false;
            credentialConnection.BeyondTrustPasswordSafeAlwaysAskPassword = false;
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination,
            ConnectionEngine engine, CredentialResolveParameters? resolveParameters = null, OpenConnectionParameter? openConnectionParameters = null)
        {
            try
            {
                if (CredentialResolveMode == CredentialResolveMode.Disabled)
                {
                    return false;
                }

                // Check for integration license, if not licensed an exception will be raised
                if (!RegistrationManager.IsLicensed(ProductLicense.ProductTypes.BeyondTrustPasswordSafeIntegration, true))
                {
                    LogManager.LogInvalidLicense(credConnection, ProductLicense.ProductTypes.BeyondTrustPasswordSafeIntegration);
                    throw new UserCancelConnectionException(); //We need to ignore this connection from the manager because of the license exception!
                }

                base.Execute(credConnection, owner, destination, engine, resolveParameters);

                var credentialsConnection = credConnection.Credentials;
                string username, domain, password;
                // Account settings, when the policy allows them, supply the username, domain and
                // password. The host and application API key always come from the entry.
                if (credentialsConnection.BeyondTrustPasswordSafeUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
                {
                    var userSettings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.BeyondTrustPasswordSafeSaveLocation, engine);
                    if (string.IsNullOrEmpty(userSettings.BeyondTrustPasswordSafeUsername))
                    {
                        if (CredentialResolveMode != CredentialResolveMode.Interactive)
                        {
                            return false;
                        }

                        // A false result from the settings dialog cancels the connection here, and
                        // otherwise the settings are read again.
                        if (!UIService.ShowMyAccountSettings(MyAccountSettingsType.BeyondTrustPasswordSafeAccount, engine))
                        {
                            throw new UserCancelConnectionException();
                        }

                        // Settings are read again because the dialog may have saved new values.
                        userSettings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.BeyondTrustPasswordSafeSaveLocation, engine);
                    }

                    username = userSettings.BeyondTrustPasswordSafeUsername;
                    domain = userSettings.BeyondTrustPasswordSafeDomain;
                    password = userSettings.BeyondTrustPasswordSafePassword;
                    if (userSettings.BeyondTrustPasswordSafeKeepPasswordInMemory)
                    {
                        // The in-memory password replaces the stored one. If the in-memory fields
                        // cannot be set up, the connection is cancelled.
                        if (!InMemoryFieldManager.SetupInMemoryFields(credConnection))
                        {
                            throw new UserCancelConnectionException();
                        }

                        password = InMemoryFieldManager.GetInMemoryFieldValue("6DD17193-A122-43C3-A5A8-69962B3893BE");
                    }
                }
                else
                {
                    username = credentialsConnection.BeyondTrustPasswordSafeUsername;
                    domain = credentialsConnection.BeyondTrustPasswordSafeDomain;
                    password = credentialsConnection.BeyondTrustPasswordSafePassword;
                }

                // Asking for the password overrides whichever password was found above. An empty
                // answer, or a mode other than interactive, gives false.
                if (credentialsConnection.BeyondTrustPasswordSafeAlwaysAskPassword)
                {
                    if (CredentialResolveMode != CredentialResolveMode.Interactive)
                    {
                        return false;
                    }

                    password = UIService.ShowLoginPassword(StaticResources.BeyondTrustPasswordSafe, ImageResources.GetSvgLargeImage(SvgNames.BeyondTrustPasswordSafe));
                    if (string.IsNullOrEmpty(password))
                    {
                        return false;
                    }
                }

                var pwSafeConsoleCredential = new BeyondTrustPasswordSafeConsoleAPICredential
                {
                    Host = credentialsConnection.BeyondTrustPasswordSafeHost,
                    Username = username,
                    Domain = domain,
                    Password = password,
                    ApplicationAPIKey = credentialsConnection.BeyondTrustPasswordSafeApplicationAPIKey,
                };

                BeyondTrustPasswordSafeConsoleReader beyondTrustPasswordSafeConsoleReader = new BeyondTrustPasswordSafeConsoleReader(pwSafeConsoleCredential);

                var requestId = string.Empty;
                BeyondTrustPasswordSafeConsoleAccount? account = null;
                var entryId = string.Empty;
                // With the list prompt on, the stored IDs are ignored, so requestId stays empty
                // and the selection dialog below always opens.
                if (!credentialsConnection.BeyondTrustPasswordSafeAlwaysPromptWithList)
                {
                    requestId = credentialsConnection.BeyondTrustPasswordSafeEntryRequestId;
                    entryId = credentialsConnection.BeyondTrustPasswordSafeEntryId;
                }

                if (string.IsNullOrEmpty(requestId))
                {
                    // The dialog receives the reader and returns the chosen account, and a cancel
                    // in it ends the connection.
                    var result = UIService.SelectBeyondTrustSafePassword(beyondTrustPasswordSafeConsoleReader);
                    if (result.Canceled)
                    {
                        throw new UserCancelConnectionException();
                    }

                    account = result.Account;
                }
                else
                {
                    // Login is attempted once. If the reader is still not logged in afterwards,
                    // the user is told to check the login details and the connection is cancelled.
                    if (!beyondTrustPasswordSafeConsoleReader.IsLoggedIn)
                    {
                        beyondTrustPasswordSafeConsoleReader.Login();
                    }

                    if (!beyondTrustPasswordSafeConsoleReader.IsLoggedIn)
                    {
                        UIManager.ShowMessage(MsgResources.LoginToBeyondTrustPasswordSafeServerFailedMakeSureThatYourLoginInformationsAreCorrect);
                        throw new UserCancelConnectionException();
                    }

                    // The stored entry ID is matched against AccountID of the managed accounts.
                    // The first match is used, and no match cancels.
                    account = beyondTrustPasswordSafeConsoleReader.GetManagedAccounts().ToList()?.FirstOrDefault(tmpAccount => tmpAccount.AccountID == entryId);

                    if (account == null)
                    {
                        throw new UserCancelConnectionException();
                    }
                }

                // A fresh request ID is taken from the server for the chosen account and replaces
                // the stored one. The stored ID only decided whether a lookup or a dialog was
                // needed.
                requestId = beyondTrustPasswordSafeConsoleReader.GetRequestID(account);
                if (string.IsNullOrEmpty(requestId))
                {
                    throw new UserCancelConnectionException();
                }

                try
                {
                    var credential = beyondTrustPasswordSafeConsoleReader.GetCredential(requestId);
                    // Only Approved lets the credential through. None means the status could not
                    // be determined, any other status is reported as pending, and both of those
                    // cancel.
                    switch (credential.Status)
                    {
                        case BeyondTrustPasswordSafeConsoleRequestStatus.None:
                            UIManager.ShowMessage(MsgResources.TheRequestStatusIsUnknownPleaseMakeSureTheRemoteHostCanBeAccessed);
                            throw new UserCancelConnectionException();

                        case BeyondTrustPasswordSafeConsoleRequestStatus.Approved:
                            break;

                        default:
                            UIManager.ShowMessage(MsgResources.TheRequestIsPendingPleaseWaitUntilItIsApprovedCanceledOrExpires);
                            throw new UserCancelConnectionException();
                    }
                    
                    // User name and domain come from the account record, while the password is the
                    // formatted credential returned for the request.
                    var resultUsername = account.Account;
                    var resultDomain = account.Domain;
                    var resultPassword = credential.CredentialFormatted;
                    UserName = resultUsername;
                    Domain = resultDomain;
                    Password = resultPassword;
                    return true;
                }
                catch (Exception ex) when (ex is not UserCancelConnectionException)
                {
                    // Unexpected errors while fetching the credential are logged and shown with a
                    // pointer to the application log, then fall through to the cancel below.
                    LogManager.LogDebug(ex);
                    UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheApplicationLogForMoreInformation);
                }
                throw new UserCancelConnectionException();
            }
            catch (Exception ex) when (ex is not UserCancelConnectionException) // To let the connection manager know that the user cancel the connection
            {
                // Unexpected errors anywhere else are also logged and shown, then turned into a
                // cancel instead of a false result.
                LogManager.LogDebug(ex);
                UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                throw new UserCancelConnectionException();
            }
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            // A dynamic value selects the entry for each use, so no prompt is reported. Otherwise
            // only the always-ask-password flag of the resolver's own credentials counts, not the
            // list flag.
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
            {
                return false;
            }
            return credentialsConnection.BeyondTrustPasswordSafeAlwaysAskPassword;
        }

        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner is null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
            {
                return false;
            }
            var dynamicValue = GetCredentialDynamicValue(owner, destination);
            if (string.IsNullOrEmpty(dynamicValue))
            {
                return false;
            }

            // The value must split into exactly two parts. For example, "R1|A7" sets the request
            // ID to R1 and the entry ID to A7, while "R1" or "R1|A7|x" is rejected.
            var split = dynamicValue.Split('|');
            if (split.Length != 2)
            {
                return false;
            }

            if (string.IsNullOrEmpty(split[0]))
            {
                return false;
            }
            credentialConnection.Credentials.BeyondTrustPasswordSafeEntryRequestId = split[0];

            // The request ID is already written when the second part is checked, so "R1|" leaves
            // R1 stored yet returns false.
            if (string.IsNullOrEmpty(split[1]))
            {
                return false;
            }
            credentialConnection.Credentials.BeyondTrustPasswordSafeEntryId = split[1];
            return true;
        }
    }
}
