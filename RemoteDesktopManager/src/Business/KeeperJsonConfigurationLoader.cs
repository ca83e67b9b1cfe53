/*
 * Lets the Keeper SDK load and save its JSON configuration, which is kept encrypted in the option
 * extension. Both directions use the same constant key, so stored text is readable only through
 * this loader. Failures are logged at debug level and are not rethrown.
 */
using System;
using KeeperSecurity.Configuration;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class KeeperJsonConfigurationLoader : IJsonConfigurationLoader
    {
        private const string ENCRYPTION_KEY = "<ENCRYPTION_KEY_PLACEHOLDER>";

        public byte[] LoadJson()
        {
            try
            {
                // On any decryption failure the caller gets an empty array, not an exception.
                return Cryptography.Managed.DecryptWithPassword(
                    OptionManager.OptionExtension.KeeperJsonConfiguration,
                    ENCRYPTION_KEY);
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                return Array.Empty<byte>();
            }
        }

        public void StoreJson(byte[] json)
        {
            try
            {
                // If encryption fails, the stored option keeps its previous value.
                OptionManager.OptionExtension.KeeperJsonConfiguration = Cryptography.Managed.EncryptWithPasswordAsBase64String(
                    json,
                    ENCRYPTION_KEY);
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
            }
        }

    }
}
