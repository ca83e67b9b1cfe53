/*
 * Resolves an entry's credentials from a Keeper vault. Execute first works out the vault login
 * from one of three sources: the enterprise domain with an empty password, the user's account
 * settings (with a dialog to fill them in if they are blank), or the entry's own stored values,
 * optionally with a prompted password. It then loads the vault and its records through
 * KeeperManager.GetAccounts and picks one record, either from a selection dialog or by matching
 * the stored account id. It copies that record's login, password, OTP, domain and private key into
 * the resolver's properties and writes an audit entry for the record. Every exception raised
 * inside Execute, including the cancel exceptions it throws itself, is caught by its outer
 * handler, logged, shown as a generic error and turned into false.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Core;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager;
using KeeperSecurity.Vault;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialKeeperResolver : CredentialResolver
    {
        /// <summary>
        /// The base constructor always receives CredentialResolveMode.All; Execute still checks
        /// CredentialResolveMode before each dialog and returns false in any other mode.
        /// </summary>
        public CredentialKeeperResolver(CredentialsConnection credentialsConnection)
            : base(credentialsConnection, CredentialResolveMode.All)
        { }

        /// <summary>
        /// Only the list prompt flag is switched off; a null settings object is ignored.
        /// </summary>
        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection == null)
                return;

            credentialConnection.KeeperAlwaysPromptWithList = false;
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null,
            OpenConnectionParameter openConnectionParameters = null)
        {
            try
            {
                // In OnlyDynamic mode no vault access happens at all, not even the base setup.
                if (CredentialResolveMode == CredentialResolveMode.OnlyDynamic)
                    return false;

                // The base result is ignored, and openConnectionParameters is not passed on.
                base.Execute(credConnection, owner, destination, engine, resolveParameters);

                CredentialsConnection credentialConnection = credConnection.Credentials;

                string username;
                string password;
                // The alternate password flag is handed to GetAccounts and to the selection dialog
                // as ignoreSecurityTokens.
                var ignoreSecurityTokens = credentialConnection.KeeperUseAlternatePassword;
                // An enterprise login sends the domain in place of a username, together with an
                // empty password.
                if (credentialConnection.KeeperLoginType == KeeperLoginType.Enterprise)
                {
                    username = credentialConnection.KeeperEnterpriseDomain;
                    password = string.Empty;
                }
                else
                {
                    // Account settings are read only when the entry asks for them and policy
                    // allows it; otherwise the entry's own Keeper username and password are used.
                    if (credentialConnection.KeeperUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
                    {
                        DataSourceUserSettings userSettings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.KeeperSaveLocation, engine);
                        // The dialog opens only when both values are blank; a saved username
                        // without a password is used as it is.
                        if (string.IsNullOrEmpty(userSettings.KeeperUsername) && string.IsNullOrEmpty(userSettings.KeeperPassword))
                        {
                            // Any mode other than All must not show a dialog, so resolution stops
                            // here with false.
                            if (CredentialResolveMode != CredentialResolveMode.All)
                                return false;

                            bool setAccount = UIService.ShowMyAccountSettings(MyAccountSettingsType.KeeperSecurity, CurrentResolverEngine);
                            if (!setAccount)
                                return false;

                            userSettings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.KeeperSaveLocation, engine);
                        }

                        // These values come from the settings read again after the dialog when it
                        // was shown.
                        username = userSettings.KeeperUsername;
                        password = userSettings.KeeperPassword;
                    }
                    else
                    {
                        username = credentialConnection.KeeperUsername;
                        password = credentialConnection.KeeperPassword;

                        // The stored password is replaced by the typed one; an empty or cancelled
                        // prompt ends with false.
                        if (credentialConnection.KeeperAlwaysPromptForPassword)
                        {
                            if (CredentialResolveMode != CredentialResolveMode.All)
                                return false;
                            password = UIService.ShowLoginPassword(BusinessResources.CredentialResolverConnectionType_KeeperEnterprise, promptForSecurityToken: true);

                            if (string.IsNullOrEmpty(password))
                                return false;
                        }
                    }
                }

                // List mode: the user picks the record from the whole vault instead of the stored
                // account id being used.
                if (credentialConnection.KeeperAlwaysPromptWithList)
                {
                    VaultOnline vault;
                    IKeeperRecord[] allAccounts;
                    // A load failure becomes a cancel exception, and the outer handler then turns
                    // it into a logged error and false.
                    try
                    {
                        (vault, allAccounts) = KeeperManager.GetAccounts(credentialConnection.KeeperLoginType, username, password, ignoreSecurityTokens, credConnection);
                    }
                    catch( Exception )
                    {
                        throw new UserCancelConnectionException();
                    }

                    // A null vault or a null record list is treated the same as a failed load.
                    if (vault == null || allAccounts == null)
                    {
                        throw new UserCancelConnectionException();
                    }

                    // This mode check runs after the vault has been loaded, so a non-All mode
                    // still logs in before returning false.
                    if (CredentialResolveMode != CredentialResolveMode.All)
                        return false;

                    ISelectKeeperEntry result =
                        UIService.ShowSelectKeeperEntry(vault, allAccounts, credentialConnection.KeeperLoginType, username, password, ignoreSecurityTokens, credConnection);

                    // Closing the dialog or confirming with no selection counts as a cancel.
                    if (result.Canceled || result.SelectedEntry == null)
                    {
                        throw new UserCancelConnectionException();
                    }

                    UserName = result.SelectedEntry.Login;
                    Password = result.SelectedEntry.Password;

                    // OTP data is copied only when present and not empty; otherwise OTPInfo keeps
                    // whatever value it already had.
                    if(result.SelectedEntry.OTPInfo?.IsEmpty() == false)
                    {
                        OTPInfo = result.SelectedEntry.OTPInfo; 
                    }

                    // The domain is taken from the record only for the Override domain type;
                    // otherwise Domain is left untouched.
                    if (credentialConnection.KeeperDomainType == KeeperDomainType.Override)
                        Domain = result.SelectedEntry.GetDomain(credentialConnection);

                    // DataPrivateKey is always set in Retrieve mode. It is pushed into the owner's
                    // protocol settings only when its connection type supports private keys and is
                    // one of the listed types; other types keep only DataPrivateKey.
                    if (credentialConnection.KeeperPrivateKeyType == KeeperPrivateKeyType.Retrieve)
                    {
                        DataPrivateKey = result.SelectedEntry.GetPrivateKey(credentialConnection);
                        var connectionType = ConnectionTypeManager.Find(owner);
                        if (connectionType?.SupportPrivateKey == true)
                        {
                            switch (owner.ConnectionType)
                            {
                                case ConnectionType.SSHShell:
                                case ConnectionType.SFTP:
                                case ConnectionType.SSHTunnel:
                                    owner.Terminal.SetPrivateKey(DataPrivateKey);
                                    break;
                                case ConnectionType.FTP:
                                case ConnectionType.FTPS:
                                    owner.Ftp.SetPrivateKey(DataPrivateKey);
                                    break;
                                case ConnectionType.PuTTY:
                                    owner.Putty.SetPrivateKey(DataPrivateKey);
                                    break;
                                case ConnectionType.SCP:
                                    owner.Scp.SetPrivateKey(DataPrivateKey);
                                    break;
                                case ConnectionType.WebDav:
                                    owner.WebDav.SetPrivateKey(DataPrivateKey);
                                    break;
                            }
                        }
                    }

                    // The record open is logged against the vault that produced it before success
                    // is reported.
                    KeeperManager.AuditLogRecordOpen(vault, result.SelectedEntry.Uid);
                    return true;
                }


                // Direct path: the same load and failure handling as the list branch, followed by
                // a lookup by stored id.
                VaultOnline vault2;
                IKeeperRecord[] allAccounts2;
                try
                {
                    (vault2, allAccounts2) = KeeperManager.GetAccounts(credentialConnection.KeeperLoginType, username, password, ignoreSecurityTokens, credConnection);
                }
                catch (Exception)
                {
                    throw new UserCancelConnectionException();
                }

                if (vault2 == null || allAccounts2 == null)
                {
                    throw new UserCancelConnectionException();
                }
                
                // Records are matched by Uid against KeeperAccountId and the first match wins. If
                // nothing matches, the result is false with no message.
                IKeeperRecord result2 = allAccounts2.FirstOrDefault(x => x.Uid == credentialConnection.KeeperAccountId);
                if (result2 == null)
                     return false;

                UserName = result2.Login;
                Password = result2.Password;

                // From here the record is applied exactly as in the list branch: OTP only if not
                // empty, domain only on Override, and the key only in Retrieve mode.
                if (result2.OTPInfo?.IsEmpty() == false)
                {
                    OTPInfo = result2.OTPInfo;
                }

                if (credentialConnection.KeeperDomainType == KeeperDomainType.Override)
                    Domain = result2.GetDomain(credentialConnection);

                if (credentialConnection.KeeperPrivateKeyType == KeeperPrivateKeyType.Retrieve)
                {
                    DataPrivateKey = result2.GetPrivateKey(credentialConnection);
                    var connectionType = ConnectionTypeManager.Find(owner);
                    if (connectionType?.SupportPrivateKey == true)
                    {
                        switch (owner.ConnectionType)
                        {
                            case ConnectionType.SSHShell:
                            case ConnectionType.SFTP:
                            case ConnectionType.SSHTunnel:
                                owner.Terminal.SetPrivateKey(DataPrivateKey);
                                break;
                            case ConnectionType.FTP:
                            case ConnectionType.FTPS:
                                owner.Ftp.SetPrivateKey(DataPrivateKey);
                                break;
                            case ConnectionType.PuTTY:
                                owner.Putty.SetPrivateKey(DataPrivateKey);
                                break;
                            case ConnectionType.SCP:
                                owner.Scp.SetPrivateKey(DataPrivateKey);
                                break;
                            case ConnectionType.WebDav:
                                owner.WebDav.SetPrivateKey(DataPrivateKey);
                                break;
                        }
                    }
                }

                KeeperManager.AuditLogRecordOpen(vault2, result2.Uid);
                            
                return true;
            }
            catch (Exception e)
            {
                // Failures are logged at debug level only; the user sees the generic message.
                LogManager.LogDebug(e);
                UIService.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                return false;
            }
        }

     
        /// <summary>
        /// A non-empty dynamic value fixes the account, so no prompt is reported. The prompt flags
        /// are read from the settings given to the constructor, not from connection.Credentials.
        /// </summary>
        public override bool HasPromptForCredentials(Connection connection)
        {
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
                return false;

            return credentialsConnection.KeeperAlwaysPromptForPassword || credentialsConnection.KeeperAlwaysPromptWithList;
        }

        /// <summary>
        /// After a successful injection Execute takes the direct path, because list prompting is
        /// switched off and the account id is set to the dynamic value.
        /// </summary>
        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {

            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
                return false;

            var credentialDynamicValue = GetCredentialDynamicValue(owner, destination);

            // A null, empty or whitespace-only value, such as "  ", returns false and leaves the
            // settings unchanged.
            if (String.IsNullOrEmpty(credentialDynamicValue) || String.IsNullOrWhiteSpace(credentialDynamicValue))
                return false;

            credentialConnection.Credentials.KeeperAccountId = credentialDynamicValue;
            credentialConnection.Credentials.KeeperAlwaysPromptWithList = false;
            return true;
        }

    }
}
