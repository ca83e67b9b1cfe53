/*
 * Answers the business layer's application queries by reading front-end managers on every access:
 * name and registry paths from ApplicationManager, policy from PolicyManager, temp directory from
 * FileManager and installation paths from InstallationPathManager; nothing is cached here.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    sealed internal class BusinessApplicationService : BusinessApplicationServiceBase
    {
        public override string ApplicationName
        {
            get { return ApplicationManager.ApplicationName; }
        }

        public override string RegistryApplicationPath
        {
            get { return ApplicationManager.Descriptor.RegistryApplicationPath; }
        }

        public override string RegistryPolicyPath
        {
            get { return ApplicationManager.Descriptor.RegistryPolicyPath; }
        }

        public override bool IsInternetConnected
        {
            // Reports the AllowInternetAccess setting of Kernel.SystemService; no separate
            // connectivity test runs here.
            get { return Kernel.SystemService.AllowInternetAccess; }
        }

        public override PolicyInformation Policy
        {
            get { return PolicyManager.Policy; }
        }

        public override string TempDirectory
        {
            get { return FileManager.TempDirectory; }
        }

        public override string[] GetInstallationPaths(InstallationPathInfo installationPathInfo, bool fullPath, bool withDefault)
        {
            // Passes EngineCurrencyManager.E17132 first, as the add-on lookup does, with the
            // caller's three arguments unchanged.
            return InstallationPathManager.GetPaths(EngineCurrencyManager.E17132, installationPathInfo, fullPath, withDefault);
        }
    }
}
