/*
 * Declares an array of data source type objects and a method to register one.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IDataSourceTypeService : IService
    {
        BaseConnectionDataSource[] DataSourceTypes { get; }

        void RegisterDataSource(BaseConnectionDataSource dataSource);
    }
}
