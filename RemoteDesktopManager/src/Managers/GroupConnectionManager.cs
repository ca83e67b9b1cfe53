using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Gateway for folder lookups and for splitting folder paths.
    /// </summary>
    static partial class GroupConnectionManager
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

        /// <summary>
        /// Moves the folders and the entries into targetGroup, as "move to another group" does, or copies them
        /// there with isCopy (the originals stay, the copies are new entries). A folder keeps its name under the
        /// target and everything inside it (its sub-folders too) keeps its path below the folder; then each entry
        /// goes into the target itself. An entry moved with its folder is not moved again; the filter, when given,
        /// picks the folders' entries that go. The source is the view the selection comes from; its caller
        /// refreshes it.
        /// </summary>
        internal static void MoveConnections(BaseConnectionDataSource dataSource, IConnectionSource source, string targetGroup, Connection[] connections, string[] groups, bool isCopy, System.Func<Connection, bool> filter = null)
        {
            targetGroup ??= string.Empty;
            var moved = new List<Connection>();

            foreach (var group in groups ?? [])
            {
                if (string.IsNullOrEmpty(group))
                {
                    continue;
                }

                var name = group.Substring(group.LastIndexOf('\\') + 1);
                var newGroup = string.IsNullOrEmpty(targetGroup) ? name : targetGroup + "\\" + name;
                if (newGroup == group)
                {
                    continue;
                }

                foreach (var connection in dataSource.Engine.Connections.Where(c => c.Group == group || (c.Group?.StartsWith(group + "\\") ?? false)).ToArray())
                {
                    if (moved.Contains(connection) || (filter != null && !filter(connection)))
                    {
                        continue;
                    }

                    MoveConnection(dataSource, connection, newGroup + connection.Group.Substring(group.Length), isCopy, ConnectionDataSourceDestination.Any);
                    moved.Add(connection);
                }
            }

            foreach (var connection in connections ?? [])
            {
                if (connection == null || moved.Contains(connection))
                {
                    continue;
                }

                MoveConnection(dataSource, connection, targetGroup, isCopy, ConnectionDataSourceDestination.None);
                moved.Add(connection);
            }
        }

        private static void MoveConnection(BaseConnectionDataSource dataSource, Connection connection, string group, bool isCopy, ConnectionDataSourceDestination destination)
        {
            var target = isCopy ? ConnectionManager.CloneConnection(connection, true) : connection;
            target.Group = group;
            ConnectionManager.SaveConnection(dataSource, target, null, destination, true);
        }
    }
}
