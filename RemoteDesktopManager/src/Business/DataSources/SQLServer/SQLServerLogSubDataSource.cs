namespace Daldevel.RemoteDesktopManager.Business.DataSources.SQLServer
{
    /// <summary>
    /// The SQL Server data source's logs: the database log store, with administration logs and session
    /// recordings.
    /// </summary>
    public class SQLServerLogSubDataSource : DatabaseLogSubDataSource
    {
        public override bool IsAdministrationLogSupported => true;

        public override bool IsSessionRecordingSupported => true;

        public override bool IsSupported => true;
    }
}
