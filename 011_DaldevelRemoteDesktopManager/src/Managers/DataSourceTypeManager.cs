using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Static facade over DataSourceTypeService: the data source types a new data source can be.
    /// </summary>
    internal static class DataSourceTypeManager
    {
        internal static BaseConnectionDataSource[] DataSourceTypes => DataSourceTypeService.DataSourceTypes;
    }
}
