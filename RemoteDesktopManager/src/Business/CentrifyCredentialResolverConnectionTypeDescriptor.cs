/*
 * Describes the Centrify credential resolver type to the host: its category, search keywords and
 * save location, plus factories for its resolver and in-memory credential objects.
 * BrowseDynamicValue takes a username and password either from the user's account settings
 * (prompting for them, or reading a password held in memory, when needed) or from the credentials
 * entry itself. It then authenticates against the entry's tenant URL, fetches the accounts and
 * lets the user pick one in a dialog. Every failure or cancellation ends in an unsuccessful browse
 * result rather than an exception.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CentrifyCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public CentrifyCredentialResolverConnectionTypeDescriptor() : base(BusinessResources.CredentialResolverConnectionType_Centrify, CredentialResolverConnectionType.Centrify, SvgNames.Centrify)
        {
            this.IsExcludedFromFree = true;
        }

        public override CredentialCategory Category => CredentialCategory.Vaults;

        public override string[] Keywords => new[]
        {
            "DELINEA",
            "CENTRIFY"
        };

        /// <summary>
        /// Read from the current user settings on every access, so a changed setting takes effect
        /// without rebuilding the descriptor.
        /// </summary>
        public override MyAccountSettingsSaveLocation SaveLocation => Engine.Context.UserSettings.CentrifySaveLocation;

        public override CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credentials, string credentialDynamicValue, string credentialDynamicDescription)
        {
            string username;
            string password;

            // Account settings are used only when the entry opts in and policy does not disable
            // them; otherwise the entry's own Centrify fields supply the login.
            if (credentials.Credentials.CentrifyUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                var settings = GetUserSettings();

                // With no stored username, the account settings dialog is shown; if it returns
                // false, the browse stops before any authentication.
                if (string.IsNullOrEmpty(settings.CentrifyUsername) && !ShowMyAccountSettings())
                    return new CredentialDynamicParameterBrowseResult(false);

                username = settings.CentrifyUsername;
                password = settings.CentrifyPassword;

                // The in-memory fields must be set up before reading from them, and a failed setup
                // aborts the browse.
                if (settings.CentrifyKeepPasswordInMemory && !InMemoryFieldManager.SetupInMemoryFields(credentials))
                    return new CredentialDynamicParameterBrowseResult(false);

                // The password taken from settings just above is replaced by the value kept in
                // memory.
                if (settings.CentrifyKeepPasswordInMemory)
                    password = InMemoryFieldManager.GetInMemoryFieldValue("8AB99D73-93D8-43E1-B85D-86F2D4CFF250");

            }
            else
            {
                username = credentials.Credentials.CentrifyUsername;
                password = credentials.Credentials.CentrifyPassword;
            }

            try
            {
                // GetAccounts takes no arguments and is reached only after StartAuthentication
                // succeeds.
                if (!CentrifyManager.StartAuthentication(credentials.Credentials.CentrifyTenantURL, username, password))
                    return new CredentialDynamicParameterBrowseResult(false);

                var result = CentrifyManager.GetAccounts();

                // Item1 is the success flag; Item2 is the account dictionary passed to the picker
                // dialog.
                if (!result.Item1)
                    return new CredentialDynamicParameterBrowseResult(false);

                return GetCredentialDynamicParameterBrowseResult(result.Item2);
            }
            catch (Exception ex)
            {
                // A user cancel returns quietly; any other exception first clears the failed
                // connection in CentrifyManager and is logged without showing an error.
                if (ErrorManager.IsException<UserCancelConnectionException>(ex))
                    return new CredentialDynamicParameterBrowseResult(false);

                CentrifyManager.RemoveFailedCentrifyConnection();
                LogManager.LogSilentErrorWithoutErrorHandling(ex);

                return new CredentialDynamicParameterBrowseResult(false);
            }
        }

        public override BaseInMemoryCredentials CreateInMemoryCredentials(CredentialResolver resolver, Connection connection)
        {
            return new CentrifyInMemoryCredentials();
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialCentrifyResolver(credentialsConnection);
        }

        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            // Browsing a list is offered only for Centrify entries that are set to always prompt
            // with a list.
            return connection.Credentials.CredentialType is CredentialResolverConnectionType.Centrify && connection.Credentials.CentrifyAlwaysPromptWithList;
        }

        public CredentialDynamicParameterBrowseResult GetCredentialDynamicParameterBrowseResult(System.Collections.Generic.Dictionary<string, object> accounts)
        {
            // A cancelled dialog gives an unsuccessful result; otherwise the chosen credential's
            // ID and name are returned.
            var result = Kernel.UIService.ShowSelectCentrifyPasswordEntry(accounts);

            if (result.Canceled)
                return new CredentialDynamicParameterBrowseResult(false);

            return new CredentialDynamicParameterBrowseResult(true, result.CredentialID, result.CredentialName);
        }

        public override bool ShowMyAccountSettings()
        {
            return Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.Centrify, Engine);
        }

    }
}
