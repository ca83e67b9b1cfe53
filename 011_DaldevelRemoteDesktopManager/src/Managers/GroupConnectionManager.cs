using Daldevel.RemoteDesktopManager.Business;
using System.Collections.Generic;
using System.Linq;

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

        /// <summary>
        /// The folder entries of these entries, from the current UI engine.
        /// </summary>
        internal static List<Connection> GetConnectionGroupList(Connection[] connections, bool showCredentialGroupOnly = false, bool loadCredentialsInSessions = true) => GetConnectionGroupList(EngineCurrencyManager.CurrentUIEngine, connections, showCredentialGroupOnly, loadCredentialsInSessions);

        internal static List<Connection> GetConnectionGroupList(ConnectionEngine engine, Connection[] connections, bool showCredentialGroupOnly = false, bool loadCredentialsInSessions = true) => Kernel.GroupConnectionService.GetConnectionGroupList(engine, connections, showCredentialGroupOnly, loadCredentialsInSessions);

        /// <summary>
        /// The folders that go under the credentials root: those of credentials, or holding credentials only.
        /// </summary>
        internal static IEnumerable<Connection> GetCredentialGroupList(Connection[] connections) => GetConnectionGroupList(connections, false, false).Where(c => c.ConnectionType == ConnectionType.Credential || (c.GroupDetails?.IsCredendialOnly ?? false));

        /// <summary>
        /// The folders that go under the session tools root: those of session tools, or holding session tools only.
        /// </summary>
        internal static IEnumerable<Connection> GetSessionToolGroupList(Connection[] connections) => GetConnectionGroupList(connections, false, false).Where(c => c.ConnectionType == ConnectionType.SessionTool || (c.GroupDetails?.IsSessionToolOnly ?? false));

        /// <summary>
        /// The folders among allConnections that includeConnection may be placed in.
        /// </summary>
        internal static Connection[] GetAvailableGroups(this Connection[] allConnections, Connection includeConnection, ConnectionEngine engine) => Kernel.GroupConnectionService.GetAvailableGroups(allConnections, includeConnection, engine);

        internal static Connection[] GetAvailableGroups(ConnectionEngine engine, Connection[] allConnections, Connection includeConnection) => GetAvailableGroups(allConnections, includeConnection, engine);

        internal static Connection[] SplitInGroupConnections(ConnectionEngine engine, string groupName, bool allowNull, bool isFolder = false) => Kernel.GroupConnectionService.SplitInGroupConnections(engine, groupName, allowNull, isFolder);

        internal static Connection[] SplitInGroupConnections(List<Connection> connections, string groupName, bool isFolder) => Kernel.GroupConnectionService.SplitInGroupConnections(connections, groupName, isFolder);

        /// <summary>
        /// Empty entries are kept unless removeEmptyEntries is true.
        /// </summary>
        internal static string[] SplitGroup(string folder, bool removeEmptyEntries = false) => Kernel.GroupConnectionService.SplitGroup(folder, removeEmptyEntries);
    }
}
