using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's application service, reached through BusinessManager.ApplicationService.
    /// </summary>
    public class BusinessApplicationService : IBusinessApplicationService
    {
        public virtual Business.PolicyInformation Policy => PolicyManager.Policy;
    }
}
