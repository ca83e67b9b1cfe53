using System;
using System.IO;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Protects the data source with a key file: the configuration holds the master key encrypted
    /// with the file's key, and each user points the data source at a copy of the file (the
    /// client configuration).
    /// </summary>
    public class KeyfileSecurityProvider : BaseSecurityProvider
    {
        private const int KEY_SIZE = 32;

        public static string ProviderName => nameof(KeyfileSecurityProvider);

        public KeyfileSecurityProviderConfiguration Configuration { get; set; } = new KeyfileSecurityProviderConfiguration();

        public override string Description => UIResources.lblHelp_KeyfileSecurityProvider;

        /// <summary>The opened master key; null until a key file opened it.</summary>
        public byte[] Masterkey { get; private set; }

        public override string Name => ProviderName;

        public override bool NeedConfiguration => true;

        /// <summary>A new master key, encrypted with a new client key: the configuration and the key file's bytes.</summary>
        public static (KeyfileSecurityProviderConfiguration configuration, byte[] clientKey) GenerateConfiguration()
        {
            var clientKey = Managed.GenerateKey(KEY_SIZE);
            var masterkey = Managed.GenerateKey(KEY_SIZE);
            var configuration = new KeyfileSecurityProviderConfiguration { EncryptedMasterkey = Convert.ToBase64String(Managed.Encrypt(masterkey, clientKey)) };
            return (configuration, clientKey);
        }

        public override SecurityProviderConfigurationResult Configure(IConnectionDataSource dataSource)
        {
            return (BusinessManager.SecurityProviderService as BusinessSecurityProviderServiceBase)?.ConfigureKeyfileSecurityProvider(this, dataSource);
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
        /// Opens the master key with the key file at path and keeps it; throws when the file is
        /// missing or holds another key.
        /// </summary>
        public byte[] GetMasterkey(string path)
        {
            this.Masterkey = Managed.Decrypt(Convert.FromBase64String(this.Configuration.EncryptedMasterkey), File.ReadAllBytes(path));
            return this.Masterkey;
        }

        /// <summary>
        /// Opens the master key with the key file the data source's client configuration names; when
        /// that fails the user is asked for the key file.
        /// </summary>
        public override bool Initialize(IConnectionDataSource dataSource, string configuration)
        {
            this.Masterkey = null;
            if (string.IsNullOrEmpty(configuration))
            {
                return false;
            }

            this.Configuration = SerializationManager.LoadObjectFromString<KeyfileSecurityProviderConfiguration>(configuration);
            if (!string.IsNullOrEmpty(dataSource.SecurityProviderClientConfiguration))
            {
                var clientConfiguration = SerializationManager.LoadObjectFromString<KeyfileSecurityProviderClientConfiguration>(dataSource.SecurityProviderClientConfiguration);
                try
                {
                    return this.GetMasterkey(clientConfiguration.FilePath) != null;
                }
                catch (Exception)
                {
                    // The saved key file is gone or no longer matches: the user picks one below.
                }
            }

            return (BusinessManager.SecurityProviderService as BusinessSecurityProviderServiceBase)?.ConfigureClientKeyfileSecurityProvider(this, dataSource) == true;
        }

        /// <summary>Right after configuring, the key file just written opens the new master key.</summary>
        public override bool Initialize(IConnectionDataSource dataSource, SecurityProviderConfigurationResult configurationResult)
        {
            if (configurationResult is KeyfileSecurityProviderConfigurationResult result && !string.IsNullOrEmpty(result.Configuration))
            {
                this.Configuration = SerializationManager.LoadObjectFromString<KeyfileSecurityProviderConfiguration>(result.Configuration);
                return this.GetMasterkey(result.FilePath) != null;
            }

            return base.Initialize(dataSource, configurationResult);
        }
    }
}
