/*
 * Describes the TeamPass credential source: its category, settings save location, resolver, and a
 * browse flow that picks a TeamPass credential. Browsing first expands variables in a copy of the
 * entry. It then takes the API key from personal account settings or from the entry. Host, key and
 * username go to a selection dialog whose choice becomes the dynamic value.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;


namespace Daldevel.RemoteDesktopManager.Business
{
    public class TeamPassCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public TeamPassCredentialResolverConnectionTypeDescriptor() : base(BusinessResources.CredentialResolverConnectionType_TeamPass, CredentialResolverConnectionType.TeamPass, SvgNames.Teampass) { }

        public override CredentialCategory Category => CredentialCategory.PasswordManager;

        public override MyAccountSettingsSaveLocation SaveLocation { get { return Engine.Context.UserSettings.TeamPassSaveLocation; } }

        public override CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credentials, string credentialDynamicValue, string credentialDynamicDescription)
        {
            // Serializes the entry to text, substitutes variables throughout that text and loads
            // it back, so host, username and API key read below have their variables expanded; the
            // parameter is reassigned to the reloaded object.
            credentials = SerializationManager.LoadObjectFromString<Connection>(VariableManager.ReplaceVariables(SerializationManager.SaveObjectToString(credentials), credentials), true);
            var cred = credentials.Credentials;

            string apiKey;

            // Personal settings supply the key only when the entry asks for them and policy allows
            // account settings.
            if (cred.TeamPassUsePersonalCredential && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                var userSettings = GetUserSettings();
                // Only the API key is required here; when it is empty the account settings dialog
                // is shown, and cancelling that dialog stops browsing.
                if (string.IsNullOrEmpty(userSettings.TeamPassApiKey))
                {
                    if (!ShowMyAccountSettings())
                    {
                        return new CredentialDynamicParameterBrowseResult(false);
                    }
                }
                apiKey = userSettings.TeamPassApiKey;
            }
            else
            {
                apiKey = cred.TeamPassApiKey;
            }

            return GetCredentialDynamicParameterBrowseResult(credentials, apiKey);
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialTeamPassResolver(credentialsConnection);
        }

        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.TeamPass && connection.Credentials.TeamPassAlwaysPromptWithList;
        }

        public CredentialDynamicParameterBrowseResult GetCredentialDynamicParameterBrowseResult(Connection credentials, string apiKey)
        {
            // The personal-credential flag is passed along with host, key and username taken from
            // the expanded copy.
            var credential = Kernel.UIService.ShowTeamPassCredentialsSelection(credentials.Credentials.TeamPassHost, apiKey, credentials.Credentials.TeamPassUsername, credentials.Credentials.TeamPassUsePersonalCredential);
            // A cancelled dialog yields a failed result; otherwise the chosen account's ID and
            // name are returned.
            if (credential.Cancel)
            {
                return new CredentialDynamicParameterBrowseResult(false);
            }

            return new CredentialDynamicParameterBrowseResult(true, credential.AccountID, credential.AccountName);
        }

        public override bool ShowMyAccountSettings()
        {
            return Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.TeamPass, Engine);
        }
    }
}
