/*
 * Lets a user pick an entry from a Hub Personal account as a credential's dynamic value.
 * BrowseDynamicValue first settles the username, then signs in to the configured server and asks
 * whether the Hub Personal migration is complete. If it is, the selection dialog opens against the
 * vault; if not, or if the server answers that the account must migrate, the user is warned and
 * signed in through the legacy path, and the dialog opens without a vault. Failures inside the try
 * end in a result whose Result is false, and the HttpClient is disposed in finally on every path.
 */
using System;
using System.Net.Http;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DaldevelHubPersonalLegacyCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public DaldevelHubPersonalLegacyCredentialResolverConnectionTypeDescriptor()
            : base(BusinessResources.CredentialResolverConnectionType_HubPersonal, CredentialResolverConnectionType.DaldevelHubPersonalLegacy, SvgNames.HubPersonal)
        {
        }

        public override CredentialCategory Category => CredentialCategory.PasswordManager;

        public override string[] Keywords => new[] {"hub"};

        public override MyAccountSettingsSaveLocation SaveLocation => Engine.Context.UserSettings.HubPersonalSaveLocation;

        public override CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credentials,
            string credentialDynamicValue, string credentialDynamicDescription)
        {
            var credentialsConnection = credentials.Credentials;
            string username;
            // The account-settings username is used only when the credential asks for it and
            // policy does not disable account settings; otherwise the credential's own username is
            // used.
            if (credentialsConnection.DaldevelHubPersonalUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                var userSettings = GetUserSettings();
                // With no saved username the settings dialog opens; cancelling throws before any
                // network call, and this throw is outside the try, so it reaches the caller
                // instead of becoming a false result.
                if (string.IsNullOrEmpty(userSettings.HubPersonalUsername))
                    if (!ShowMyAccountSettings())
                        throw new UserCancelConnectionException();
                username = userSettings.HubPersonalUsername;
            }
            else
            {
                username = credentialsConnection.DaldevelHubPersonalUsername;
            }
            
            HttpClient httpClient = null;
            try
            {
                // An empty server on the credential falls back to the data source's default Hub
                // Personal server.
                var server = string.IsNullOrEmpty(credentialsConnection.DaldevelHubPersonalServer) ? HubConnectionDataSource.HubPersonalServer : credentialsConnection.DaldevelHubPersonalServer;

                // Stays false unless sign-in succeeds and system settings report the migration as
                // complete; false sends the browse down the legacy path below.
                bool newVersion = false;
                
                var clientDelegate = new HubCredentialWebAuthentication(server, username);
                
                // The HttpClient's handler wraps the authentication delegate, and the HubClient
                // targets the delegate's Host, so both requests share one sign-in.
                httpClient = new HttpClient(new HubClientCredentialDelegate(clientDelegate));
                var client = new HubClient(clientDelegate.Host, httpClient);
                
                bool login = true;

                try
                {
                    var hubServerConfig = client.GetServerConfiguration();
                    clientDelegate.Login(hubServerConfig, true);
                }
                catch (ApiException e)
                {
                    LogManager.LogDebug(e);
                    // A 403 whose response body parses, ignoring case, to MigrateToNew clears
                    // login, which skips the logged-in check and the settings read, leaving
                    // newVersion false. Any other ApiException is only logged, and the IsLogged
                    // check then decides.
                    if (e.StatusCode == 403 && Enum.TryParse<ForbidResultReason>(e.Response, true, out var result) && result == ForbidResultReason.MigrateToNew)
                    {
                        login = false;
                    }
                }

                // Sign-in was tried but did not succeed, so the browse ends with a false result.
                if (login && !clientDelegate.IsLogged)
                    return new CredentialDynamicParameterBrowseResult(false);

                if (login)
                {
                    try
                    {
                        // A failure reading system settings is logged and ends the browse.
                        newVersion = client.GetSystemSettings().HubPersonalMigrationComplete;
                    }
                    catch (Exception e)
                    {
                        LogManager.LogDebug(e);
                        return new CredentialDynamicParameterBrowseResult(false);
                    }
                }
               
                if (newVersion)
                {
                    // The fifth item of the auth information tuple is passed to GetVault as the
                    // vault id.
                    var vaultId = DaldevelHubCredentialManager.GetHubAuthInformation(server, username).Item5;
                    var vault = DaldevelHubCredentialManager.GetVault(server, username, vaultId);

                    if (vault == null)
                    {
                        UIManager.ShowErrorMessage(MsgResources.UnableToFindRepositoryPleaseVerifyYourSettings, null, false, null);
                        return new CredentialDynamicParameterBrowseResult(false);
                    }
                    
                    return GetCredentialDynamicParameterBrowseResult(server, username, vault);
                }
                
                // Reached when migration is not complete or the server answered MigrateToNew.
                UIManager.ShowWarningMessage(MsgResources.ANewVersionOfHubPersonalIsAvailablePleaseVisitWebsiteToUpdate);

                // The legacy path replaces the server with a fixed address chosen by the staging
                // flag, so the credential's configured server is not used here.
                server = CloudManager.IsStaging ? "https://hub-server.example".Replace(".com", ".xyz") : "https://hub-server.example";
                var hubCredentialWebAuthentication = new HubPersonalLegacyCredentialWebAuthentication(username, server);
                // Login errors other than a user cancel are shown; a cancel stays silent. Either
                // way IsLogged decides whether the dialog opens.
                try
                {
                    hubCredentialWebAuthentication.Login();
                }
                catch (Exception e2)
                {
                    if (!(e2 is UserCancelConnectionException))
                    {
                        UIManager.ShowErrorMessage(e2.Message);
                    }
                }
                
                if (!hubCredentialWebAuthentication.IsLogged)
                    return new CredentialDynamicParameterBrowseResult(false);

                return GetCredentialDynamicParameterBrowseResult(server, username);
            }
            catch (Exception ex)
            {
                // Any other failure, including those from the dialog or vault lookup, is logged
                // and returns a false result.
                LogManager.LogDebug(ex);
                return new CredentialDynamicParameterBrowseResult(false);
            }
            finally
            {
                // httpClient is still null if an exception was thrown before it was created, hence
                // the null-conditional call.
                httpClient?.Dispose();
            }
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialDaldevelHubPersonalLegacyResolver(credentialsConnection);
        }

        /// <summary>
        /// A dynamic value is offered only for this credential type and only when the credential is
        /// set to always prompt with the list.
        /// </summary>
        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.DaldevelHubPersonalLegacy &&
                   connection.Credentials.DaldevelHubPersonalAlwaysPromptWithList;
        }
        
        /// <summary>
        /// Opens the entry picker, passing vault != null as the last flag. On a confirmed pick,
        /// Value is the entry ID and Description its Name; for an entry named Prod, Description is
        /// "Prod". A cancel returns a false result with empty strings.
        /// </summary>
        public CredentialDynamicParameterBrowseResult GetCredentialDynamicParameterBrowseResult(string server, string username, Vault vault = null)
        {
            var result = Kernel.UIService.ShowSelectDaldevelHubEntry(server, username, vault, true, false, vault != null);
        
            if (result.Canceled)
                return new CredentialDynamicParameterBrowseResult(false);
        
            var connection = result.SelectedEntry;
            var description = $"{connection.Name}";
            var value = $"{connection.ID}";
        
            return new CredentialDynamicParameterBrowseResult(true, value, description);
        }

        
        /// <summary>
        /// Returns the dialog's result; BrowseDynamicValue treats false as a cancel.
        /// </summary>
        public override bool ShowMyAccountSettings()
        {
            return Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.DaldevelHub, this.Engine);
        }
    }
    
    /// <summary>
    /// Carries a browse outcome; the single-argument constructor sets Value and Description to
    /// empty strings rather than null.
    /// </summary>
    public class CredentialDynamicParameterBrowseResult
    {
        public CredentialDynamicParameterBrowseResult(bool result, string value, string description)
        {
            this.Result = result;
            this.Value = value;
            this.Description = description;
        }

        public CredentialDynamicParameterBrowseResult(bool result)
        {
            this.Result = result;
            this.Value = string.Empty;
            this.Description = string.Empty;
        }
            
        public string Description { get; set; }

        public bool Result { get; set; }

        public string Value { get; set; }
    }
}
