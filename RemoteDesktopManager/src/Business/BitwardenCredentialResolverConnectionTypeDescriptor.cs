/*
 * Describes the Bitwarden credential kind and its flow for picking a vault item as a dynamic
 * value. BrowseDynamicValue expands variables in the entry, then takes the client ID, client
 * secret and login password either from the user's account settings or from the entry. The
 * password may instead come from an in-memory field or from a prompt. It initializes
 * BitwardenManager with these values, and only after that succeeds does it open the item picker
 * through GetCredentialDynamicParameterBrowseResult. CreateInMemoryCredentials and CreateResolver
 * supply the Bitwarden-specific objects that the base descriptor's defaults leave empty.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class BitwardenCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public BitwardenCredentialResolverConnectionTypeDescriptor() :
            base(BusinessResources.CredentialResolverConnectionType_Bitwarden,
                CredentialResolverConnectionType.Bitwarden, SvgNames.Bitwarden)
        {
        }

        public override CredentialCategory Category => CredentialCategory.PasswordManager;

        public override MyAccountSettingsSaveLocation SaveLocation => Engine.Context.UserSettings.BitwardenSaveLocation;

        public override CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credentials, string credentialDynamicValue, string credentialDynamicDescription)
        {
            // The entry round-trips through a string so that variables in any of its fields are
            // replaced; the reloaded copy is what the rest of the method reads.
            credentials = SerializationManager.LoadObjectFromString<Connection>(VariableManager.ReplaceVariables(SerializationManager.SaveObjectToString(credentials), credentials), true);
            string clientID;
            string clientSecret;
            string loginPassword;
            // With account settings in use, and not disabled by policy, all three values come from
            // the settings; otherwise all three come from the entry.
            if (credentials.Credentials.BitwardenUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                var settings = GetUserSettings();

                // Only an empty client ID opens the settings dialog; an empty secret or password
                // does not.
                if (string.IsNullOrEmpty(settings.BitwardenClientID))
                {
                    if (!ShowMyAccountSettings())
                    {
                        return new CredentialDynamicParameterBrowseResult(false);
                    }
                }

                clientID = settings.BitwardenClientID;
                clientSecret = settings.BitwardenClientSecret;
                loginPassword = settings.BitwardenPassword;

                // When the password is kept in memory, the in-memory fields are set up for this
                // entry and the password is read from one of them under its fixed key. If setup
                // fails, the browse fails.
                if (settings.BitwardenKeepPasswordInMemory)
                {
                    if (!InMemoryFieldManager.SetupInMemoryFields(credentials))
                    {
                        return new CredentialDynamicParameterBrowseResult(false);
                    }
                    loginPassword = InMemoryFieldManager.GetInMemoryFieldValue("19E59406-7A1E-470D-9835-5D483A36403F");
                }
            }
            else
            {
                loginPassword = credentials.Credentials.BitwardenPassword;
                clientID = credentials.Credentials.BitwardenClientID;
                clientSecret = credentials.Credentials.BitwardenClientSecret;
                // A prompt replaces the stored password, and an empty answer, which includes a
                // cancel, ends the browse.
                if (credentials.Credentials.BitwardenAlwaysPromptForPassword)
                {
                    loginPassword = GetLoginPassword();

                    if (string.IsNullOrEmpty(loginPassword))
                    {
                        return new CredentialDynamicParameterBrowseResult(false);
                    }
                }
            }

            // The custom URL is passed only in CustomUrl host mode; every other mode passes an
            // empty string. If initialization fails, an error naming Bitwarden is shown and the
            // browse fails.
            if (!BitwardenManager.InitializeAPIKey(clientID, clientSecret, loginPassword, credentials.Credentials.BitwardenHostMode == BitwardenHostMode.CustomUrl ? credentials.Credentials.BitwardenCustomUrl : string.Empty, false))
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToRetrieveXCredentials, BusinessResources.CredentialResolverConnectionType_Bitwarden));
                return new CredentialDynamicParameterBrowseResult(false);
            }

            return GetCredentialDynamicParameterBrowseResult();

        }

        /// <summary>
        /// Each call returns a new, empty in-memory holder; the resolver and connection arguments
        /// are not used.
        /// </summary>
        public override BaseInMemoryCredentials CreateInMemoryCredentials(CredentialResolver resolver, Connection connection)
        {
            return new BitwardenInMemoryCredentials();
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialBitwardenResolver(credentialsConnection);
        }

        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.Bitwarden && connection.Credentials.BitwardenAlwaysPromptWithList;
        }

        public CredentialDynamicParameterBrowseResult GetCredentialDynamicParameterBrowseResult()
        {
            var result = UIService.ShowSelectBitwardenEntry();
            // A cancel or a missing account gives a failed result; otherwise the account's Id is
            // stored as the value and its Name as the description.
            if (result.Canceled || result.SelectedAccount == null)
            {
                return new CredentialDynamicParameterBrowseResult(false);
            }
            var account = result.SelectedAccount;
            return new CredentialDynamicParameterBrowseResult(true, account.Id, account.Name);
        }

        public string GetLoginPassword()
        {
            // Shows the login-password dialog with the large Bitwarden icon; callers treat an
            // empty return as a cancel.
            return UIService.ShowLoginPassword(StaticResources.Bitwarden, ImageResources.GetSvgLargeImage(SvgNames.Bitwarden, ImagePaletteType.Large));
        }

        public override bool ShowMyAccountSettings()
        {
            return UIService.ShowMyAccountSettings(MyAccountSettingsType.Bitwarden, Engine);
        }

    }
}
