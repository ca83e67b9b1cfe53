using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        /// <summary>
        /// The form the macOS screens call, naming the destination: the data source decides where the entry is
        /// stored, as BusinessConnectionService.SaveConnection's form of it does.
        /// </summary>
        public static void SaveConnection(BaseConnectionDataSource dataSource, Connection connection, Connection original, ConnectionDataSourceDestination destination, bool refreshTreeWhenOffline = true, bool doSaveAttachment = true)
        {
            SaveConnection(dataSource, connection, original, refreshTreeWhenOffline, doSaveAttachment);
        }

        /// <summary>
        /// The delete form naming the destination, which the data source decides in the same way.
        /// </summary>
        public static bool DeleteConnection(BaseConnectionDataSource dataSource, Connection connection, ConnectionDataSourceDestination destination)
        {
            return DeleteConnection(dataSource, connection);
        }
    }
}
