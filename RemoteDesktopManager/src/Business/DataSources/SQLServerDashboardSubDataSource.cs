/*
 * SQL Server dashboard sub data source that does not save to local app data. It counts as
 * supported only when the data source's database version is 838 or higher.
 */
using System.Security;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class SQLServerDashboardSubDataSource : DatabaseDashboardSubDataSource
    {
        public override bool IsLocalAppDataSave => false;

        public override bool IsSupported => DataSource.DatabaseVersion >= 838;
    }
}
