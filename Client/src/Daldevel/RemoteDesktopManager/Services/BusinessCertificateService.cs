/*
 * Implements the business certificate operations by forwarding each call unchanged to
 * CertificateService, reached through the static import of Kernel, so results and exceptions come
 * straight from it. Both configuration types, plain and V2, have their own FindCertificate and
 * IsValidateCertificate overload, picked by the argument's declared type.
 */
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.Security.Cryptography.X509Certificates;

namespace Daldevel.RemoteDesktopManager.Services
{
    sealed internal class BusinessCertificateService : BusinessCertificateServiceBase
    {
        public override byte[] DecryptData(byte[] data, X509Certificate2 certificate)
        {
            return CertificateService.DecryptData(data, certificate);
        }

        public override X509Certificate2 FindCertificate(CertificateSecurityProviderConfiguration configuration)
        {
            return CertificateService.FindCertificate(configuration);
        }

        /// <summary>
        /// A V2 configuration goes to CertificateService's V2 overload; nothing converts between
        /// the two configuration types here.
        /// </summary>
        public override X509Certificate2 FindCertificate(CertificateSecurityProviderConfigurationV2 configuration)
        {
            return CertificateService.FindCertificate(configuration);
        }

        public override bool IsValidateCertificate(CertificateSecurityProviderConfiguration configuration)
        {
            return CertificateService.IsValidateCertificate(configuration);
        }

        public override bool IsValidateCertificate(CertificateSecurityProviderConfigurationV2 configuration)
        {
            return CertificateService.IsValidateCertificate(configuration);
        }
    }
}
