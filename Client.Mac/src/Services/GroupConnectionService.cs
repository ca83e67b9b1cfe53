using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The folder service Kernel hands out: the folder entries along the entries' paths, found in the engine or
    /// made virtual where no folder entry exists. It calls GroupConnectionManager nowhere (that manager hands on to it).
    /// </summary>
    public class GroupConnectionService : IGroupConnectionService
    {
        public string ServiceName => "GroupConnectionService";

        /// <summary>
        /// The folders of these entries, each once, from the top of each path. Credentials not loaded in the sessions
        /// and session tools stand for their own path (one entry a path), as the trees put those folders under their
        /// own roots; with showCredentialGroupOnly, only credentials and credential-only folders count.
        /// </summary>
        public List<Connection> GetConnectionGroupList(ConnectionEngine engine, Connection[] connections, bool showCredentialGroupOnly = false, bool loadCredentialsInSessions = true)
        {
            var result = new List<Connection>();
            var splittedGroups = new Hashtable();
            var groups = new Hashtable();
            var ownPaths = new HashSet<(ConnectionType, string)>();

            foreach (var connection in connections ?? [])
            {
                var groupMain = connection?.GroupMain;
                if (string.IsNullOrEmpty(groupMain))
                {
                    continue;
                }

                var isCredential = connection.ConnectionType == ConnectionType.Credential;
                if (showCredentialGroupOnly && !isCredential && !connection.GroupDetails.IsCredendialOnly)
                {
                    continue;
                }

                if ((isCredential && !loadCredentialsInSessions) || connection.ConnectionType == ConnectionType.SessionTool)
                {
                    if (ownPaths.Add((connection.ConnectionType, groupMain)))
                    {
                        result.Add(connection);
                    }
                }
                else if (!splittedGroups.ContainsKey(groupMain))
                {
                    engine.SplitGroup(groupMain, splittedGroups, groups, result);
                }
            }

            result.RemoveAll(c => c == null);
            return result;
        }

        /// <summary>
        /// The folder entries among allConnections that the user may add in, less includeConnection itself and the
        /// folders under it when it is a folder (a folder can't be moved into itself).
        /// </summary>
        public Connection[] GetAvailableGroups(Connection[] allConnections, Connection includeConnection, ConnectionEngine engine)
        {
            var own = includeConnection?.ConnectionType == ConnectionType.Group ? includeConnection.GroupMain : null;

            return (allConnections ?? [])
                .Where(c => c?.ConnectionType == ConnectionType.Group)
                .Where(c => string.IsNullOrEmpty(own) || (c.GroupMain != own && !c.GroupMain.StartsWith(own + "\\", StringComparison.Ordinal)))
                .Where(c => engine.Security.CanAddInGroup(c.GroupMain).Result)
                .ToArray();
        }

        /// <summary>
        /// The engine's folder entries along groupName; with allowNull, missing folders are left out (no virtual
        /// folder) and null comes back when none is found.
        /// </summary>
        public Connection[] SplitInGroupConnections(ConnectionEngine engine, string groupName, bool allowNull, bool isFolder = false)
        {
            var result = SplitInGroupConnections(groupName, isFolder, path => engine.FindConnectionGroup(path, allowNull));
            return allowNull && result.Length == 0 ? null : result;
        }

        /// <summary>
        /// The folder entries along groupName among these entries, a new virtual folder for each one missing.
        /// </summary>
        public Connection[] SplitInGroupConnections(List<Connection> connections, string groupName, bool isFolder)
        {
            return SplitInGroupConnections(groupName, isFolder, path => connections?.FirstOrDefault(c => c?.ConnectionType == ConnectionType.Group && c.GroupMain == path)
                                                                         ?? ConnectionManager.CreateVirtualGroupConnection(path));
        }

        /// <summary>
        /// The folder names of a path, split at each backslash; null gives none.
        /// </summary>
        public string[] SplitGroup(string folder, bool removeEmptyEntries = false)
        {
            return folder?.Split('\\', removeEmptyEntries ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None) ?? [];
        }

        /// <summary>
        /// Each folder along groupName from the top; isFolder drops the last, which is the folder entry itself.
        /// </summary>
        private static Connection[] SplitInGroupConnections(string groupName, bool isFolder, Func<string, Connection> find)
        {
            var paths = Connection.SplitGroup(groupName);
            return paths.Take(isFolder ? paths.Length - 1 : paths.Length).Select(find).Where(c => c != null).ToArray();
        }
    }
}
