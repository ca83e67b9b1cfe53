namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public abstract partial class BaseConnectionDataSource
    {
        /// <summary>
        /// Whether the data source holds the entry: asked of the data source where it can tell
        /// (ConnectionIDExists), else found among the entries its engine loaded.
        /// </summary>
        public bool IsConnectionExists(Connection connection)
        {
            return connection != null && (ConnectionIDExists(connection.ID) || Engine?.FindConnection(connection.ID) != null);
        }
    }
}
