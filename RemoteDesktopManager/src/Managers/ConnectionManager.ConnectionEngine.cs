using Daldevel.Analytics;
using Daldevel.Picky;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
#if __ANDROID__
#else
#endif
using Daldevel.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.Json;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public sealed partial class ConnectionEngine : IConnectionEngine
    {
        private bool LoadUserNotFoundSecurity(SecuritySubDataSource security)
        {
            Boolean needRefresh = false;
            try
            {
                if (OptionManager.Options.IsDebugLevel(DebugLevel.Max))
                {
                    UIManager.ShowWarningMessage(
                        string.Format(MsgResources.UserDoesNotExistInTheDatabaseUsingDefaultSecurityContext,
                            security.CurrentLoggedUserName));
                }

                LogManager.LogDebug(DebugStopwatchManager.IndentMessage($"UserInfo not found for {security.CurrentLoggedUserName}", false), DebugLevel.Max);

                if (security.IsSystemAdministrator)
                {
                    if (CreateDynamicUser(security.CurrentLoggedUserName, true, false))
                    {
                        LogManager.LogDebug(DebugStopwatchManager.IndentMessage("User is IsSystemAdministrator", false), DebugLevel.Max);
                        return needRefresh = true;
                    }

                    return false;
                }

                if (security.IsDatabaseAdministrator)
                {
                    if (CreateDynamicUser(security.CurrentLoggedUserName, false, true))
                    {
                        LogManager.LogDebug(DebugStopwatchManager.IndentMessage("User is IsDatabaseAdministrator", false), DebugLevel.Max);
                        return needRefresh = true;
                    }

                    return false;
                }

                Context.AllowAdd = false;
                Context.AllowDelete = false;
                Context.AllowEdit = false;
                IsVaultOwner = false;
                Context.CustomSecurity = new CustomSecurity(false);

                security.Parent.Context.UserRepositoryInfos = [new(Guid.Empty)];

                RepositoryManager.Refresh(false);

                security.Parent.Context.IsChangePasswordAllowed = false;

                return needRefresh = CreateDynamicUser(security.CurrentLoggedUserName, false, false);
            }
            finally
            {
                if (needRefresh)
                {
                    RepositoryManager.Refresh(true);
                }
            }
        }

        public static string FindParentGroup(string currentGroup)
        {
            if (string.IsNullOrEmpty(currentGroup)) return currentGroup;

            var splittedGroup = GroupConnectionManager.SplitGroup(currentGroup, true);
            if (splittedGroup.Length < 2)
                return string.Empty;


            var parentGroup = splittedGroup.ToList();
            parentGroup.RemoveAt(parentGroup.Count - 1);

            return Utils.StringUtils.Concat(parentGroup.ToArray(), "\\");
        }

        public static string GetSubConnectionCacheKey(Connection connection)
        {
            return $"{connection.GroupMain}\\{connection.ID}";
        }

        public Boolean Exists(Guid id)
        {
            return InternalConnectionList.ConnectionsCached.ContainsKey(id);
        }

        public Connection FindConnection(Guid connectionId, String groupMain = null)
        {
            try
            {
                if (HasRootConnection && RootConnection.ID == connectionId)
                {
                    return RootConnection;
                }

                if (InternalConnectionList.ConnectionsCached.TryGetValue(connectionId, out var connectionTable))
                {
                    return connectionTable.FirstOrDefault(c => c != null && (groupMain == null || c.GroupMain == groupMain));
                }

                //Si la connnection n'est pas trouvé dans le regroupement actif, on regarde ailleurs
                Connection result;
                BaseConnectionDataSource ds = DataSource;

                if (PrivateConnectionManager.IsSupported(ds) && ds.VaultMode == VaultMode.Main)
                {
                    BaseConnectionDataSource privateDs = PrivateConnectionManager.GetPrivateDataSource(ds);
                    ConnectionEngine privateConnectionManager = privateDs?.Engine;
                    if (ds.IsReady && privateConnectionManager?.IsLoaded == false)
                    {
                        PrivateConnectionManager.Refresh(privateDs);
                    }

                    if ((result = privateConnectionManager?.FindConnection(connectionId, groupMain)) != null)
                    {
                        return result;
                    }
                }

                if ((ds.IsGlobalVaultSupported && ds.VaultMode == VaultMode.Main) ||
                    (IsPrivate && Context.DataSourceSettings.AllowGlobalVaultInUserVault))
                {
                    if ((result = ds.GlobalVaultDataSource?.Engine.FindConnection(connectionId, groupMain)) != null)
                    {
                        return result;
                    }
                }

                return AutoOpenManager.FindLinkedConnection(connectionId);
            }
            catch (NullReferenceException e)
            {
                LogManager.LogDebug(e);
                return null;
            }
        }

        public Connection FindConnection(Guid? connectionId)
        {
            return connectionId == null ? null : FindConnection((Guid)connectionId);
        }

        public Connection FindConnection(String connectionId)
        {
            if (String.IsNullOrEmpty(connectionId)) return null;
            if (!Guid.TryParse(connectionId, out var c)) return null;
            return FindConnection(c);
        }

        public Connection FindConnectionGroup(String groupName, Boolean allowNull = true)
        {
            try
            {
                if (groupName == null)
                {
                    if (allowNull)
                    {
                        return null;
                    }
                    return NullGroupConnection ?? (NullGroupConnection = ConnectionManager.CreateVirtualGroupConnection(null));
                }

                var result = GetConnectionGroupThreadSafe(GroupsDictionary, groupName);
                if (result != null)
                {
                    return result;
                }

                Dictionary<string, Connection> groupsCached;
                try
                {
                    groupsCached = InternalConnectionList.GroupsCached;
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(e);
                    return null;
                }

                if (groupsCached.TryGetValue(groupName, out var conn))
                {
                    result = conn;
                }

                if (result != null)
                {
                    SetConnectionThreadSafe(GroupsDictionary, groupName, result);
                    return result;
                }

                if (allowNull) return null;

                // if no group exists, a virtual one should be created
                return GetVirtualGroupConnection(groupName);
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                return null;
            }
        }

        public Connection[] FindConnectionGroups(String groupName)
        {
            try
            {
                var allConnections = Connections;
                if ((allConnections == null) || (allConnections.IsNullOrEmpty()))
                {
                    return [];
                }

                var c = new List<Connection>();
                foreach (var connection in allConnections)
                {
                    if (connection == null)
                    {
                        continue;
                    }

                    if (connection.ConnectionType != ConnectionType.VirtualGroup)
                    {
                        continue;
                    }

                    if (connection.GroupMain == groupName)
                    {
                        c.Add(connection);
                    }
                }

                return [..c];
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                return [];
            }
        }

        public Connection[] FindConnections(ConnectionContent connectionContent)
        {
            switch (connectionContent)
            {
                case ConnectionContent.All:
                    return Connections;

                case ConnectionContent.Sessions:
                    return Sessions;
                case ConnectionContent.SessionTemplates:
                    return TemplateManager.LocalTemplates.ToArray();

                case ConnectionContent.Templates:
                    return Templates;

                case ConnectionContent.Credentials:
                    return Credentials;

                case ConnectionContent.CredentialsAndCredentialDataEntries:
                    return CredentialsAndCredentialDataEntries;

                case ConnectionContent.CredentialsWithSubConnections:
                    return CredentialsWithSubConnections;

                case ConnectionContent.ConnectionStrings:
                    return ConnectionStrings;

                case ConnectionContent.VPNs:
                    return VPNs;

                case ConnectionContent.Groups:
                    return Groups;

                case ConnectionContent.SessionTools:
                    return SessionTools;

                case ConnectionContent.Contacts:
                    return Contacts;

                case ConnectionContent.ContactSites:
                    return ContactSites;

                case ConnectionContent.ContactTeams:
                    return ContactTeams;

                case ConnectionContent.ContactCompanies:
                    return ContactCompanies;

                case ConnectionContent.DataEntries:
                    return DataEntries;

                case ConnectionContent.Computers:
                    return Computers;

                case ConnectionContent.MacroOrScriptOnly:
                    return MacroOrScriptOnly;

                case ConnectionContent.Macros:
                    return Macros;

                case ConnectionContent.Documents:
                    return Documents;

                case ConnectionContent.Phonebooks:
                    return Phonebooks;

                case ConnectionContent.Sync:
                    return Sync;

                case ConnectionContent.MacroScriptTools:
                    return MacroScriptTools;

                case ConnectionContent.Hosts:
                    return Hosts;

                case ConnectionContent.Certificates:
                    return Certificates;

                case ConnectionContent.ITAssets:
                    return this.ITAssets;

                case ConnectionContent.SSHKeys:
                    return SSHKeys;

                default:
                    return [];
            }
        }

        public Connection[] FindConnectionsInGroup(String groupName)
        {
            try
            {
                var connections = Connections;
                if (connections.IsNullOrEmpty())
                {
                    return [];
                }

                if (string.IsNullOrEmpty(groupName)) 
                    return connections;

                return connections.Where(c => c?.GroupMain != null && (c.GroupMain == groupName || c.GroupMain.StartsWith(groupName + "\\", StringComparison.Ordinal))).ToArray();
            }
            catch (Exception e)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(e);
                return [];
            }
        }

        public Connection[] FindConnectionsInGroup(String currentGroup, Boolean excludeGroup, String filter = "")
        {
            var connections = new List<Connection>();
            var i = FilterManager.ToCaseInsensitiveFilter(filter).NullToEmpty();
            var group = Utils.StringUtils.EnsureTraillingSlash(currentGroup).NullToEmpty();
            Connection[] connectionArray;
            try
            {
                foreach (var connection in Connections)
                {
                    if (connection == null)
                    {
                        continue;
                    }

                    var cGrp = connection.GroupMain;
                    if (string.IsNullOrEmpty(cGrp))
                    {
                        continue;
                    }

                    if (string.IsNullOrEmpty(connection.GetNameFormatted()))
                    {
                        continue;
                    }

                    if (excludeGroup)
                    {
                        // ExcludeGroup use to search inside all the child group
                        if (connection.ConnectionType == ConnectionType.VirtualGroup)
                        {
                            continue;
                        }
                    }

                    if (!(cGrp == currentGroup || cGrp.StartsWith(group, StringComparison.Ordinal)))
                    {
                        continue;
                    }

                    if (!FilterManager.IncludeFilter(connection, i))
                    {
                        continue;
                    }

                    connections.Add(connection);
                }

                connectionArray = [.. connections];
            }
            catch (NullReferenceException e)
            {
                LogManager.LogDebug(e);
                connectionArray = [];
            }

            return connectionArray;
        }

        public LinkedConnectionInfo[] FindLinkedConnections(Connection connection)
        {
            if (connection == null)
            {
                return [];
            }

            var linkedConnection = new List<LinkedConnectionInfo>();

            var privateConnections = PrivateConnectionManager.Connections;
            if (privateConnections != null)
            {
                foreach (var privateConnection in privateConnections)
                {
                    if (privateConnection == null)
                    {
                        continue;
                    }

                    AddLinkedConnection(connection, privateConnection, linkedConnection);

                    if (privateConnection.Children != null)
                    {
                        foreach (var child in privateConnection.Children)
                        {
                            AddLinkedConnection(connection, child, linkedConnection);
                        }
                    }
                }
            }

            foreach (var c in Connections)
            {
                if (c == null)
                {
                    continue;
                }

                AddLinkedConnection(connection, c, linkedConnection);

                if (c.Children != null)
                {
                    foreach (var child in c.Children)
                    {
                        AddLinkedConnection(connection, child, linkedConnection);
                    }
                }
            }

            return linkedConnection.ToArray();
        }

        public LinkedConnectionInfo[] FindLinkedToConnections(Connection connection)
        {
            if (connection == null)
            {
                return [];
            }

            var linkedConnection = new List<LinkedConnectionInfo>();

            foreach (var c in Connections)
            {
                if (c == null)
                {
                    continue;
                }

                AddLinkedToConnection(connection, c, linkedConnection);

                if (c.Children != null)
                {
                    foreach (var child in c.Children)
                    {
                        AddLinkedToConnection(connection, child, linkedConnection);
                    }
                }
            }

            return linkedConnection.ToArray();
        }

        public Connection FindParent(Connection connection, Boolean followGroup = false)
        {
            if (connection == null)
            {
                return null;
            }

            if (connection.ConnectionType == ConnectionType.Folder)
            {
                return null;
            }

            if (connection.ConnectionType == ConnectionType.VirtualGroup)
            {
                if (!followGroup)
                {
                    return null;
                }

                Connection[] groups = GroupConnectionTypeManager.GetInheritedGroups(connection);
                if (!groups.IsNullOrEmpty())
                {
                    return groups.Reverse().Skip(1).FirstOrDefault();
                }

                return null;
            }

            if (connection.IsChildLegacy)
            {
                return connection.ParentLegacy;
            }

            if (connection.IsSubConnection)
            {
                var parentId = connection.ParentID.ToGuid();
                return FindConnection(parentId, connection.GroupMain);
            }

            var legacyParents = ParentsLegacy;
            return legacyParents == null || legacyParents.IsEmpty() ? null : legacyParents.GetValueOrDefault(connection.ID);
        }

        public Connection[] FindSubConnections(Connection connection)
        {
            if (connection == null)
            {
                return [];
            }

            var key = ConnectionEngine.GetSubConnectionCacheKey(connection);
            return FindSubConnections(key);
        }

        public Connection[] FindSubConnections(string key)
        {
            if (this.InternalConnectionList.SubConnectionsCached.TryGetValue(key, out var subConnection))
            {
                return subConnection ?? [];
            }

            return [];
        }

        public Connection[] FindVPNLinkedConnections(Connection connection)
        {
            if (connection == null) return [];

            var connectionId = connection.IDString;

            return ConnectionWithSubConnections
                .Where(c => c.HasVPN &&
                            (connectionId.AreCaseInsensitiveEquals(c.VPN.ExistingSessionID) ||
                             connectionId.AreCaseInsensitiveEquals(c.VPN.VPNLinkWindowsID) ||
                             connectionId.AreCaseInsensitiveEquals(c.VPN.VPNLinkMacID))
                ).ToArray();
        }

        public Connection[] GetInheritedGroups(Connection connection, Boolean includeParent = true)
        {
            if (connection == null)
            {
                return [];
            }

            var result = new List<Connection>();
            if (this.HasRootConnection)
            {
                result.Add(this.RootConnection);
            }

            Connection parent = null;
            var groupMain = string.Empty;
            if (includeParent)
            {
                parent = FindParent(connection);
                if (parent != null)
                {
                    connection = parent;
                }

                groupMain = connection.GroupMain;
            }
            else if (connection.IsChildLegacy)
            {
                parent = FindParent(connection);
                if (parent != null)
                {
                    groupMain = parent.GroupMain;
                }
            }

            var groups = GroupConnectionManager.SplitInGroupConnections(this, groupMain, false);

            result.AddRange(groups);

            if (parent != null && includeParent)
            {
                result.Add(parent);
            }

            return result.ToArray();
        }

        public Connection GetVirtualGroupConnection(String groupName)
        {
            var result = GetConnectionGroupThreadSafe(VirtualGroupsDictionary, groupName);
            if (result != null)
            {
                return result;
            }

            result = ConnectionManager.CreateVirtualGroupConnection(groupName);
            result.RepositoryID = RepositoryID;
            result.IsPrivate = IsPrivate;
            SetConnectionThreadSafe(VirtualGroupsDictionary, groupName, result);
            return result;
        }

        public Boolean HasSubConnections(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            var key = GetSubConnectionCacheKey(connection);

            return this.InternalConnectionList.SubConnectionsCached.ContainsKey(key);
        }

        public void SplitGroup(String groupMain, Hashtable splittedGroups, Hashtable groups,
            List<Connection> result)
        {
            var c = Connection.SplitGroup(groupMain);
            splittedGroups.Add(groupMain, groupMain);

            foreach (var g in c)
            {
                if (!groups.ContainsKey(g))
                {
                    var cons = FindConnectionGroup(g, allowNull: false);
                    result.Add(cons);
                    groups.Add(g, g);
                }
            }
        }

        /// <summary>
        /// Gets a virtual group connection for the specified group name in a thread-safe manner.
        /// </summary>
        /// <param name="dictionary">The dictionary to search in</param>
        /// <param name="groupName">The group name</param>
        /// <returns>The virtual group connection corresponding to the specified group name</returns>
        private static Connection GetConnectionGroupThreadSafe(Dictionary<string, WeakReference> dictionary, string groupName)
        {
            if (dictionary == null || groupName == null)
            {
                return null;
            }

            // cpu usage increases with multiple thread so we need to lock the dictionary
            lock (dictionary)
            {
                try
                {
                    if (dictionary.TryGetValue(groupName, out var value))
                    {
                        if (value != null && value.IsAlive)
                        {
                            return value.Target as Connection;
                        }
                        else
                        {
                            dictionary.Remove(groupName);
                        }
                    }
                }
                catch (KeyNotFoundException) { }
            }

            return null;
        }

        /// <summary>
        /// sets a virtual group connection for the specified group name in a thread-safe manner.
        /// </summary>
        /// <param name="dictionary">The dictionary to search in</param>
        /// <param name="groupName">The group name</param>
        /// <param name="connection">the connection</param>
        private static void SetConnectionThreadSafe(Dictionary<string, WeakReference> dictionary, string groupName, Connection connection)
        {
            if (dictionary == null || groupName == null)
            {
                return;
            }

            // cpu usage increases with multiple thread so we need to lock the dictionary
            lock (dictionary)
            {
                dictionary.Remove(groupName);
                dictionary.Add(groupName, new WeakReference(connection));
            }
        }
    }
}
