/*
 * Describes the PassPortal credential kind, listed under repositories, and its flow for picking a
 * stored password as a dynamic value. BrowseDynamicValue takes the username and password from the
 * entry, or from the user's account settings or an in-memory field. It then opens a
 * PassPortalReader, which must first cache the user's request result. After an optional
 * password-list prompt, the reader's chosen password becomes a pipe-joined value and a
 * client-and-user label. CreateInMemoryCredentials and CreateResolver supply the
 * PassPortal-specific objects.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PassPortalCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public static readonly string ApplicationName = "PassPortal";

        public PassPortalCredentialResolverConnectionTypeDescriptor() :
            base(BusinessResources.CredentialResolverConnectionType_PassPortal,
                CredentialResolverConnectionType.PassPortal, SvgNames.PassPortal)
        {
        }

        public override CredentialCategory Category => CredentialCategory.Repository;

        public override MyAccountSettingsSaveLocation SaveLocation => Engine.Context.UserSettings.PassPortalSaveLocation;

        public override CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credentials, string credentialDynamicValue, string credentialDynamicDescription)
        {
            // The entry's credentials are used as passed in; no variable replacement is done here.
            var passPortalCredential = credentials.Credentials;

            var username = passPortalCredential.PassPortalUsername;
            var passportPassword = passPortalCredential.PassPortalPassword;

            if(passPortalCredential.PassPortalUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                var settings = GetUserSettings();

                // The settings dialog opens when the username is empty, or when the password is
                // empty and is not kept in memory, since in-memory mode doesn't need a stored
                // password.
                if (string.IsNullOrEmpty(settings.PassPortalUsername) || (string.IsNullOrEmpty(settings.PassPortalPassword) && !settings.PassPortalKeepPasswordInMemory))
                {
                    if (!ShowMyAccountSettings())
                    {
                        return new CredentialDynamicParameterBrowseResult(false);
                    }
                }

                username = settings.PassPortalUsername;
                passportPassword = settings.PassPortalPassword;

                if (settings.PassPortalKeepPasswordInMemory)
                {
                    // In-memory mode sets up the in-memory fields for this entry and reads the
                    // password from one of them under its fixed key; if setup fails, the browse
                    // fails.
                    if (!InMemoryFieldManager.SetupInMemoryFields(credentials))
                    {
                        return new CredentialDynamicParameterBrowseResult(false);
                    }
                    passportPassword = InMemoryFieldManager.GetInMemoryFieldValue("15F90423-BA46-4BB5-A32C-6194032E8CB7");
                }
            }

            // The reader is disposed when the block exits, on every return path.
            using (var passPortalReader = new PassPortalReader(passPortalCredential, username, passportPassword))
            {
                if (passPortalReader.CacheRequestUserResult() == false)
                {
                    return new CredentialDynamicParameterBrowseResult(false);
                }

                // The password-list prompt runs only when the reader asks for it, and a failed or
                // cancelled SetPassword ends the browse.
                if(passPortalReader.PromptForPasswordList && !passPortalReader.SetPassword(false))
                {
                    return new CredentialDynamicParameterBrowseResult(false);
                }

                PassPortalPassword passportCredential = passPortalReader.GetPassPortalPassword();
                // For example, client "ClientA" and user "admin" give the label ClientA\admin.
                var label = $@"{passportCredential.ClientName}\{passportCredential.Username}";
                // Six fields are joined with '|' in a fixed order; for example Id 12, user admin,
                // empty description, ClientId 7, client ClientA and credential Main give
                // "12|admin||7|ClientA|Main".
                var uri = $"{passportCredential.Id}|{passportCredential.Username}|{passportCredential.Description}|{passportCredential.ClientId}|{passportCredential.ClientName}|{passportCredential.CredentialName}";

                return new CredentialDynamicParameterBrowseResult(true, uri, label);
            }
        }

        public override BaseInMemoryCredentials CreateInMemoryCredentials(CredentialResolver resolver, Connection connection)
        {
            return new PassPortalInMemoryCredentials();
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialPassPortalResolver(credentialsConnection);
        }

        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            // Dynamic values apply only to PassPortal entries that have the
            // prompt-with-password-list option set.
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.PassPortal && connection.Credentials.PassPortalPromptWithPasswordList;
        }

        public override bool ShowMyAccountSettings()
        {
            return UIService.ShowMyAccountSettings(MyAccountSettingsType.PassPortal, Engine);
        }
    }
}
