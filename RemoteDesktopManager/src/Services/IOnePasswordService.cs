/*
 * Works with sessions from the PasswordManagerAccess library. Initialize opens a Session from
 * login details plus either a URL string or a web endpoint. Keychains are fetched by database
 * name, with an optional password, or from a credentials entry. An entry can be selected for a
 * credentials entry.
 */
using Daldevel.RemoteDesktopManager.Business;
using PasswordManagerAccess.OnePassword;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IOnePasswordService : IService
    {
        Session Initialize(string username, string password, string accountKey, string uuid, string url, OnePasswordLoginMethod loginMethod);

        Session Initialize(string username, string password, string accountKey, string uuid, OnePasswordWebEndpoint webEndpoint, OnePasswordLoginMethod loginMethod);

        OnePasswordManagement.Keychain GetKeyChain(string databaseName);

        OnePasswordManagement.Keychain GetKeyChain(string databaseName, string password);

        OnePasswordManagement.Keychain GetKeyChain(CredentialsConnection credentialsConnection);

        OnePasswordManagement.KeychainItem SelectOnePasswordEntry(CredentialsConnection credentialConnection);

        VaultInfo[] Vaults { get; }
    }
}
