/*
 * Limits migration from a database data source so that the only allowed destination type is
 * Database.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class DatabaseMigrateDataSourceSubDataSource : MigrateDataSourceSubDataSource
    {
        public override DataSourceType[] SupportedDestinationDataSourceTypes => new[] { DataSourceType.Database, };
    }
}
