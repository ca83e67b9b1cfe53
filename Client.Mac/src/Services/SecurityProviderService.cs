using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The security provider service Kernel hands out: the providers SecurityProviderManager lists and creates.
    /// </summary>
    public class SecurityProviderService : ISecurityProviderService
    {
        public string ServiceName => "SecurityProviderService";

        public ISecurityProvider[] Providers => SecurityProviderManager.Providers;

        public ISecurityProvider CreateSecurityProvider(string securityProviderName) => SecurityProviderManager.CreateSecurityProvider(securityProviderName);
    }
}
