namespace Daldevel.RemoteDesktopManager.Business.DataSources.SQLServer
{
    /// <summary>
    /// The schema updater of a SQL Server data source.
    /// </summary>
    public class SQLServerDatabaseUpdater : DatabaseUpdater
    {
        public SQLServerDatabaseUpdater(SQLServerConnectionDataSource dataSource) : base(dataSource)
        {
        }
    }
}
