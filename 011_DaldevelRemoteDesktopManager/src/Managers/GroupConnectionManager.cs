using Daldevel.RemoteDesktopManager.Business;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Gateway for folder lookups and for splitting folder paths.
    /// </summary>
    static class GroupConnectionManager
    {
        /// <summary>
        /// Searches the private vault engine when isPrivateVault is set, otherwise the current UI
        /// engine. An empty filter is the default.
        /// </summary>
        internal static Connection[] GetConnectionsInGroup(string currentGroup, bool excludeGroup, string filter = "", bool isPrivateVault = false)
        {
            return (isPrivateVault ? PrivateConnectionManager.Engine : EngineCurrencyManager.CurrentUIEngine).FindConnectionsInGroup(currentGroup, excludeGroup, filter);
        }

        internal static Connection[] SplitInGroupConnections(ConnectionEngine engine, string groupName, bool allowNull, bool isFolder = false) => Kernel.GroupConnectionService.SplitInGroupConnections(engine, groupName, allowNull, isFolder);

        internal static Connection[] SplitInGroupConnections(List<Connection> connections, string groupName, bool isFolder) => Kernel.GroupConnectionService.SplitInGroupConnections(connections, groupName, isFolder);

        /// <summary>
        /// Empty entries are kept unless removeEmptyEntries is true.
        /// </summary>
        internal static string[] SplitGroup(string folder, bool removeEmptyEntries = false) => Kernel.GroupConnectionService.SplitGroup(folder, removeEmptyEntries);
    }
}
