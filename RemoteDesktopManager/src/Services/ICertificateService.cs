/*
 * Certificate service that finds an X509 certificate from either configuration version, checks
 * whether such a configuration is valid, and decrypts bytes with a given certificate.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    using System.Security.Cryptography.X509Certificates;
    using Business;

    public interface ICertificateService : IService
    {
        byte[] DecryptData(byte[] data, X509Certificate2 certificate);

        X509Certificate2 FindCertificate(CertificateSecurityProviderConfiguration configuration);

        X509Certificate2 FindCertificate(CertificateSecurityProviderConfigurationV2 configuration);

        bool IsValidateCertificate(CertificateSecurityProviderConfiguration configuration);
        bool IsValidateCertificate(CertificateSecurityProviderConfigurationV2 configuration);
    }
}
