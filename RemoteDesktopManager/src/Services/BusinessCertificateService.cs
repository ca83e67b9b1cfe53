using System.Security.Cryptography.X509Certificates;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's certificate store access, reached through BusinessManager.CertificateService:
    /// the front end's certificate service does the work.
    /// </summary>
    public class BusinessCertificateService : IBusinessCertificateService
    {
        public virtual byte[] DecryptData(byte[] data, X509Certificate2 certificate) => Kernel.CertificateService.DecryptData(data, certificate);

        public virtual X509Certificate2 FindCertificate(CertificateSecurityProviderConfiguration configuration) => Kernel.CertificateService.FindCertificate(configuration);

        public virtual bool IsValidateCertificate(CertificateSecurityProviderConfiguration configuration) => Kernel.CertificateService.IsValidateCertificate(configuration);
    }
}
