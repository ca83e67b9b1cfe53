using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Scaffolds
{
    public partial class DataSourceSettingsModel
    {
        /// <summary>
        /// The data source whose settings are edited (the one in use), root of the settings pages' "DataSource.Security"
        /// key paths.
        /// </summary>
        [Export("DataSource")]
        public BaseConnectionDataSource DataSource => DataSourceManager.DataSource;
    }
}
