using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

// The Linux edition of the macOS program's KeychainService (024's, over Security.framework), under the same name, as
// the Linux start registers it.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The user's desktop keyring (LinuxCredentialManager, through libsecret): a value is kept as the password of
    /// the account's schema under the service's key, its bytes as Base64 text.
    /// </summary>
    public class KeychainService : IKeychainService
    {
        public string ServiceName => "KeychainService";

        /// <summary>
        /// The item's data; null when the keyring has no such item or can't be reached.
        /// </summary>
        public byte[] LoadByteArrayFromKeychain(string serviceName, string accountName)
        {
            if (!LinuxCredentialManager.TryGetPassword(accountName, serviceName, out var password))
            {
                return null;
            }

            using (password)
            {
                return Convert.FromBase64String(new System.Net.NetworkCredential(string.Empty, password).Password);
            }
        }

        /// <summary>
        /// As the macOS edition: the tree shows no scheme for these objects (D6).
        /// </summary>
        public T LoadObjectFromEncryptedKeychainPassword<T>(string serviceName, string accountName, string machineName = null) => throw new NotSupportedException();

        /// <summary>
        /// False when the keyring can't be reached.
        /// </summary>
        public bool SaveByteArrayToKeychain(string serviceName, string accountName, byte[] bytes)
        {
            using var password = new System.Net.NetworkCredential(string.Empty, Convert.ToBase64String(bytes ?? [])).SecurePassword;
            return LinuxCredentialManager.TryStorePassword(accountName, serviceName, password);
        }

        /// <summary>
        /// See LoadObjectFromEncryptedKeychainPassword (D6).
        /// </summary>
        public bool SaveObjectToEncryptedKeychainPassword(string serviceName, string accountName, object value, string salt) => throw new NotSupportedException();
    }
}
