namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's repository service, reached through BusinessManager.RepositoryService.
    /// </summary>
    public class BusinessRepositoryService
    {
    }
}
