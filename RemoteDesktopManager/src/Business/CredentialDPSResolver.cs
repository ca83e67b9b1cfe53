/*
 * Resolves a connection's credentials from a DPS repository. Execute first picks the user name,
 * either from My Account settings or from the connection. It then builds a temporary
 * RDMSConnectionDataSource, chooses a credential entry id according to DPSMethod, and copies that
 * entry's user name, domain and password into the inherited UserName, Domain and Password
 * properties. Failures end in UserCancelConnectionException, and the data source is disposed in a
 * finally block. HasPromptForCredentials and InjectDynamicValue let a credential id supplied
 * through the owner connection's dynamic value replace the interactive filter, and
 * ClearPromptParameters reverts the connection to a fixed entry.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Models.DPS;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialDPSResolver : CredentialResolver
    {
        /// <summary>
        /// Starts in FullCredentials mode, which is the only mode in which Execute opens the
        /// settings dialog or the Filter entry selection.
        /// </summary>
        public CredentialDPSResolver(CredentialsConnection credentialsConnection) 
            : base(credentialsConnection, CredentialResolveMode.FullCredentials)
        {
        }

        /// <summary>
        /// Turns prompting off and switches to DPSMethod.Fixed, so a later Execute reads the stored
        /// DPSCredentialId instead of opening a selection dialog; a null argument is ignored.
        /// </summary>
        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection == null)
            {
                return;
            }

            credentialConnection.PromptForCredential = false;
            credentialConnection.DPSMethod = DPSMethod.Fixed;
        }

        public override bool Execute(Connection credConnection, 
            Connection owner, 
            CredentialRepositoryDestination destination, 
            ConnectionEngine engine,
            CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            // NoCredentials mode returns before the base class runs, so nothing is resolved and
            // false reports that no credentials were set.
            if (CredentialResolveMode == CredentialResolveMode.NoCredentials)
            {
                return false;
            }
            var readyToResolve = base.Execute(credConnection, owner, destination, engine, resolveParameters);

            var cc = credConnection.Credentials;

            string userName;
            // My Account settings are used only when the connection asks for them and policy does
            // not disable them; otherwise the user name stored on the connection is taken.
            if (cc.DPSUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                var settings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.DPSSaveLocation, engine);
                if (string.IsNullOrEmpty(settings.DPSUsername))
                {
                    // Without a stored user name the settings dialog opens only in FullCredentials
                    // mode; any other mode gives up with false, and dismissing the dialog cancels
                    // the connection.
                    if (CredentialResolveMode != CredentialResolveMode.FullCredentials)
                    {
                        return false;
                    }
                    if (!UIService.ShowMyAccountSettings(MyAccountSettingsType.DPS, CurrentResolverEngine))
                    {
                        throw new UserCancelConnectionException();
                    }
                }
                userName = settings.DPSUsername;
            }
            else
            {
                userName = cc.DPSUsername;
            }

            // The data source is created for this call only and flagged as a dynamic instance; an
            // empty user name sets AlwaysAskUsername.
            var dataConnection = new RDMSConnectionDataSource
            {
                Server = cc.DPSServer,
                UserName = userName,
                RepositoryID = cc.DPSRepositoryID,                
                UsePreAuthenticatedUserForBRAROVANConnection = cc.DPSUsePreAuthenticatedUserForBRAROVANConnection,
                UsePreAuthenticationProxy = cc.DPSUsePreAuthenticationProxy,
                IsDynamicInstance = true,
                AlwaysAskUsername = string.IsNullOrEmpty(userName)
            };
            
            try
            {
                // In LocalDatabase mode a password-protected repository stops resolution: the user
                // is told and the connection is cancelled.
                if (cc.CredentialVaultMode == CredentialVaultMode.LocalDatabase && dataConnection.IsPasswordProtected(ExtensionUtils.ToGuid(cc.DPSRepositoryID)))
                {
                    UIManager.ShowErrorMessage(MsgResources.ThisVaultIsPasswordProtectedTheCredentialCouldntBeResolved);
                    throw new UserCancelConnectionException();
                }

                DaldevelServerManager.CheckForCachedAuthentication(dataConnection);
                
                try
                {
                    var credentialEntryId = Guid.Empty;

                    // Each branch must leave a non-empty entry id. WildcardFilter and Filter both
                    // let the user pick an entry, passing the repository id only in LocalDatabase
                    // mode, and Filter is refused outside FullCredentials mode. Any other method
                    // reads the stored DPSCredentialId and leaves Guid.Empty when it is empty.
                    switch (cc.DPSMethod)
                    {
                        case DPSMethod.WildcardFilter:
                            // Backslashes are replaced with a marker token before variables are
                            // expanded, and both rewrites are stored back into cc.DPSFilter, so
                            // the connection's own filter changes.
                            cc.DPSFilter = cc.DPSFilter.Replace("\\", "@@||@@");
                            cc.DPSFilter = VariableManager.ExpandVariables(cc.DPSFilter);

                            var entryFromWildCard = UIService.SelectDpsEntry(dataConnection,
                                cc.CredentialVaultMode != CredentialVaultMode.LocalDatabase ? (Guid?)null : Guid.Parse(cc.DPSRepositoryID),
                                credConnection);

                            if (entryFromWildCard == null)
                            {
                                throw new UserCancelConnectionException(); 
                            }

                            credentialEntryId = entryFromWildCard.Id;
                            break;
                        case DPSMethod.Filter:
                            if (CredentialResolveMode != CredentialResolveMode.FullCredentials)
                            {
                                return false;
                            }

                            var entry = UIService.SelectDpsEntry(dataConnection,
                                cc.CredentialVaultMode != CredentialVaultMode.LocalDatabase ? (Guid?)null : Guid.Parse(cc.DPSRepositoryID), credConnection);

                            if (entry == null)
                            {
                                throw new UserCancelConnectionException();
                            }

                            credentialEntryId = entry.Id;
                            break;

                        default:
                            if (!String.IsNullOrEmpty(cc.DPSCredentialId))
                            {
                                credentialEntryId = Guid.Parse(cc.DPSCredentialId);
                            }
                            break;
                    }

                    // Guid.Empty means no entry was chosen or stored, for example a Fixed method
                    // with an empty DPSCredentialId.
                    if (credentialEntryId == Guid.Empty)
                    {
                        UIService.ShowErrorMessage(MsgResources.UnableToFindTheEntryInDPSPleaseMakeSureYourSettingsAreValid);
                        throw new UserCancelConnectionException();
                    }

                    // A null result for an entry that cannot be found gets the same message and
                    // cancellation as an empty id.
                    var credEntry = dataConnection.GetCredentialEntryDetails(credentialEntryId);
                    
                    if (credEntry == null)
                    {
                        UIService.ShowErrorMessage(MsgResources.UnableToFindTheEntryInDPSPleaseMakeSureYourSettingsAreValid);
                        throw new UserCancelConnectionException();
                    }

                    // These inherited properties carry the resolved credentials back to the
                    // caller; returning true marks success.
                    UserName = credEntry.UserName;
                    Domain = credEntry.Domain;
                    Password = credEntry.Password;

                    return true;
                }
                catch (Exception exception)
                {
                    // User cancellations pass through unchanged. Any other error is logged, shown
                    // with its message appended and turned into a cancellation, so callers see a
                    // single exception type.
                    if (ErrorService.IsException<UserCancelConnectionException>(exception))
                    {
                        throw;
                    }
                    LogManager.LogDebug(exception, false);
                    UIService.ShowErrorMessage(MsgResources.UnableToConnectToDaldevelPasswordServer + "\r\n\r\n" + exception.Message, false);
                    throw new UserCancelConnectionException();
                }
            }
            finally
            {
                // Runs on every exit from the try, including the return false in the Filter
                // branch.
                dataConnection?.Dispose();    
            }
        }

        /// <summary>
        /// A dynamic value on the connection means the id comes from elsewhere, so no prompt is
        /// reported; otherwise only the Filter method prompts, read from the resolver's own
        /// credentialsConnection rather than the argument.
        /// </summary>
        public override bool HasPromptForCredentials(Connection connection)
        {
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
            {
                return false;
            }

            return credentialsConnection.DPSMethod == DPSMethod.Filter;
        }

        /// <summary>
        /// Copies an id obtained from the owner through GetCredentialDynamicValue into
        /// DPSCredentialId. It returns false and changes nothing when either connection is null,
        /// when the credential type does not support dynamic values, or when no id is found.
        /// </summary>
        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
            {
                return false;
            }

            var credentialId = GetCredentialDynamicValue(owner, destination);

            if (string.IsNullOrEmpty(credentialId))
            {
                return false;
            }

            credentialConnection.Credentials.DPSCredentialId = credentialId;
            return true;
        }

    }   
}
