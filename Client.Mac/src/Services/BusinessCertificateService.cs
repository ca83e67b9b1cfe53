using System.Security.Cryptography.X509Certificates;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Services
{
    // Summary:
    //     Service to manage certificate.
    public class BusinessCertificateService : IBusinessCertificateService
    {
        //
        // Summary:
        //     Decrypt encrypted data with the specified certificate.
        //
        // Parameters:
        //   data:
        //     The data to decrypt.
        //
        //   certificate:
        //     The certificate.
        public byte[] DecryptData(byte[] data, X509Certificate2 certificate)
        {
            // Thin wrapper; decryption rules and failures are those of the certificate service.
            return CertificateService.DecryptData(data, certificate);
        }

        public X509Certificate2 FindCertificate(CertificateSecurityProviderConfiguration configuration)
        {
            // Locates the certificate described by the security provider settings through the
            // certificate service.
            return CertificateService.FindCertificate(configuration);
        }

        //
        // Summary:
        //     Determines whether the certificate is validate.
        //
        // Parameters:
        //   configuration:
        //     The configuration.
        public bool IsValidateCertificate(CertificateSecurityProviderConfiguration configuration)
        {
            return CertificateService.IsValidateCertificate(configuration);
        }
    }
}
