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

        /// <summary>
        /// A new data source of a type that needs them gets its type's default settings.
        /// </summary>
        internal static void SetDefaultSettings(BaseConnectionDataSource dataSource)
        {
            if (dataSource.DefaultSettingsRequired)
            {
                dataSource.SetDefaultSettings();
            }
        }
    }
}
