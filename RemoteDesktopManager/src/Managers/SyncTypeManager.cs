using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Static facade over SyncTypeService; every member forwards unchanged, so any behaviour lives
    /// in the service.
    /// </summary>
    internal static partial class SyncTypeManager
    {
        /// <summary>
        /// Set while a long operation (a data source migration) runs; the caller restores it
        /// afterwards.
        /// </summary>
        internal static bool Disabled { get; set; }

        internal static SyncTypeDescriptor[] Descriptors { get { return SyncTypeService.Descriptors; } }

        internal static Connection[] SyncConnections { get { return SyncTypeService.SyncConnections; } }
        
        /// <summary>
        /// Result comes straight from the service for the pair of connection type and sub type.
        /// </summary>
        public static string GetTypeID(SyncConnectionType connectionType, string subType)
        {
            return SyncTypeService.GetTypeID(connectionType, subType);
        }       

        internal static SyncTypeDescriptor Find(SyncConnectionType connectionType, string connectionSubType)
        {
            return SyncTypeService.Find(connectionType, connectionSubType);
        }

        /// <summary>
        /// The descriptor of the connection's synchronizer type.
        /// </summary>
        internal static SyncTypeDescriptor Find(Connection connection)
        {
            return SyncTypeService.Find(connection.Sync.SyncType, connection.Sync.ConnectionSubType);
        }

        internal static void Reset()
        {
            SyncTypeService.Reset();
        }
    }
}
