/*
 * Lists the available security providers and creates one from its provider name.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISecurityProviderService : IService
    {
        ISecurityProvider[] Providers { get; }

        ISecurityProvider CreateSecurityProvider(string securityProviderName);
    }
}
