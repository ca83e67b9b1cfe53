namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The database server kind behind a database data source.
    /// </summary>
    public enum ServerType
    {
        SQLServer,
        Microsoft,
        SQLite,
        DaldevelServer,
    }
}
