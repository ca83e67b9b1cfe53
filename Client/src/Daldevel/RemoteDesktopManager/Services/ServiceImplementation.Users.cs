/*
 * Adapts abstract business-layer service bases to the client's static managers. Each override
 * forwards a single call or property read and adds no logic or caching. ServiceInitializer creates
 * these instances and sets them on BusinessManager, so business code gets the application name,
 * policy, temp directory, installation paths, add-on descriptors and certificate operations
 * through these classes. Values are read on every access, so they follow later changes in the
 * managers.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    internal sealed class BusinessAddOnService : BusinessAddOnServiceBase {
        /// <summary>
        /// Looks up the AddOn connection type by its sub-type and casts the result with as, so a
        /// result that is not an IAddOnDescriptor comes back as null.
        /// </summary>
        public override global::RemoteDesktopManager.AddOn.IAddOnDescriptor Find(string subConnectionType) => ConnectionTypeManager.Find(ConnectionType.AddOn, subConnectionType) as global::RemoteDesktopManager.AddOn.IAddOnDescriptor;
    }

    internal sealed class BusinessApplicationService : BusinessApplicationServiceBase
    {
        public override string ApplicationName => ApplicationManager.ApplicationName;

        /// <summary>
        /// Both registry paths come from the application descriptor rather than from
        /// ApplicationManager directly.
        /// </summary>
        public override string RegistryApplicationPath => ApplicationManager.Descriptor.RegistryApplicationPath;

        public override string RegistryPolicyPath => ApplicationManager.Descriptor.RegistryPolicyPath;

        /// <summary>
        /// Reports the system's AllowInternetAccess setting as it stands and does not probe the
        /// network.
        /// </summary>
        public override bool IsInternetConnected => Kernel.SystemService.AllowInternetAccess;

        public override PolicyInformation Policy => PolicyManager.Policy;

        public override string TempDirectory => FileManager.TempDirectory;

        public override string[] GetInstallationPaths(InstallationPathInfo installationPathInfo, bool fullPath, bool withDefault) => InstallationPathManager.GetPaths(installationPathInfo, fullPath, withDefault);
    }

    internal sealed class BusinessCertificateService : BusinessCertificateServiceBase
    {
        /// <summary>
        /// Each certificate member delegates to Kernel.CertificateService. The overloads for the
        /// two configuration types are chosen at compile time from the argument type.
        /// </summary>
        public override byte[] DecryptData(byte[] data, System.Security.Cryptography.X509Certificates.X509Certificate2 certificate) => Daldevel.RemoteDesktopManager.Kernel.CertificateService.DecryptData(data, certificate);

        public override System.Security.Cryptography.X509Certificates.X509Certificate2 FindCertificate(CertificateSecurityProviderConfiguration configuration) => Daldevel.RemoteDesktopManager.Kernel.CertificateService.FindCertificate(configuration);

        public override System.Security.Cryptography.X509Certificates.X509Certificate2 FindCertificate(CertificateSecurityProviderConfigurationV2 configuration) => Daldevel.RemoteDesktopManager.Kernel.CertificateService.FindCertificate(configuration);

        public override bool IsValidateCertificate(CertificateSecurityProviderConfiguration configuration) => Daldevel.RemoteDesktopManager.Kernel.CertificateService.IsValidateCertificate(configuration);

        public override bool IsValidateCertificate(CertificateSecurityProviderConfigurationV2 configuration) => Daldevel.RemoteDesktopManager.Kernel.CertificateService.IsValidateCertificate(configuration);
    }
}
