using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's repository service, reached through BusinessManager.RepositoryService.
    /// </summary>
    public class BusinessRepositoryService : IBusinessRepositoryService
    {
        public string GetRepositoryName(string repositoryId) => RepositoryManager.GetRepositoryName(repositoryId);
    }
}
