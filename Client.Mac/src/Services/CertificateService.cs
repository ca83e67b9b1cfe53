using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The certificates the security provider uses: found by thumbprint in the store its configuration names (on
    /// macOS the system's certificate store reads the keychain), and data decrypted with the certificate's private
    /// key as CertificateSecurityProvider.EncryptHash encrypted it (RSA, OAEP padding).
    /// </summary>
    public class CertificateService : ICertificateService
    {
        public string ServiceName => "CertificateService";

        public byte[] DecryptData(byte[] data, X509Certificate2 certificate)
        {
            using var key = certificate.GetRSAPrivateKey() ?? throw new CryptographicException("The certificate has no private key.");
            return key.Decrypt(data, RSAEncryptionPadding.OaepSHA1);
        }

        public X509Certificate2 FindCertificate(CertificateSecurityProviderConfiguration configuration)
            => Find(configuration.StoreName, configuration.StoreLocation, configuration.Thumbprint);

        public X509Certificate2 FindCertificate(CertificateSecurityProviderConfigurationV2 configuration)
            => Find(configuration.StoreName, configuration.StoreLocation, configuration.Thumbprint);

        public bool IsValidateCertificate(CertificateSecurityProviderConfiguration configuration) => IsValid(FindCertificate(configuration));

        public bool IsValidateCertificate(CertificateSecurityProviderConfigurationV2 configuration) => IsValid(FindCertificate(configuration));

        /// <summary>
        /// Found, and within its validity dates.
        /// </summary>
        private static bool IsValid(X509Certificate2 certificate)
            => certificate != null && certificate.NotBefore <= DateTime.Now && DateTime.Now <= certificate.NotAfter;

        private static X509Certificate2 Find(StoreName storeName, StoreLocation storeLocation, string thumbprint)
        {
            if (string.IsNullOrEmpty(thumbprint))
            {
                return null;
            }

            using var store = new X509Store(storeName, storeLocation);
            store.Open(OpenFlags.ReadOnly);
            return store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false).OfType<X509Certificate2>().FirstOrDefault();
        }
    }
}
