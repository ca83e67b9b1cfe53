using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The business layer's view of the current data source, reached through
    /// BusinessManager.DataSourceService.
    /// </summary>
    public class BusinessDataSourceService
    {
        public virtual Guid? DataSourceID => ConnectionManager.DataSourceIDGuid;

        public virtual DataSourceSettings DataSourceSettings => ConnectionManager.DataSourceSettings;

        public virtual string RepositoryID => RepositoryManager.RepositoryID;
    }
}
