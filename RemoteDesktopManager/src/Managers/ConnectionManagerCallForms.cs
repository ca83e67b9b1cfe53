using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// ConnectionManager's group-entry creation in the engine-first form the front end writes.
    /// </summary>
    public static class ConnectionManagerCallForms
    {
        extension(ConnectionManager)
        {
            /// <summary>
            /// The group entry is built the same for every vault; the caller adds it to the engine's
            /// list.
            /// </summary>
            public static Connection CreateGroupConnection(ConnectionEngine engine, string currentGroup) => ConnectionManager.CreateGroupConnection(currentGroup);
        }
    }
}
