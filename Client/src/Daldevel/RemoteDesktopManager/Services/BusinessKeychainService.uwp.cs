/*
 * Adapts the static KeychainManager to the business layer's IBusinessKeychainService, so business
 * code reaches the keychain through the interface. Each method forwards its arguments unchanged
 * and returns KeychainManager's result as it is. This includes the optional machineName and the
 * salt used by the encrypted-password variants.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    internal class BusinessKeychainService : Daldevel.RemoteDesktopManager.Business.IBusinessKeychainService
    {
        public bool DeleteObjectFromKeychain(string serviceName, string accountName)
        {
            return KeychainManager.DeleteObjectFromKeychain(serviceName, accountName);
        }

        public byte[] LoadByteArrayFromKeychain(string serviceName, string accountName)
        {
            return KeychainManager.LoadByteArrayFromKeychain(serviceName, accountName);
        }

        public T LoadObjectFromEncryptedKeychainPassword<T>(string serviceName, string accountName, string machineName = null)
        {
            return KeychainManager.LoadObjectFromEncryptedKeychainPassword<T>(serviceName, accountName, machineName);
        }

        public bool SaveByteArrayToKeychain(string serviceName, string accountName, byte[] bytes)
        {
            return KeychainManager.SaveByteArrayToKeychain(serviceName, accountName, bytes);
        }

        public bool SaveObjectToEncryptedKeychainPassword(string serviceName, string accountName, object value, string salt)
        {
            return KeychainManager.SaveObjectToEncryptedKeychainPassword(serviceName, accountName, value, salt);
        }
    }
}
