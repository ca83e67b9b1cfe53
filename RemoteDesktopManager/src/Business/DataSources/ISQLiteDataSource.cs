namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// A data source kept in a local SQLite database file.
    /// </summary>
    public interface ISQLiteDataSource
    {
        string GetDataSourceFileName();
    }
}
