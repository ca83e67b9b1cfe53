/*
 * Resolves a credential entry kept in a personal hub vault. Execute finds the user name, either
 * from account settings or from the entry. It then signs in to the hub server unless a client
 * already exists for that server and user, and asks the server whether the personal migration is
 * complete. When the migration is complete, the entry is read from the hub vault, and the
 * permission flags returned with it are copied onto the resolver. Otherwise a warning is shown,
 * and the entry is read from the legacy personal server chosen by CloudManager.IsStaging.
 * InjectDynamicValue can replace the entry ID with the owner's dynamic value before Execute runs.
 */
using System;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialDaldevelHubPersonalLegacyResolver : CredentialResolver
    {
        public CredentialDaldevelHubPersonalLegacyResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.ResolveCredentialsList) { }

        /// <summary>
        /// The legacy server address is chosen from these two constants by CloudManager.IsStaging;
        /// the hub address from the entry or the data source is not used on that path.
        /// </summary>
        private const string DefaultPersonalServer = @"https://hub-server.vendor.example";
        private const string DefaultStagingPersonalServer = @"https://hub-server.vendor-staging.example";

        /// <summary>
        /// Turns off the entry picker so that Execute loads the stored DaldevelHubPersonalEntryID;
        /// a null entry is ignored.
        /// </summary>
        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection == null) { return; }

            credentialConnection.DaldevelHubPersonalAlwaysPromptWithList = false;
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, Managers.ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            // This check and the account-settings step run outside the try below, so their errors
            // reach the caller unchanged.
            if (CredentialResolveMode == CredentialResolveMode.DoNotResolveCredentials) { return false; }

            base.Execute(credConnection, owner, destination, engine, resolveParameters);

            var credentialsConnection = credConnection.Credentials;
            string username;

            if (credentialsConnection.DaldevelHubPersonalUseMyAccountSettings && !(PolicyManager.Policy.DisableMyAccountSettings))
            {
                DataSourceUserSettings userSettings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.HubPersonalSaveLocation, engine);

                if (string.IsNullOrEmpty(userSettings.HubPersonalUsername))
                {
                    // With no stored user name, only list-resolving mode may open the settings
                    // dialog; any other mode returns false.
                    if (CredentialResolveMode != CredentialResolveMode.ResolveCredentialsList) { return false; }

                    if (!UIService.ShowMyAccountSettings(MyAccountSettingsType.HubPersonal, engine))
                    {
                        throw new UserCancelConnectionException();
                    }
                }

                username = userSettings.HubPersonalUsername;
            }
            else
            {
                username = credentialsConnection.DaldevelHubPersonalUsername;
            }


            try
            {
                // HubConnectionDataSource.HubPersonalServer is used when the entry names no
                // server.
                var server = string.IsNullOrEmpty(credentialsConnection.DaldevelHubPersonalServer) ? HubConnectionDataSource.HubPersonalServer : credentialsConnection.DaldevelHubPersonalServer;
                var migrationComplete = false;
                Connection entryConnection;

                // An existing client for this server and user skips sign-in, and the migration is
                // then taken as complete.
                if (DaldevelHubCredentialManager.GetHubClient(server, username) == null)
                {
                    var hubCredentialWebAuthentication = new HubCredentialWebAuthentication(server, username);
                    // Requests from this HttpClient go through a handler built on the
                    // authentication object, so the client calls use its sign-in.
                    var camoHttpClient = new System.Net.Http.HttpClient(new HubClientCredentialDelegate(hubCredentialWebAuthentication));
                    var client = new HubClient(hubCredentialWebAuthentication.Host, camoHttpClient);

                    var shouldLogin = true;
                    try
                    {
                        var serverConfiguration = client.GetServerConfiguration();
                        hubCredentialWebAuthentication.Login(serverConfiguration, true);
                    }
                    catch (ApiException ex)
                    {
                        // A Forbidden reply whose body parses, ignoring case, as PersonalRetired
                        // skips sign-in. migrationComplete then stays false, so the legacy path is
                        // taken. Any other ApiException is swallowed here and handled by the
                        // IsLogged check below.
                        if (ex.StatusCode == (int)System.Net.HttpStatusCode.Forbidden && Enum.TryParse(ex.Response, true, out ForbidResultReason result) && result == ForbidResultReason.PersonalRetired)
                        {
                            shouldLogin = false;
                        } 
                    }

                    // Any failed sign-in that was not the retired case ends as a cancellation.
                    if (shouldLogin && !hubCredentialWebAuthentication.IsLogged)
                    {
                        throw new UserCancelConnectionException();
                    }

                    if (shouldLogin)
                    {
                        // If the settings request fails, the error is passed on and the
                        // credentials are not resolved.
                        var settings = client.GetSystemSettings();
                        migrationComplete = settings.HubPersonalMigrationComplete;
                    }
                }
                else
                {
                    migrationComplete = true;
                }

                if (migrationComplete)
                {
                    // The fifth item of the auth information is the vault ID used below.
                    var vaultId = DaldevelHubCredentialManager.GetHubAuthInformation(server, username).Item5;

                    var vault = DaldevelHubCredentialManager.GetVault(server, username, vaultId);
                    if (vault == null)
                    {
                        UIManager.ShowErrorMessage(MsgResources.UnableToFindRepositoryPleaseVerifyYourSettings, false);
                        throw new UserCancelConnectionException();
                    }

                    (Connection, bool, bool, bool, bool, bool, bool) connectionResult;

                    if (!credentialsConnection.DaldevelHubPersonalAlwaysPromptWithList)
                    {
                        // The stored entry ID is turned into a Guid before the lookup.
                        connectionResult = DaldevelHubCredentialManager.GetConnection(server, username, vaultId, credentialsConnection.DaldevelHubPersonalEntryID.ToGuid());

                        entryConnection = connectionResult.Item1;
                    }
                    else
                    {
                        var entry = UIService.ShowSelectDaldevelHubEntry(server, username, vault, true, false, true);
                        if (entry.Canceled)
                        {
                            throw new UserCancelConnectionException();
                        }

                        // The picked entry is read from the vault returned by GetVault, using
                        // vault.Id.
                        connectionResult = DaldevelHubCredentialManager.GetConnection(server, username, vault.Id, entry.SelectedEntry.ID);

                        entryConnection = connectionResult.Item1;
                    }

                    // A null entry is accepted only when the fourth flag of the result is true;
                    // UserName, Domain and Password then stay null through the null-conditional
                    // reads.
                    if (entryConnection == null && !connectionResult.Item4)
                    {
                        UIManager.ShowMessage(MsgResources.UnableToRetrieveCredentialsPleaseCheckTheApplicationLogsForMoreInformation);
                        throw new UserCancelConnectionException();
                    }

                    // The second flag controls both CanUseInsecure and CanViewPassword, and the
                    // third controls CanUsePassword.
                    CanUseInsecure = connectionResult.Item2;
                    CanViewPassword = connectionResult.Item2;
                    CanUsePassword = connectionResult.Item3;

                    UserName = entryConnection?.HostUserName;
                    Domain = entryConnection?.HostDomain;
                    Password = entryConnection?.HostPassword;
                }
                else
                {
                    UIManager.ShowWarningMessage(MsgResources.ANewVersionOfHubPersonalIsAvailablePleaseVisitWebsiteToUpdate);

                    server = CloudManager.IsStaging ? DefaultStagingPersonalServer : DefaultPersonalServer;

                    // Sign-in to the legacy server happens only when no legacy client exists yet
                    // for this server and user.
                    if (DaldevelHubPersonalLegacyCredentialManager.GetHubPersonalClient(server, username) == null)
                    {

                        var hubPersonalLegacyCredentialWebAuthentication = new HubPersonalLegacyCredentialWebAuthentication(username, server);
                        try
                        {
                            hubPersonalLegacyCredentialWebAuthentication.Login();
                        }
                        catch (Exception ex)
                        {
                            // Login errors other than cancellations are shown to the user; whether
                            // to go on is decided only by IsLogged below.
                            if (!(ex is UserCancelConnectionException))
                                UIManager.ShowErrorMessage(ex.Message);
                        }

                        if (!hubPersonalLegacyCredentialWebAuthentication.IsLogged)
                        {
                            throw new UserCancelConnectionException();
                        }
                    }

                    if (!credentialsConnection.DaldevelHubPersonalAlwaysPromptWithList)
                    {
                        entryConnection = DaldevelHubPersonalLegacyCredentialManager.GetConnection(server, username, credentialsConnection.DaldevelHubPersonalEntryID.ToGuid());
                    }
                    else
                    {
                        var entry = UIService.ShowSelectDaldevelHubEntry(server, username, null, true, false, false);
                        if (entry.Canceled)
                        {
                            throw new UserCancelConnectionException();
                        }

                        entryConnection = DaldevelHubPersonalLegacyCredentialManager.GetConnection(server, username, entry.SelectedEntry.ID);
                    }

                    // On the legacy path a missing entry always cancels, since there is no flag
                    // that allows a null entry.
                    if (entryConnection == null)
                    {
                        UIManager.ShowMessage(MsgResources.UnableToRetrieveCredentialsPleaseCheckTheApplicationLogsForMoreInformation);
                        throw new UserCancelConnectionException();
                    }

                    UserName = entryConnection.HostUserName;
                    Domain = entryConnection.HostDomain;
                    Password = entryConnection.HostPassword;
                }
            }
            catch (UserCancelConnectionException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A dynamic value supplies the entry directly, so the picker flag from the resolver's own
        /// credentialsConnection is reported only when there is none.
        /// </summary>
        public override bool HasPromptForCredentials(Connection connection)
        {
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue)) return false;

            return credentialsConnection.DaldevelHubPersonalAlwaysPromptWithList;
        }

        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection)) { return false; }

            var credentialDynamicValue = CredentialResolver.GetCredentialDynamicValue(owner, destination);

            if (string.IsNullOrEmpty(credentialDynamicValue))
                return false;

            // The raw value becomes the entry ID and is turned into a Guid only later, in Execute.
            credentialConnection.Credentials.DaldevelHubPersonalEntryID = credentialDynamicValue;

            return true;
        }        
    }
}
