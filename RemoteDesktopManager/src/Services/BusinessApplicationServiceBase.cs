using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The base a front end's application service derives from to take BusinessManager.ApplicationService
    /// (ServiceInitializer sets it): the core's service with the application's names, paths and state the front end
    /// answers itself. Policy is the core service's virtual member.
    /// </summary>
    public abstract class BusinessApplicationServiceBase : BusinessApplicationService
    {
        public abstract string ApplicationName { get; }

        public abstract string RegistryApplicationPath { get; }

        public abstract string RegistryPolicyPath { get; }

        public abstract bool IsInternetConnected { get; }

        public abstract string TempDirectory { get; }

        public abstract string[] GetInstallationPaths(InstallationPathInfo installationPathInfo, bool fullPath, bool withDefault);
    }
}
