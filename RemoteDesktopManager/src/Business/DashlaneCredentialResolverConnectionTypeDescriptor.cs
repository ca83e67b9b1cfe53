/*
 * Describes the Dashlane credential source: its category, where its account settings are saved,
 * the resolver and in-memory credential objects it creates, and a browse flow that picks a vault
 * entry. Browsing takes the Dashlane login either from the user's account settings or from the
 * entry itself. It then opens the vault and either lets the user choose an account or looks up the
 * stored account ID, returning that account's ID and name.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DashlaneCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public DashlaneCredentialResolverConnectionTypeDescriptor() : base(BusinessResources.CredentialResolverConnectionType_Dashlane, CredentialResolverConnectionType.Dashlane, SvgNames.Dashlane) { }

        public override CredentialCategory Category => CredentialCategory.PasswordManager;

        public override MyAccountSettingsSaveLocation SaveLocation { get { return Engine.Context.UserSettings.DashlaneSaveLocation; } }

        /// <summary>
        /// Returns the chosen vault account's ID and name on success; every failure or cancellation
        /// returns a result built with false.
        /// </summary>
        public override CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credentials, string credentialDynamicValue, string credentialDynamicDescription)
        {
            var cred = credentials.Credentials;

            string username;
            string password;
            // Account settings are used only when the entry asks for them and policy does not
            // disable them; otherwise the entry's own Dashlane login is used.
            if (cred.DashlaneUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                var userSettings = GetUserSettings();
                // Prompts when the username is missing, or when the password is missing and not
                // expected from memory, since in that mode an empty stored password is normal.
                if (string.IsNullOrEmpty(userSettings.DashlaneUsername) || (string.IsNullOrEmpty(userSettings.DashlanePassword) && !userSettings.DashlaneKeepPasswordInMemory))
                {
                    if (!ShowMyAccountSettings())
                    {
                        return new CredentialDynamicParameterBrowseResult(false);
                    }
                }

                username = userSettings.DashlaneUsername;
                password = userSettings.DashlanePassword;

                // In keep-in-memory mode the stored password is replaced by the value from the
                // in-memory field store; if setting up those fields fails, browsing stops.
                if (userSettings.DashlaneKeepPasswordInMemory)
                {
                    if (InMemoryFieldManager.SetupInMemoryFields(credentials))
                    {
                        password = InMemoryFieldManager.GetInMemoryFieldValue("BF4346DD-1CB0-4BFF-8431-464C1FCE8C77");
                    }
                    else { return new CredentialDynamicParameterBrowseResult(false); }
                }                
            }
            else
            {
                username = cred.DashlaneUsername;
                password = cred.DashlanePassword;
            }

            // Checked after both branches, so an empty value from either source shows an error
            // instead of opening the vault.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUsernameAndPasswordAreRequired);
                return new CredentialDynamicParameterBrowseResult(false);
            }

            try
            {
                var vault = PasswordManagerAccess.Dashlane.Vault.Open(username, password, new DashlaneUI(), new DashlaneSecureStorage());

                PasswordManagerAccess.Dashlane.Account account;
                // With always-prompt the user picks an entry from the opened vault; otherwise the
                // account saved in DashlaneAccountID is looked up. A null account from either path
                // returns a failed result.
                if (cred.DashlaneAlwaysPromptWithList)
                {
                    account = SelectDashlaneEntry(vault);
                }
                else
                {
                    account = DashlaneHelper.GetAccount(vault, cred.DashlaneAccountID);
                }

                if (account == null)
                {
                    return new CredentialDynamicParameterBrowseResult(false);
                }

                // Formatting with "{0}" turns a null name or ID into an empty string rather than
                // null.
                var name = string.Format("{0}", account.Name);
                var accountID = string.Format("{0}", account.Id);
                return new CredentialDynamicParameterBrowseResult(true, accountID, name);
            }
            catch (System.Exception ex)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                UIManager.ShowErrorMessage(MsgResources.AnUnknownErrorOccuredPleaseCheckTheApplicationLogsForMoreInformation);
                return new CredentialDynamicParameterBrowseResult(false);
            }
        }

        public override BaseInMemoryCredentials CreateInMemoryCredentials(CredentialResolver resolver, Connection connection)
        {
            return new DashlaneInMemoryCredentials();
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialDashlaneResolver(credentialsConnection);
        }

        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            // Dynamic values apply only to Dashlane entries set to always prompt with the list.
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.Dashlane && connection.Credentials.DashlaneAlwaysPromptWithList;
        }

        public PasswordManagerAccess.Dashlane.Account SelectDashlaneEntry(PasswordManagerAccess.Dashlane.Vault vault)
        {
            return Kernel.UIService.SelectDashlaneEntry(vault);
        }        

        public override bool ShowMyAccountSettings()
        {
            return Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.Dashlane, Engine);
        }
    }
}
