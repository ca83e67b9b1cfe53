/*
 * Describes the Hub PAM credential type and lets the user pick an entry from a Hub vault as the
 * connection's dynamic credential value. BrowseDynamicValue first chooses a username, from
 * account-level settings or from the credentials connection. It then fetches the server
 * configuration, logs in, looks up the configured vault and hands off to
 * GetCredentialDynamicParameterBrowseResult for the entry picker. Login failures, a missing vault
 * and exceptions all end in an unsuccessful browse result. Actual resolution at connect time is
 * delegated to CredentialHubPamResolver.
 */
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using System;
using System.Net.Http;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class HubPamCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public HubPamCredentialResolverConnectionTypeDescriptor() : base(BusinessResources.CredentialResolverConnectionType_HubPam, CredentialResolverConnectionType.HubPam, SvgNames.HubPam)
        { }

        public override CredentialCategory Category => CredentialCategory.PrivilegedAccess;

        public override string[] Keywords => new[] { "hub", "daldevel hub", "pam" };

        /// <summary>
        /// The save location comes from the engine's user settings, so it is shared by every
        /// connection rather than stored per connection.
        /// </summary>
        public override MyAccountSettingsSaveLocation SaveLocation => this.Engine.Context.UserSettings.HubPamSaveLocation;

        public override CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credentials, string credentialDynamicValue, string credentialDynamicDescription)
        {
            string username;

            CredentialsConnection credentialsConnection = credentials.Credentials;

            // Account-level settings apply only when the connection asks for them and policy does
            // not disable them; otherwise the username stored on the credentials connection is
            // used.
            if (credentialsConnection.DaldevelHubUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                DataSourceUserSettings userSettings = this.GetUserSettings();

                // With no saved username, the settings dialog is shown; if it returns false the
                // cancel exception is thrown outside the try block, so it reaches the caller
                // instead of being logged.
                if (string.IsNullOrEmpty(userSettings.HubPamUsername) && !this.ShowMyAccountSettings())
                {
                    // User canceled
                    throw new UserCancelConnectionException();
                }

                // Read after the dialog so a username entered there is picked up.
                username = userSettings.HubPamUsername;
            }
            else
            {
                username = credentialsConnection.DaldevelHubUsername;
            }

            try
            {
                ServerConfiguration serverConfiguration;
                // The HttpClient only serves the configuration request and is disposed before
                // login; the later authentication and vault lookup do not receive it.
                using (HttpClient httpClient = new HttpClient())
                {
                    HubClient hubClient = new HubClient(credentialsConnection.DaldevelHubServer, httpClient);
                    serverConfiguration = hubClient.GetServerConfiguration();
                }

                HubCredentialWebAuthentication authentication = new HubCredentialWebAuthentication(
                    credentialsConnection.DaldevelHubServer,
                    username);

                authentication.Login(serverConfiguration, false);

                // A login that does not complete returns an unsuccessful result without showing
                // any message.
                if (!authentication.IsLogged)
                {
                    return new CredentialDynamicParameterBrowseResult(false);
                }

                // The vault ID is stored as a string on the connection and is converted to a Guid
                // for the lookup.
                Vault vault = DaldevelHubCredentialManager.GetVault(
                    credentialsConnection.DaldevelHubServer,
                    username,
                    credentialsConnection.DaldevelHubVaultID.ToGuid());

                // Unlike a failed login, a missing vault shows an error message before returning
                // an unsuccessful result.
                if (vault == null)
                {
                    UIManager.ShowErrorMessage(
                        MsgResources.UnableToFindRepositoryPleaseVerifyYourSettings,
                        null,
                        false,
                        null);

                    return new CredentialDynamicParameterBrowseResult(false);
                }

                return this.GetCredentialDynamicParameterBrowseResult(
                    credentialsConnection.DaldevelHubServer,
                    username,
                    vault);
            }
            catch (Exception ex)
            {
                // Any exception from the configuration request, login, vault lookup or picker is
                // only logged at debug level and falls through to the unsuccessful result below.
                LogManager.LogDebug(ex);
            }

            return new CredentialDynamicParameterBrowseResult(false);
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialHubPamResolver(credentialsConnection);
        }

        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            // The list picker is offered only for Hub PAM credentials that are set to always
            // prompt with a list.
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.HubPam &&
                   connection.Credentials.DaldevelHubAlwaysPromptWithList;
        }

        #region Methods

        /// <summary>
        /// Shows the entry picker for the vault; a cancel or no selection gives an unsuccessful
        /// result. Otherwise the selected entry's ID becomes the stored dynamic value and its name
        /// becomes the display text.
        /// </summary>
        public CredentialDynamicParameterBrowseResult GetCredentialDynamicParameterBrowseResult(string server, string username, Vault vault)
        {
            ISelectDaldevelHubEntry result = UIService.ShowSelectDaldevelHubEntry(server, username,
                vault, false, true);

            if (result.Canceled || result.SelectedEntry == null)
            {
                return new CredentialDynamicParameterBrowseResult(false);
            }

            Connection connection = result.SelectedEntry;
            string displayValue = $"{connection.Name}";
            string entryId = $"{connection.ID}";

            return new CredentialDynamicParameterBrowseResult(true, entryId, displayValue);
        }

        public override bool ShowMyAccountSettings()
        {
            return UIService.ShowMyAccountSettings(MyAccountSettingsType.HubPam, this.Engine);
        }

        #endregion
    }
}
