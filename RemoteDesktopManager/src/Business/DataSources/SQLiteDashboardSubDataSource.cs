/*
 * SQLite dashboard sub data source that saves to the local database rather than local app data. It
 * counts as supported only once the data source's database version reaches 147.
 */
using System.Data.Common;
using System.Data.SQLite;
using System.Security;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class SQLiteDashboardSubDataSource : DatabaseDashboardSubDataSource
    {
        public override bool IsLocalAppDataSave => false;

        public override bool IsLocalDatabaseSave => true;

        public override bool IsSupported => DataSource.DatabaseVersion >= 147;
    }
}
