/*
 * Describes the BeyondTrust Password Safe credential type: it supplies the resolver and in-memory
 * credential objects and lets a user pick a managed account from a list. BrowseDynamicValue takes
 * login data either from My Account settings or from the entry, can replace the password with a
 * prompted one, opens the account picker through a console reader, and then asks that reader for a
 * request ID. The chosen value is stored as the request ID and the account ID joined by a pipe.
 */
using Daldevel.Drawing;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class BeyondTrustPasswordSafeCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public override BaseInMemoryCredentials CreateInMemoryCredentials(CredentialResolver resolver, Connection connection)
        {
            return new BeyondTrustPasswordSafeInMemoryCredentials();
        }

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialBeyondTrustPasswordsafeResolver(credentialsConnection);
        }

        /// <summary>
        /// Every early exit returns a failed result: an unlicensed product, a declined My Account
        /// dialog, in-memory fields that cannot be set up, an empty prompted password, a cancelled
        /// or empty selection, or a missing request ID.
        /// </summary>
        public override CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credentials, string credentialDynamicValue, string credentialDynamicDescription)
        {
            CredentialsConnection credentialSettings = credentials.Credentials;

            // The license check runs before any dialog, so an unlicensed user is never prompted;
            // the failure is logged against the credential entry.
            if (!RegistrationManager.IsLicensed(ProductLicense.ProductTypes.Password, true, null))
            {
                LogManager.LogInvalidLicense(credentials, ProductLicense.ProductTypes.Password);
                return new CredentialDynamicParameterBrowseResult(false);
            }

            string username;
            string domain;
            string password;

            // My Account settings are used only when the entry asks for them and policy does not
            // disable them; otherwise the entry's own fields are read.
            if (credentialSettings.BeyondTrustPasswordSafeUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                DataSourceUserSettings userSettings = MyAccountSettingsManager.GetUserSettings(Engine.Context.UserSettings.BeyondTrustPasswordSafeSaveLocation, Engine);

                // An empty stored username opens the My Account settings dialog, and a false
                // return from that dialog ends the browse.
                if (string.IsNullOrEmpty(userSettings.BeyondTrustPasswordSafeUsername) && !UIService.ShowMyAccountSettings(MyAccountSettingsType.BeyondTrustPasswordSafe, Engine))
                {
                    return new CredentialDynamicParameterBrowseResult(false);
                }

                username = userSettings.BeyondTrustPasswordSafeUsername;
                domain = userSettings.BeyondTrustPasswordSafeDomain;
                password = userSettings.BeyondTrustPasswordSafePassword;

                // When the password is kept in memory, the fields are first set up for this entry,
                // and the stored password is then replaced by the in-memory field with the key
                // shown.
                if (userSettings.BeyondTrustPasswordSafeKeepPasswordInMemory)
                {
                    if (!InMemoryFieldManager.SetupInMemoryFields(credentials, null))
                        return new CredentialDynamicParameterBrowseResult(false);

                    password = InMemoryFieldManager.GetInMemoryFieldValue("6DD17193-A122-43C3-A5A8-69962B3893BE");
                }
            }
            else
            {
                username = credentialSettings.BeyondTrustPasswordSafeUsername;
                domain = credentialSettings.BeyondTrustPasswordSafeDomain;
                password = credentialSettings.BeyondTrustPasswordSafePassword;
            }

            // Always-ask replaces whichever password was picked above, from either source, and an
            // empty answer aborts.
            if (credentials.Credentials.BeyondTrustPasswordSafeAlwaysAskPassword)
            {
                password = UIService.ShowLoginPassword(BusinessResources.CredentialResolverConnectionType_BeyondTrustPasswordSafe, null, null, null, true);
                if (string.IsNullOrEmpty(password))
                    return new CredentialDynamicParameterBrowseResult(false);
            }

            BeyondTrustPasswordSafeConsoleReader reader = new BeyondTrustPasswordSafeConsoleReader(new BeyondTrustPasswordSafeConsoleAPICredential()
            {
                Host = credentialSettings.BeyondTrustPasswordSafeHost,
                Username = username,
                Domain = domain,
                Password = password,
                ApplicationAPIKey = credentialSettings.BeyondTrustPasswordSafeApplicationAPIKey
            });

            var pwsrResult = UIService.SelectBeyondTrustSafePassword(reader);

            if (pwsrResult.Canceled)
                return new CredentialDynamicParameterBrowseResult(false);

            BeyondTrustPasswordSafeConsoleAccount entry = pwsrResult.Account;

            if (entry == null)
                return new CredentialDynamicParameterBrowseResult(false);

            // The request ID is fetched only after an account is selected, and it is stored on the
            // account before the result is built.
            entry.RequestId = reader.GetRequestID(entry);
            if (string.IsNullOrEmpty(entry.RequestId))
                return new CredentialDynamicParameterBrowseResult(false);

            // Example: request ID 42 and account ID 7 give the value 42|7, with the system name
            // and account name joined by a slash as the description.
            return new CredentialDynamicParameterBrowseResult(true, entry.RequestId + "|" + entry.AccountID, entry.SystemName + "/" + entry.Account);
        }

        public BeyondTrustPasswordSafeCredentialResolverConnectionTypeDescriptor()
            : base(BusinessResources.CredentialResolverConnectionType_BeyondTrustPasswordSafe,
                   CredentialResolverConnectionType.BeyondTrustPasswordsafe,
                   SvgNames.BeyondTrustPasswordSafe)
        {

        }

        public override CredentialCategory Category => CredentialCategory.Entry;

        /// <summary>
        /// A dynamic value is offered only for entries of this credential type that have the
        /// always-prompt-with-list option set.
        /// </summary>
        public override bool SupportCredentialDynamicValue(Connection connection)
        {
            return connection.Credentials.CredentialType == CredentialResolverConnectionType.BeyondTrustPasswordsafe
                   && connection.Credentials.BeyondTrustPasswordSafeAlwaysPromptWithList;
        }

    }
}
