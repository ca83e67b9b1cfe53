/*
 * Gives the business layer access to keychain storage by passing every load and save call, with
 * its arguments unchanged, to KeychainManager and returning its result.
 */
using System.Security;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    //
    // Summary:
    //     Service to manage the KeyChain or key storage space
    class BusinessKeychainService : IBusinessKeychainService
    {
        public byte[] LoadByteArrayFromKeychain(string serviceName, string accountName)
        {
            return KeychainManager.LoadByteArrayFromKeychain(serviceName, accountName);
        }


        /// <summary>
        /// When machineName is omitted it goes on as null, and T is forwarded so KeychainManager
        /// decides how the stored value becomes a T.
        /// </summary>
        public T LoadObjectFromEncryptedKeychainPassword<T>(string serviceName, string accountName, string machineName = null)
        {
            return KeychainManager.LoadObjectFromEncryptedKeychainPassword<T>(serviceName, accountName, machineName);
        }

        public bool SaveByteArrayToKeychain(string serviceName, string accountName, byte[] bytes)
        {
            return KeychainManager.SaveByteArrayToKeychain(serviceName, accountName, bytes);
        }

        /// <summary>
        /// The salt and the bool result pass through untouched.
        /// </summary>
        public bool SaveObjectToEncryptedKeychainPassword(string serviceName, string accountName, object value, string salt)
        {
            return KeychainManager.SaveObjectToEncryptedKeychainPassword(serviceName, accountName, value, salt);
        }
    }
}
