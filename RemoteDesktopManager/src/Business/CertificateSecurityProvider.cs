/*
 * Encrypts and decrypts connection data with a symmetric key that an X.509 certificate protects.
 * Initialize rebuilds the key from the configured Hash: it Base64-decodes the Hash, unwraps it
 * with EncryptionService and the thumbprint, and decrypts it with the certificate. The key is kept
 * as a SecureString and cached per thumbprint. Encrypt and Decrypt then use that key together with
 * the lowercased connection ID. EncryptHash produces the wrapped form that DecryptHash and
 * DecryptKeyFromConfig undo, so all three must apply their steps in matching order.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CertificateSecurityProvider : BaseSecurityProvider
    {
        public static string ProviderName => UIResources.ProviderOptionProtectionTypeCertificat;

        /// <summary>
        /// Starts with an empty configuration so the second Initialize overload can read
        /// Configuration.Thumbprint without a null check.
        /// </summary>
        public CertificateSecurityProvider()
        {
            Configuration = new CertificateSecurityProviderConfiguration();
        }

        public CertificateSecurityProviderConfiguration Configuration { get; set; }

        public override string Description => UIResources.lblHelp_CertificateSecurityProvider;

        public override string Name => CertificateSecurityProvider.ProviderName;

        public override bool NeedConfiguration => true;

        /// <summary>
        /// Holds the Base64 text of the key bytes recovered from the certificate; Initialize must
        /// set it before Encrypt or Decrypt read it through FromSecureString.
        /// </summary>
        public SecureString SecureKey { get; set; }

        public static string EncryptHash(byte[] hash, X509Certificate2 certificate)
        {
            // Encrypts with the certificate's RSA public key using OAEP padding (the true
            // argument); the cast throws when the key is not an RSACryptoServiceProvider.
            var encryptedHash = ((RSACryptoServiceProvider)certificate.PublicKey.Key).Encrypt(hash, true);

            // Wraps the RSA output again with the salt and thumbprint, so unwrapping needs the
            // same thumbprint.
            encryptedHash = BusinessManager.EncryptionService.EncryptWithSalt(encryptedHash, GetSalt(), certificate.Thumbprint);
            return Convert.ToBase64String(encryptedHash);
        }

        /// <summary>
        /// Reverses EncryptHash with the certificate's private key; null when the certificate can't
        /// read it back.
        /// </summary>
        public static byte[] DecryptHash(string hash, X509Certificate2 certificate)
        {
            // Only CryptographicException is caught; a value that is not valid Base64 still throws
            // FormatException.
            try
            {
                var encryptedHash = BusinessManager.EncryptionService.DecryptWithSalt(Convert.FromBase64String(hash), GetSalt(), certificate.Thumbprint);
                return BusinessManager.CertificateService.DecryptData(encryptedHash, certificate);
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        public static X509Certificate2 FindCertificate(CertificateSecurityProviderConfiguration configuration)
        {
            return BusinessManager.CertificateService.FindCertificate(configuration);
        }

        public override SecurityProviderConfigurationResult Configure(IConnectionDataSource dataSource)
        {
            return BusinessManager.SecurityProviderService.ConfigureCertificateProvider(this, dataSource);
        }

        public override string Decrypt(IConnectionDataSource dataSource, Guid connectionID, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            if (this.IsDecrypted(value))
            {
                return value;
            }

            try
            {
                // The connection ID is lowercased exactly as in Encrypt so both sides match; any
                // failure, not only a cryptographic one, returns the input unchanged.
                return BusinessManager.EncryptionService.DecryptWithSalt(value, this.SecureKey.FromSecureString(), connectionID.ToString().ToLower());
            } catch
            {
                return value;
            }
        }

        public override string Encrypt(IConnectionDataSource dataSource, Connection connection)
        {
            // The whole connection object is serialized and encrypted, then Base64-encoded so it
            // can be stored as text.
            var bytes = SerializationManager.SaveObjectToBytes(connection);
            return Convert.ToBase64String(BusinessManager.EncryptionService.EncryptWithSalt(bytes, SecureKey.FromSecureString(), connection.ID.ToString().ToLower()));
        }

        public override bool Initialize(IConnectionDataSource dataSource, string configuration)
        {
            if (string.IsNullOrEmpty(configuration))
            {
                return false;
            }

            var config = SerializationManager.LoadObjectFromString<CertificateSecurityProviderConfiguration>(configuration, false);

            // On success the configuration is kept and the key comes from the thumbprint cache
            // when present; otherwise it is recovered from the certificate and cached. Exceptions
            // from DecryptKeyFromConfig are not caught here.
            if (BusinessManager.CertificateService.IsValidateCertificate(config))
            {
                Configuration = config;

                if (this.GetKeyFromMemory(out SecureString secureKey))
                {
                    this.SecureKey = secureKey;
                } else
                {
                    var certificate = CertificateSecurityProvider.FindCertificate(config);
                    // Example: a Hash that decrypts to 32 key bytes becomes a 44-character Base64
                    // string, which is the key text Encrypt and Decrypt use.
                    this.SecureKey = Convert.ToBase64String(DecryptKeyFromConfig(this.Configuration.Hash, certificate)).ToSecureString();
                    this.SetKeyInMemory(this.SecureKey, Configuration.Thumbprint);
                }
                
                return true;
            }

            BusinessManager.UIService.ShowErrorMessage(string.Format(MsgResources.UnableToFindCertificateThumbprint, config.Thumbprint));
            return false;
        }

        public override bool Initialize(IConnectionDataSource dataSource, SecurityProviderConfigurationResult configurationResult)
        {
            // Only checks that a thumbprint is set; this overload does not load SecureKey.
            return !string.IsNullOrEmpty(this.Configuration.Thumbprint);
        }

        private static string GetSalt()
        {
            return "SALT_PLACEHOLDER";
        }

        private byte[] DecryptKeyFromConfig(string value, X509Certificate2 certificate)
        {
            var hash = Convert.FromBase64String(value);

            hash = BusinessManager.EncryptionService.DecryptWithSalt(hash, GetSalt(), certificate.Thumbprint);
            return BusinessManager.CertificateService.DecryptData(hash, certificate);
        }

        /// <summary>
        /// Per-instance cache of recovered keys, keyed by certificate thumbprint, lasting as long
        /// as this provider object.
        /// </summary>
        private readonly Dictionary<string, SecureString> SecureKeys = new Dictionary<string, SecureString>();

        private void SetKeyInMemory(SecureString secureKey, string thumbprint)
        {
            // Dictionary.Add throws on an existing thumbprint; Initialize calls this only after
            // GetKeyFromMemory found no entry for the same thumbprint.
            this.SecureKeys.Add(thumbprint, secureKey);
        }

        private bool GetKeyFromMemory(out SecureString secureKey)
        {
            if (this.SecureKeys.TryGetValue(this.Configuration.Thumbprint, out var tmpKey))
            {
                secureKey = tmpKey;
                return true;
            }

            secureKey = null;
            return false;
        }
    }
}
