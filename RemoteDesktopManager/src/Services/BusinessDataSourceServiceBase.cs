
namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The base a front end's data source service derives from to take BusinessManager.DataSourceService
    /// (ServiceInitializer sets it): the core's service with the current data source's state the front end answers
    /// itself. DataSourceID, DataSourceSettings and RepositoryID are the core service's virtual members.
    /// </summary>
    public abstract class BusinessDataSourceServiceBase : BusinessDataSourceService
    {
        public abstract string GlobalRepositoryID { get; }

        public abstract bool IsOffline { get; }

        public abstract bool MustResolveSensitiveProperties { get; }

        public abstract string PrivateRepositoryID { get; }

        public abstract bool SupportRemoteTRPRecording { get; }

        public abstract bool SupportRepositories { get; }
    }
}
