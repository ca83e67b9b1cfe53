/*
 * Describes the Dropbox Passwords credential type, built on the web form filler descriptor, and
 * lets a user pick a stored entry. BrowseDynamicValue replaces variables in the credential entry,
 * takes the account name from My Account settings when asked to, initializes DropBoxManager with
 * those settings and then shows its entry picker. The picked entry's ID becomes the value and its
 * name the description.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;


namespace Daldevel.RemoteDesktopManager.Business
{
    public class DropBoxCredentialResolverConnectionTypeDescriptor : WebFormFillerCredentialResolverConnectionTypeDescriptor
    {
        public override CredentialCategory Category { get { return CredentialCategory.Entry; } }

        public override MyAccountSettingsSaveLocation SaveLocation
        {
            get { return Engine.Context.UserSettings.DropBoxSaveLocation; }
        }

        public DropBoxCredentialResolverConnectionTypeDescriptor()
            : base(StaticResources.DropBoxPasswords, CredentialResolverConnectionType.DropBoxPasswords, SvgNames.DropBox)
        {

        }

        public override CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credentials, string credentialDynamicValue, string credentialDynamicDescription)
        {
            // The entry is serialized, its variables are replaced in the text, and it is
            // deserialized again; the credentials parameter is rebound to that rebuilt object, so
            // the account name set below is written to it.
            credentials = SerializationManager.LoadObjectFromString<Connection>(VariableManager.ReplaceVariables(SerializationManager.SaveObjectToString(credentials), credentials, 0, true), true);
            CredentialsConnection credentialSettings = credentials.Credentials;
            if (credentials.Credentials.DropBoxUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                DataSourceUserSettings userSettings = GetUserSettings();

                // An empty My Account username opens the settings dialog, and if that dialog
                // returns false the browse fails.
                if (string.IsNullOrEmpty(userSettings.DropBoxUsername) && !ShowMyAccountSettings())
                    return new CredentialDynamicParameterBrowseResult(false);

                credentialSettings.DropBoxAccountName = userSettings.DropBoxUsername;
            }
            DropBoxManager.Init(credentialSettings);

            // The result is a failure if initialization did not succeed or if no entry was picked.
            if(DropBoxManager.IsInitialized)
            {
                var account = DropBoxManager.SelectDropBoxEntry(credentialSettings);
                if (account != null)
                    return new CredentialDynamicParameterBrowseResult(true, account.Id, account.Name);
            }

            return new CredentialDynamicParameterBrowseResult(false);
        }

        public override BaseInMemoryCredentials CreateInMemoryCredentials(CredentialResolver resolver, Connection connection)
        {
            return new DropBoxInMemoryCredentials();
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialDropBoxResolver(credentialsConnection);
        }

        /// <summary>
        /// A dynamic value is offered only for Dropbox entries that have the
        /// always-prompt-with-list option set.
        /// </summary>
        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.DropBoxPasswords && connection.Credentials.DropBoxAlwaysPromptWithList;
        }
    }
}
