/*
 * Describes the LastPass credential kind and its flow for picking a vault entry as a dynamic
 * value. BrowseDynamicValue expands variables in the entry and, when account settings apply,
 * writes the account name and password from the settings into that expanded copy. The password may
 * instead come from an in-memory field. It then initializes LastPassManager with the copy and
 * opens the entry picker only if initialization succeeded. CreateResolver uses the LastPass
 * resolver unless the connection's LastPass mode is None.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class LastPassCredentialResolverConnectionTypeDescriptor : WebFormFillerCredentialResolverConnectionTypeDescriptor
    {
        public LastPassCredentialResolverConnectionTypeDescriptor() :
            base(BusinessResources.CredentialResolverConnectionType_LastPass,
                CredentialResolverConnectionType.LastPass, SvgNames.LastPass)
        {
        }

        public override CredentialCategory Category => CredentialCategory.PasswordManager;

        public override MyAccountSettingsSaveLocation SaveLocation => Engine.Context.UserSettings.LastPassSaveLocation;

        public override CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credentials, string credentialDynamicValue, string credentialDynamicDescription)
        {
            // The entry round-trips through a string so that its variables are replaced;
            // lastpassCred points into this reloaded copy, so the changes below affect only the
            // copy.
            credentials = SerializationManager.LoadObjectFromString<Connection>(VariableManager.ReplaceVariables(SerializationManager.SaveObjectToString(credentials), credentials), true);
            var lastpassCred = credentials.Credentials;

            if (credentials.Credentials.LastPassUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                var settings = GetUserSettings();

                if (string.IsNullOrEmpty(settings.LastPassUsername))
                {
                    if (!ShowMyAccountSettings())
                    {
                        return new CredentialDynamicParameterBrowseResult(false);
                    }
                }

                lastpassCred.LastPassAccountName = settings.LastPassUsername;
                // Always-prompt is turned off because the password now comes from the settings or
                // from memory.
                lastpassCred.LastPassAlwaysPromptForPassword = false;
                lastpassCred.LastPassPassword = settings.LastPassPassword;

                if (settings.LastPassKeepPasswordInMemory)
                {
                    // When the password is kept in memory, the in-memory fields are set up for
                    // this entry and the password is read from one of them under its fixed key; if
                    // setup fails, the browse fails.
                    if (!InMemoryFieldManager.SetupInMemoryFields(credentials))
                    {
                        return new CredentialDynamicParameterBrowseResult(false);
                    }
                    lastpassCred.LastPassPassword = InMemoryFieldManager.GetInMemoryFieldValue("6A16F427-ED14-4008-84F1-F8FE0E5F95E5");
                }
            }

            LastPassManager.Init(lastpassCred);

            // If initialization fails or the picker returns null, the method falls through to the
            // failed result at the end.
            if (LastPassManager.IsInitialized)
            {
                var result = LastPassManager.SelectLastPassEntry(lastpassCred);
                if (result != null)
                {
                    return new CredentialDynamicParameterBrowseResult(true, result.Id, result.Name);
                }
            }

            return new CredentialDynamicParameterBrowseResult(false);
        }

        public override BaseInMemoryCredentials CreateInMemoryCredentials(CredentialResolver resolver, Connection connection)
        {
            return new LastPassInMemoryCredentials();
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            // A connection with LastPassMode None gets the base class's plain resolver instead of
            // the LastPass one.
            if (credentialsConnection.LastPassMode == LastPassModeType.None)
            {
                return base.CreateResolver(credentialsConnection);
            }

            return new CredentialLastPassResolver(credentialsConnection);
        }

        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.LastPass && connection.Credentials.LastPassAlwaysPromptWithList;
        }

        public override bool ShowMyAccountSettings()
        {
            return UIService.ShowMyAccountSettings(MyAccountSettingsType.LastPass, Engine);
        }

    }
}
