using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using OnePasswordManagement;
using PasswordManagerAccess.OnePassword;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// 1Password: a local keychain folder opened with its master password (OnePasswordManagement), and the web
    /// account's session and vaults (PasswordManagerAccess), signed in to the address the entry names or the
    /// region's server. A refused sign-in gives no session, which the resolver shows.
    /// </summary>
    public class OnePasswordService : IOnePasswordService
    {
        public string ServiceName => "OnePasswordService";

        /// <summary>
        /// The vaults of the last signed-in session.
        /// </summary>
        public VaultInfo[] Vaults { get; private set; } = [];

        public PasswordManagerAccess.OnePassword.Session Initialize(string username, string password, string accountKey, string uuid, string url, OnePasswordLoginMethod loginMethod)
        {
            Vaults = [];
            try
            {
                var session = PasswordManagerAccess.OnePassword.Client.LogIn(username, password, accountKey, uuid, url);
                Vaults = PasswordManagerAccess.OnePassword.Client.ListAllVaults(session);
                return session;
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                return null;
            }
        }

        public PasswordManagerAccess.OnePassword.Session Initialize(string username, string password, string accountKey, string uuid, OnePasswordWebEndpoint webEndpoint, OnePasswordLoginMethod loginMethod)
        {
            var domain = webEndpoint switch
            {
                OnePasswordWebEndpoint.Canada => "my.1password.ca",
                OnePasswordWebEndpoint.Europe => "my.1password.eu",
                _ => "my.1password.com",
            };
            return Initialize(username, password, accountKey, uuid, domain, loginMethod);
        }

        /// <summary>
        /// The keychain opened with the password asked for; null when the prompt is cancelled.
        /// </summary>
        public Keychain GetKeyChain(string databaseName)
        {
            var password = AskPassword();
            return password == null ? null : GetKeyChain(databaseName, password);
        }

        /// <summary>
        /// The keychain; null, once the error is shown, when it can't be opened (no keychain folder, wrong password).
        /// </summary>
        public Keychain GetKeyChain(string databaseName, string password)
        {
            try
            {
                return new Keychain(databaseName, password);
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                Kernel.UIService.ShowErrorMessage(MsgResources.UnableToOpenOnePasswordDataFolder);
                return null;
            }
        }

        /// <summary>
        /// The entry's keychain, with its saved password unless it asks for it each time (null when that prompt is
        /// cancelled). The keychain's errors reach the caller (the resolver shows them).
        /// </summary>
        public Keychain GetKeyChain(CredentialsConnection credentialsConnection)
        {
            var password = credentialsConnection.OnePasswordAlwaysPromptForPassword || string.IsNullOrEmpty(credentialsConnection.OnePasswordDatabasePassword)
                ? AskPassword()
                : credentialsConnection.OnePasswordDatabasePassword;
            return password == null ? null : new Keychain(credentialsConnection.OnePasswordDatabase, password);
        }

        /// <summary>
        /// The item picked from the entry's keychain; null when it can't be opened or the pick is cancelled.
        /// </summary>
        public KeychainItem SelectOnePasswordEntry(CredentialsConnection credentialConnection)
        {
            var keychain = credentialConnection.OnePasswordAlwaysPromptForPassword || string.IsNullOrEmpty(credentialConnection.OnePasswordDatabasePassword)
                ? GetKeyChain(credentialConnection.OnePasswordDatabase)
                : GetKeyChain(credentialConnection.OnePasswordDatabase, credentialConnection.OnePasswordDatabasePassword);
            var result = keychain == null ? null : Kernel.UIService.ShowSelectOnePasswordEntry(credentialConnection.OnePasswordDatabase, keychain);
            return result == null || result.Canceled || !keychain.TryGetItem(result.UuId, out var item) ? null : item;
        }

        private static string AskPassword()
        {
            var password = Kernel.UIService.ShowLoginPassword(UIResources.gbOnePasswordPassword, ImageResources.GetSvgLargeImage(SvgNames.OnePassword));
            return string.IsNullOrEmpty(password) ? null : password;
        }
    }
}
