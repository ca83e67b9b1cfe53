using System;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The third version of the shared passphrase provider: the passphrase opens the master key of
    /// the configuration, which encrypts each entry. The opened key is saved on this machine (under
    /// the configuration's ProviderID) so the passphrase is asked once.
    /// </summary>
    public class SharedPasswordSecurityProviderV3 : BaseSecurityProvider
    {
        public static string ProviderName => nameof(SharedPasswordSecurityProviderV3);

        public override string Description => UIResources.lblHelp_SharedPasswordSecurityProvider;

        /// <summary>The opened master key; null until a passphrase or the saved key opened it.</summary>
        public byte[] Masterkey { get; private set; }

        public override string Name => ProviderName;

        public override bool NeedConfiguration => true;

        /// <summary>The key SaveKeyData kept for that provider; null when none was saved.</summary>
        public static byte[] LoadKeyData(Guid providerID)
        {
            var key = Kernel.KeychainService.LoadByteArrayFromKeychain(providerID.ToString(), Kernel.ApplicationService.ApplicationName);
            return key == null || key.Length == 0 ? null : key;
        }

        public static bool SaveKeyData(IConnectionDataSource dataSource, byte[] masterkey, Guid providerID)
        {
            return Kernel.KeychainService.SaveByteArrayToKeychain(providerID.ToString(), Kernel.ApplicationService.ApplicationName, masterkey);
        }

        public override SecurityProviderConfigurationResult Configure(IConnectionDataSource dataSource)
        {
            return (BusinessManager.SecurityProviderService as BusinessSecurityProviderServiceBase)?.ConfigureSharedPasswordProviderV3(this, dataSource);
        }

        public override string Decrypt(IConnectionDataSource dataSource, Guid connectionID, string value)
        {
            if (string.IsNullOrEmpty(value) || IsDecrypted(value))
            {
                return value;
            }

            return MasterkeyCipher.Decrypt(this.Masterkey, connectionID, value);
        }

        public override string Encrypt(IConnectionDataSource dataSource, Connection connection)
        {
            return MasterkeyCipher.Encrypt(this.Masterkey, connection);
        }

        /// <summary>
        /// Uses the key saved on this machine when it opens the configuration's master key, else asks
        /// for the passphrase.
        /// </summary>
        public override bool Initialize(IConnectionDataSource dataSource, string configuration)
        {
            this.Masterkey = null;
            if (string.IsNullOrEmpty(configuration))
            {
                return false;
            }

            var config = SerializationManager.LoadObjectFromString<SharedPasswordSecurityProviderConfigurationV3>(configuration);
            var savedKey = LoadKeyData(config.ProviderID);
            if (savedKey != null)
            {
                this.Masterkey = savedKey;
                return true;
            }

            return (BusinessManager.SecurityProviderService as BusinessSecurityProviderServiceBase)?.ConfigureClientSharedPasswordProviderV3(this, dataSource, config, true) == true;
        }

        /// <summary>Right after configuring, the passphrase typed opens the new master key.</summary>
        public override bool Initialize(IConnectionDataSource dataSource, SecurityProviderConfigurationResult configurationResult)
        {
            if (configurationResult is SharedPasswordSecurityProviderConfigurationResultV3 result && !string.IsNullOrEmpty(result.Configuration))
            {
                var config = SerializationManager.LoadObjectFromString<SharedPasswordSecurityProviderConfigurationV3>(result.Configuration);
                return this.ValidatePassphrase(config, result.Passphrase);
            }

            return base.Initialize(dataSource, configurationResult);
        }

        /// <summary>True, with Masterkey set, when the passphrase opens the configuration's master key.</summary>
        public bool ValidatePassphrase(SharedPasswordSecurityProviderConfigurationV3 config, string passphrase)
        {
            try
            {
                this.Masterkey = Managed.Decrypt(Convert.FromBase64String(config.EncryptedMasterkey), config.DeriveKey(passphrase));
                return true;
            }
            catch (Exception)
            {
                this.Masterkey = null;
                return false;
            }
        }
    }
}
