using System.Security.Cryptography.X509Certificates;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The base a front end's certificate service derives from to take BusinessManager.CertificateService
    /// (ServiceInitializer sets it): the core's service with the second configuration version's lookups.
    /// DecryptData and the first version's FindCertificate and IsValidateCertificate are the core service's virtual members.
    /// </summary>
    public abstract class BusinessCertificateServiceBase : BusinessCertificateService
    {
        public abstract X509Certificate2 FindCertificate(CertificateSecurityProviderConfigurationV2 configuration);

        public abstract bool IsValidateCertificate(CertificateSecurityProviderConfigurationV2 configuration);
    }
}
