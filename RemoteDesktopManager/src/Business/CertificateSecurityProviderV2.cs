using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The second version of the certificate provider: a random 32-byte master key, kept in the
    /// configuration encrypted with the certificate's public key, encrypts each entry (bound to its
    /// ID). Only a user holding the certificate's private key can open the data source.
    /// </summary>
    public class CertificateSecurityProviderV2 : BaseSecurityProvider
    {
        public static string ProviderName => nameof(CertificateSecurityProviderV2);

        public CertificateSecurityProviderConfigurationV2 Configuration { get; set; } = new CertificateSecurityProviderConfigurationV2();

        public override string Description => UIResources.lblHelp_CertificateSecurityProvider;

        /// <summary>The decrypted master key; null until Initialize or the configuration set it.</summary>
        public byte[] Masterkey { get; set; }

        public override string Name => ProviderName;

        public override bool NeedConfiguration => true;

        public static byte[] DecryptKey(string encryptedKey, X509Certificate2 certificate)
        {
            using var rsa = certificate.GetRSAPrivateKey();
            return rsa?.Decrypt(Convert.FromBase64String(encryptedKey), RSAEncryptionPadding.OaepSHA256);
        }

        public static string EncryptKey(byte[] key, X509Certificate2 certificate)
        {
            using var rsa = certificate.GetRSAPublicKey();
            return Convert.ToBase64String(rsa.Encrypt(key, RSAEncryptionPadding.OaepSHA256));
        }

        /// <summary>The certificate of that thumbprint in the configured store; null when it is not there.</summary>
        public static X509Certificate2 FindCertificate(CertificateSecurityProviderConfigurationV2 configuration)
        {
            using var store = new X509Store(configuration.StoreName, configuration.StoreLocation);
            store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
            var found = store.Certificates.Find(X509FindType.FindByThumbprint, configuration.Thumbprint ?? string.Empty, false);
            return found.Count > 0 ? found[0] : null;
        }

        public override SecurityProviderConfigurationResult Configure(IConnectionDataSource dataSource)
        {
            return (BusinessManager.SecurityProviderService as BusinessSecurityProviderServiceBase)?.ConfigureCertificateProviderV2(this, dataSource);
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
        /// Reads the configuration and decrypts the master key with the certificate; false (after
        /// telling the user) when the certificate is not in the store.
        /// </summary>
        public override bool Initialize(IConnectionDataSource dataSource, string configuration)
        {
            if (string.IsNullOrEmpty(configuration))
            {
                return false;
            }

            this.Configuration = SerializationManager.LoadObjectFromString<CertificateSecurityProviderConfigurationV2>(configuration);
            var certificate = FindCertificate(this.Configuration);
            if (certificate == null)
            {
                BusinessManager.UIService.ShowErrorMessage(string.Format(MsgResources.UnableToFindCertificateThumbprint, this.Configuration.Thumbprint));
                return false;
            }

            this.Masterkey = DecryptKey(this.Configuration.EncryptedKey, certificate);
            return this.Masterkey != null;
        }

        /// <summary>Right after configuring, the master key is already set.</summary>
        public override bool Initialize(IConnectionDataSource dataSource, SecurityProviderConfigurationResult configurationResult)
        {
            return this.Masterkey != null || base.Initialize(dataSource, configurationResult);
        }
    }
}
