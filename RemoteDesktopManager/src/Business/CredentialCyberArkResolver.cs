/*
 * Resolves a credential entry into a user name, domain and password taken from a password vault
 * reached through CyberArkManager. Execute checks the license, the mode and the policy first. It
 * then gathers login secrets from one of four places: single sign-on, a linked AAM credential
 * entry, the user's account settings or the entry's own fields. A one-time code from another
 * credential entry can be appended to the password. After logging in, it picks an account, asks
 * for a reason or ticket when the account requires one, and copies the account's user name, domain
 * and password onto the resolver. InjectDynamicValue can rewrite the entry's safe name and
 * keywords, or its account ID, from the owner's dynamic value before Execute runs.
 */
using System;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialCyberArkResolver : CredentialResolver
    {
        /// <summary>
        /// CanUseInsecure is set to false for every credential this type resolves, and nothing else
        /// in the class changes it.
        /// </summary>
        public CredentialCyberArkResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.ResolveCredentialsList) {
            CanUseInsecure = false;
        }

        /// <summary>
        /// Turns off the account picker so that a later Execute uses the stored CyberArkAccountID;
        /// a null entry is ignored.
        /// </summary>
        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection == null) { return; }

            credentialConnection.CyberArkAlwaysPromptWithList = false;
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, Managers.ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            try
            {

                // The license is checked with reverify before any other work, so an unlicensed
                // install never reaches the policy check, the prompts or the network.
                if (!RegistrationManager.IsLicensed(ProductLicense.ProductTypes.CyberArk, reverify: true))
                {
                    LogManager.LogInvalidLicense(EngineCurrencyManager.DataSourceEngine.FindConnection(owner.CredentialConnectionID), ProductLicense.ProductTypes.CyberArk);
                    return false;
                }

                // Returns false without prompting or logging in when resolution is turned off.
                if (CredentialResolveMode == CredentialResolveMode.DoNotResolveCredentials) { return false; }

                if (PolicyManager.Policy.DisableCyberArkPasswordRetrieval)
                {
                    PolicyManager.ShowActionDisabledMessage(nameof(PolicyDescriptionsResources.DisableCyberArkPasswordRetrieval));
                    // This cancellation passes through the outer catch, which rethrows
                    // cancellations, so the caller sees the connection as cancelled rather than as
                    // a false result.
                    throw new UserCancelConnectionException();
                }

                base.Execute(credConnection, owner, destination, engine, resolveParameters);

                var credentialsConnection = credConnection.Credentials;

                string userName = string.Empty;
                string password = string.Empty;
                // "PasswordVault" is used when the entry leaves the virtual directory name empty.
                string virtualDir = !string.IsNullOrEmpty(credentialsConnection.CyberArkVirtualDirectoryName) ? credentialsConnection.CyberArkVirtualDirectoryName : "PasswordVault";

                CyberArkContext cyberArkLoginResult;

                // In single sign-on mode this whole block is skipped, so Login receives empty user
                // name and password strings.
                if (credentialsConnection.CyberArkAuthenticationMode != CyberArkAuthenticationMode.CyberArkSso)
                {
                    // A linked AAM entry takes priority over account settings and the entry's own
                    // fields; its resolver supplies the login user name and password.
                    if (!string.IsNullOrEmpty(credentialsConnection.CyberArkAAMConnectionID))
                    {
                        Connection aamCredConnection = engine.FindConnection(credentialsConnection.CyberArkAAMConnectionID);
                        if (aamCredConnection == null)
                        {
                            UIManager.ShowErrorMessage(MsgResources.TheAAMCredentialIsRequired);
                            throw new UserCancelConnectionException();
                        }

                        var aamResolver = CredentialTypeManager.GetResolver(aamCredConnection.Credentials);
                        if (aamResolver == null)
                        {
                            LogManager.LogDebug("AAM CredentialResolver was null.", DebugLevel.Critical);
                            throw new UserCancelConnectionException();
                        }

                        try
                        {
                            // The AAM entry is resolved with no owner and destination None; a
                            // false result is turned into a cancellation.
                            if (!aamResolver.Execute(aamCredConnection, null, CredentialRepositoryDestination.None, engine))
                            {
                                throw new UserCancelConnectionException();
                            }

                            userName = aamResolver.UserName;
                            password = aamResolver.Password;

                        }
                        catch (Exception ex)
                        {
                            // Errors other than cancellations are logged, and every failure then
                            // becomes a cancellation, so a broken AAM entry stops the connection
                            // instead of making Execute return false.
                            if (!(ex is UserCancelConnectionException))
                                LogManager.LogDebug(ex);

                            throw new UserCancelConnectionException();
                        }
                    }
                    else if (credentialsConnection.CyberArkUseMyAccountSettings && !(PolicyManager.Policy.DisableMyAccountSettings))
                    {
                        // The settings are loaded from the save location kept in the engine's user
                        // settings.
                        DataSourceUserSettings userSettings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.CyberArkSaveLocation, engine);

                        if (string.IsNullOrEmpty(userSettings.CyberArkUsername))
                        {
                            // With no stored user name, only list-resolving mode may open the
                            // settings dialog; any other mode returns false quietly.
                            if (CredentialResolveMode != CredentialResolveMode.ResolveCredentialsList) { return false; }


                            if (!UIService.ShowMyAccountSettings(MyAccountSettingsType.CyberArk, engine))
                            {
                                throw new UserCancelConnectionException();
                            }

                            userSettings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.CyberArkSaveLocation, engine);
                        }

                        // These values are read from the settings as they stand after any dialog,
                        // so a user name entered in the dialog is picked up here.
                        userName = userSettings.CyberArkUsername;
                        password = userSettings.CyberArkPassword;

                        // When the settings ask for the password every time, the typed value
                        // replaces the stored one; an empty or dismissed prompt counts as a
                        // cancellation.
                        if (userSettings.CyberArkAlwaysAskPassword)
                        {
                            string result = UIService.ShowLoginPassword(StaticResources.CyberArk, ImageResources.GetSvgLargeImage(SvgNames.CyberArk, ImagePaletteType.Style5), null, null, true);
                            if (string.IsNullOrEmpty(result))
                                throw new UserCancelConnectionException();
                            password = result;

                        }

                        // A code is appended only when the chosen source has its field filled in:
                        // a connection ID for SpecifyConnection, or a search string for
                        // LookupUserVault. Otherwise the password is sent as it is.
                        if (userSettings.CyberArkAppendRSASecurIDCodeToPassword 
                            && 
                            ((userSettings.CyberArkRSASecurIDCredentialSource == CyberArkRSASecurIDCredentialSource.SpecifyConnection && !string.IsNullOrEmpty(userSettings.CyberArkRSASecurIDConnectionID)) 
                            || (userSettings.CyberArkRSASecurIDCredentialSource == CyberArkRSASecurIDCredentialSource.LookupUserVault && !string.IsNullOrEmpty(userSettings.CyberArkRSASecurIDUserVaultSearchString))))
                        {
                            Connection rsaCredConnection = null;

                            switch (userSettings.CyberArkRSASecurIDCredentialSource)
                            {
                                    case CyberArkRSASecurIDCredentialSource.SpecifyConnection:
                                    {
                                        rsaCredConnection = engine.FindConnection(userSettings.CyberArkRSASecurIDConnectionID);
                                        break;
                                    }
                                    case CyberArkRSASecurIDCredentialSource.LookupUserVault:
                                    {
                                        // The lookup fills rsaCredConnection through the ref
                                        // parameter; a false return cancels the connection.
                                        if (!CyberArkManager.FindUserVaultRSASecurIDConnection(userSettings.CyberArkRSASecurIDUserVaultSearchString, ref rsaCredConnection))
                                        {
                                            throw new UserCancelConnectionException();
                                        }
                                        break;
                                    }
                            }

                            // Reached when the SpecifyConnection ID matches no entry in the
                            // engine, or the vault lookup returned true without setting a
                            // connection.
                            if (rsaCredConnection == null)
                            {
                                UIManager.ShowErrorMessage(MsgResources.TheRSASecurIDCredentialIsRequired);
                                throw new UserCancelConnectionException();
                            }
         
                            var rsaResolver = CredentialTypeManager.GetResolver(rsaCredConnection.Credentials);
                            if (rsaResolver == null)
                            {
                                LogManager.LogDebug("RSA CredentialResolver was null.", DebugLevel.Critical);
                                throw new UserCancelConnectionException();
                            }

                            try
                            {
                                if (!rsaResolver.Execute(rsaCredConnection, null, CredentialRepositoryDestination.None, engine))
                                {
                                    throw new UserCancelConnectionException();
                                }
                                
                                // In the account-settings branch the code is added with no
                                // delimiter: password "abc" and code "123456" give "abc123456".
                                password = password + rsaResolver.Password;
                            }
                            catch (Exception ex)
                            {
                                if (!(ex is UserCancelConnectionException))
                                    LogManager.LogDebug(ex);

                                throw new UserCancelConnectionException();
                            }
                        }
                    }
                    else
                    {
                        // The entry's own user name and password are used when there is no AAM
                        // link and account settings are off or disabled by policy.
                        userName = credentialsConnection.CyberArkUsername;
                        password = credentialsConnection.CyberArkPassword;

                        if (credentialsConnection.CyberArkAppendRSASecurIDCodeToPassword)
                        {
                            if ((credentialsConnection.CyberArkRSASecurIDCredentialSource == CyberArkRSASecurIDCredentialSource.SpecifyConnection && !string.IsNullOrEmpty(credentialsConnection.CyberArkRSASecurIDConnectionID))
                                || (credentialsConnection.CyberArkRSASecurIDCredentialSource == CyberArkRSASecurIDCredentialSource.LookupUserVault && !string.IsNullOrEmpty(credentialsConnection.CyberArkRSASecurIDUserVaultSearchString)))
                            {
                                Connection rsaCredConnection = null;
                                switch (credentialsConnection.CyberArkRSASecurIDCredentialSource)
                                {
                                    case CyberArkRSASecurIDCredentialSource.SpecifyConnection:
                                        {
                                            rsaCredConnection = engine.FindConnection(credentialsConnection.CyberArkRSASecurIDConnectionID);
                                            break;
                                        }
                                    case CyberArkRSASecurIDCredentialSource.LookupUserVault:
                                        {
                                            if (!CyberArkManager.FindUserVaultRSASecurIDConnection(credentialsConnection.CyberArkRSASecurIDUserVaultSearchString, ref rsaCredConnection))
                                            {
                                                throw new UserCancelConnectionException();
                                            }
                                            break;
                                        }
                                }

                                if (rsaCredConnection == null)
                                {
                                    UIManager.ShowErrorMessage(MsgResources.TheRSASecurIDCredentialIsRequired);
                                    throw new UserCancelConnectionException();
                                }
                                
                                var rsaResolver = CredentialTypeManager.GetResolver(rsaCredConnection.Credentials);
                                if (rsaResolver == null)
                                {
                                    LogManager.LogDebug("RSA CredentialResolver was null.", DebugLevel.Critical);
                                    throw new UserCancelConnectionException();
                                }

                                try
                                {
                                    if (!rsaResolver.Execute(rsaCredConnection, null, CredentialRepositoryDestination.None, engine))
                                    {
                                        throw new UserCancelConnectionException();
                                    }

                                    // Here CyberArkMFADelimiter goes between the password and the
                                    // code: "abc", delimiter "|" and code "123456" give
                                    // "abc|123456".
                                    password = password + Daldevel.Utils.StringUtils.NullToEmpty(credentialsConnection.CyberArkMFADelimiter) + rsaResolver.Password;
                                }
                                catch (Exception ex)
                                {
                                    if (!(ex is UserCancelConnectionException))
                                        LogManager.LogDebug(ex);

                                    throw new UserCancelConnectionException();
                                }
                            }
                        }
                    }
                }

                // Every authentication path meets here; the API version is taken from the entry's
                // settings.
                cyberArkLoginResult = CyberArkManager.Login(credentialsConnection.CyberArkUrl, virtualDir, CyberArkManager.GetAPIVersion(credentialsConnection), credentialsConnection.CyberArkAuthenticationMode, userName, password);

                // A null result and a result without a token are treated the same way: a message
                // is shown and the connection is cancelled.
                if (cyberArkLoginResult?.Token == null)
                {
                    UIService.ShowMessage(MsgResources.CyberArkUnableToConnectToServer);
                    throw new UserCancelConnectionException();
                }

                var accountID = credentialsConnection.CyberArkAccountID;

                // With the picker on, the account chosen in the dialog replaces the stored or
                // injected account ID for this call only; the entry itself is not changed.
                if (credentialsConnection.CyberArkAlwaysPromptWithList)
                {
                    var selectedItem = UIService.ShowSelectCyberArkAccount(cyberArkLoginResult);
                    if (selectedItem == null)
                    {
                        throw new UserCancelConnectionException();
                    }
                    accountID = selectedItem.ID;
                }

                if (!string.IsNullOrEmpty(accountID))
                {
                    // The domain is found using the entry's domain search method and fields, and
                    // the account supplies the user name and domain set below.
                    var account = CyberArkManager.GetAccount(cyberArkLoginResult, accountID, credentialsConnection.CyberArkDomainSearchMethod, credentialsConnection.CyberArkDomainField, credentialsConnection.CyberArkDomainCustomField);
                    var prerequisites = CyberArkManager.GetAccountPrerequisites(cyberArkLoginResult, account);

                    var reason = string.Empty;
                    var ticketingSystem = string.Empty;
                    var ticketNumber = string.Empty;

                    if (prerequisites != null)
                    {
                        // The options dialog opens only when the account requires a reason or a
                        // ticket; a missing Reason or Ticketing part counts as not required.
                        if (prerequisites.Reason?.Required == true || prerequisites.Ticketing?.Required == true)
                        {
                            var result = UIService.ShowCyberArkAskOptions(prerequisites);
                            if (result.Canceled)
                                throw new UserCancelConnectionException();

                            reason = result.Reason;
                            ticketingSystem = result.TicketingSystem;
                            ticketNumber = result.TicketNumber;
                        }
                    }

                    UserName = account.Username;
                    Domain = account.Domain;
                    // The password is fetched separately, and the reason and ticket values, which
                    // stay empty when no dialog was needed, are sent along with the request.
                    Password = CyberArkManager.GetAccountPassword(cyberArkLoginResult, accountID, reason, ticketingSystem, ticketNumber);
                }
                else
                {
                    UIService.ShowErrorMessage(MsgResources.CyberArkNoAccountsCouldBeFound);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Cancellations from any step are rethrown to the caller; every other error is
                // logged silently and turns into a false result.
                if (ErrorService.IsException<UserCancelConnectionException>(ex))
                    throw;

                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return false;
            }
        }

        /// <summary>
        /// A dynamic value means InjectDynamicValue supplies the account, so no picker is reported.
        /// The flag is read from the resolver's own credentialsConnection, not from the connection
        /// passed in.
        /// </summary>
        public override bool HasPromptForCredentials(Connection connection)
        {
            return string.IsNullOrEmpty(connection.CredentialDynamicValue) && credentialsConnection.CyberArkAlwaysPromptWithList;
        }
        /// <summary>
        /// Returns false without changing anything when the owner or the entry is null, or when the
        /// entry's type does not support dynamic values.
        /// </summary>
        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection)) { return false; }

            var credentialDynamicValue = CredentialResolver.GetCredentialDynamicValue(owner, destination);

            // A value that is empty or only whitespace leaves the entry unchanged and returns
            // false.
            if (string.IsNullOrEmpty(credentialDynamicValue) || string.IsNullOrWhiteSpace(credentialDynamicValue))
                return false;

            // "Finance||web" splits into two parts and sets the safe name to "Finance" and the
            // keywords to "web". "12345", "a||b||c" or "||web" (empty parts are dropped, leaving
            // one part) are stored whole as the account ID.
            var split = credentialDynamicValue.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
            if (split.Length == 2)
            {
                credentialConnection.Credentials.CyberArkSafeName = split[0];
                credentialConnection.Credentials.CyberArkKeywords = split[1];
            }
            else
            {
                credentialConnection.Credentials.CyberArkAccountID = credentialDynamicValue;
            }
            return true;
        }
    }
}
