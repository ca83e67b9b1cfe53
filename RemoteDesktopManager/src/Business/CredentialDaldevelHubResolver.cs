/*
 * Resolves credentials from a Hub vault. Execute picks the hub user name and logs in through web
 * authentication only when no hub client is already available for that server and user. It then
 * looks up the vault and fetches the entry, either by its stored id or through a selection dialog,
 * copying the entry's host user name, domain, password and permission flags into the inherited
 * properties. Any exception in that sequence is logged and rethrown as
 * UserCancelConnectionException. InjectDynamicValue can preset the entry id and turn off the list
 * prompt, which HasPromptForCredentials then reflects.
 */
using System;
using System.Net.Http;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Resolve credential for CredentialType == CredentialsMode.DaldevelHub
    /// </summary>
    public class CredentialDaldevelHubResolver : CredentialResolver
    {
        public CredentialDaldevelHubResolver(CredentialsConnection credentialsConnection) 
            : base(credentialsConnection, CredentialResolveMode.FullCredentials)
        {
        }

        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection == null)
            {
                return;
            }

            // With the list prompt cleared, Execute fetches the stored DaldevelHubEntryID
            // directly.
            credentialConnection.DaldevelHubAlwaysPromptWithList = false;
        }

        public override bool Execute(Connection credConnection, Connection owner,
            CredentialRepositoryDestination destination, ConnectionEngine engine,
            CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            // NoCredentials mode skips resolution entirely and reports that nothing was set.
            if (CredentialResolveMode == CredentialResolveMode.NoCredentials)
            {
                return false;
            }
            var readyToResolve = base.Execute(credConnection, owner, destination, engine, resolveParameters);
            var cc = credConnection.Credentials;

            string hubUserName;

            if (cc.DaldevelHubUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                var dataConnection =
                    MyAccountSettingsManager.GetUserSettings(
                        engine.Context.UserSettings.HubSaveLocation, engine);

                // An empty hub user name opens the Hub settings dialog only in FullCredentials
                // mode; other modes return false, and a dismissed dialog cancels the connection.
                if (string.IsNullOrEmpty(dataConnection.HubUsername))
                {
                    if (CredentialResolveMode != CredentialResolveMode.FullCredentials)
                    {
                        return false;
                    }

                    if (!UIService.ShowMyAccountSettings(MyAccountSettingsType.Hub, CurrentResolverEngine))
                    {
                        throw new UserCancelConnectionException();
                    }
                }

                hubUserName = dataConnection.HubUsername;
            }
            else
            {
                hubUserName = cc.DaldevelHubUsername;
            }

            try
            {
                // A null client means no session is available, so login happens here: the server
                // configuration is fetched with a short-lived HttpClient that is disposed after
                // Login, and a login that did not succeed cancels the connection.
                if (DaldevelHubCredentialManager.GetHubClient(cc.DaldevelHubServer, hubUserName) == null)
                {
                    var authentication = new HubCredentialWebAuthentication(cc.DaldevelHubServer, hubUserName);
                    using (var httpClient = new HttpClient())
                    {
                        var serverConfiguration = new HubClient(authentication.Host, httpClient).GetServerConfiguration();

                        authentication.Login(serverConfiguration);
                    }

                    if (!authentication.IsLogged)
                    {
                        throw new UserCancelConnectionException();
                    }
                }

                // The vault id is converted from its stored string form; a vault that cannot be
                // found is reported and cancels the connection.
                var vault = DaldevelHubCredentialManager.GetVault(cc.DaldevelHubServer, hubUserName, ExtensionUtils.ToGuid(cc.DaldevelHubVaultID));

                if (vault == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToFindRepositoryPleaseVerifyYourSettings);
                    throw new UserCancelConnectionException();
                }

                Connection entryConnection;
                (Connection, bool, bool, bool, bool, bool, bool) getConnectionResult;

                // Either the stored entry id is used, or, when the list prompt is on, the user
                // picks an entry from the vault, and cancelling that dialog cancels the
                // connection.
                if (!cc.DaldevelHubAlwaysPromptWithList)
                {
                    getConnectionResult = DaldevelHubCredentialManager.GetConnection(cc.DaldevelHubServer, hubUserName, ExtensionUtils.ToGuid(cc.DaldevelHubVaultID), ExtensionUtils.ToGuid(cc.DaldevelHubEntryID));
                    entryConnection = getConnectionResult.Item1;
                }
                else
                {
                    var dialogResult = UIService.ShowSelectDaldevelHubEntry(cc.DaldevelHubServer, hubUserName, vault, false, false, false);

                    if (dialogResult.Canceled)
                    {
                        throw new UserCancelConnectionException();
                    }

                    getConnectionResult = DaldevelHubCredentialManager.GetConnection(cc.DaldevelHubServer, hubUserName, ExtensionUtils.ToGuid(cc.DaldevelHubVaultID), dialogResult.SelectedEntry.ID);
                    entryConnection = getConnectionResult.Item1;
                }

                // A null connection is accepted only when the fourth tuple flag is set; resolution
                // then still succeeds with UserName, Domain and Password set to null by the
                // null-conditional reads.
                if (entryConnection == null && !getConnectionResult.Item4)
                {
                    UIManager.ShowMessage(MsgResources.UnableToRetrieveCredentialsPleaseCheckTheApplicationLogsForMoreInformation);
                    throw new UserCancelConnectionException();
                }

                // The second tuple flag feeds both CanUseInsecure and CanViewPassword; the third
                // feeds CanUsePassword.
                CanUseInsecure = getConnectionResult.Item2;
                CanViewPassword = getConnectionResult.Item2;
                CanUsePassword = getConnectionResult.Item3;

                UserName = entryConnection?.HostUserName;
                Domain = entryConnection?.HostDomain;
                Password = entryConnection?.HostPassword;

            }
            catch (Exception ex)
            {
                // Cancellations thrown inside the try are caught here as well, logged and replaced
                // by a new cancellation, so every failure reaches the caller as that one type.
                LogManager.LogDebug(ex, false);
                throw new UserCancelConnectionException();
            }
            return true;
        }

        /// <summary>
        /// A dynamic value means the entry id is supplied, so no prompt is reported; otherwise the
        /// resolver's own list-prompt flag decides.
        /// </summary>
        public override bool HasPromptForCredentials(Connection connection)
        {
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
            {
                return false;
            }

            return credentialsConnection.DaldevelHubAlwaysPromptWithList;
        }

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

            // Turning the list prompt off makes Execute use the injected id directly instead of
            // showing the selection dialog.
            credentialConnection.Credentials.DaldevelHubEntryID = credentialId;
            credentialConnection.Credentials.DaldevelHubAlwaysPromptWithList = false;
            return true;
        }

    }
}
