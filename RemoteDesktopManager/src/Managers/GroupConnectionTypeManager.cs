/*
 * Static helpers for group (folder) entries. The static constructor builds a fixed table of type
 * descriptors, which Find and IsSupported search by type and subtype. A Connection.Group value
 * holds one or more backslash paths joined by ';'. GetMultiGroups, SanitizeGroup, MergeMultiGroups
 * and DeleteMultiGroups split, clean and rejoin that value. The host and credential accessors read
 * GroupDetails, but for Active Directory groups the user name and password go to
 * ActiveDirectoryConsole instead. The selection helpers reduce a mixed selection to its outermost
 * folders and rewrite the group paths of the selected entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Security;
using Newtonsoft.Json;
using Daldevel.Hub.Clients;
using JetBrains.Annotations;
using Daldevel.Utils;
using Microsoft.VisualStudio.Threading;
using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region Class GroupConnectionTypeManager

    public static class GroupConnectionTypeManager
    {
        #region Static Constructor

        /// <summary>
        /// Runs Load before any member of the class is first used, so Descriptors and Default are
        /// already set when Find, IsSupported or UseLegacyImage run.
        /// </summary>
        static GroupConnectionTypeManager()
        {
            Load();
        }

        #endregion

        #region Static Properties

        /// <summary>
        /// The folder descriptor. Load also puts this same instance first in Descriptors.
        /// </summary>
        public static GroupFolderConnectionTypeDescriptor Default
        {
            get;
            private set;
        }

        /// <summary>
        /// Set only by Load. Find returns the first match, so the order of this array decides which
        /// descriptor wins if two share a type and subtype.
        /// </summary>
        public static GroupConnectionTypeDescriptor[] Descriptors
        {
            get;
            private set;
        }

        #endregion

        #region Static Methods


        /// <summary>
        /// Returns false when Find has no descriptor for the entry's type and subtype; otherwise
        /// SupportService decides. The connection must not be null.
        /// </summary>
        public static bool IsSupported(GroupConnection connection)
        {
            var descriptor = Find(connection.GroupType, connection.ConnectionSubType);
            return descriptor != null && SupportService.IsSupported(descriptor);
        }

        public static bool IsSupported(GroupConnectionType type, string subType)
        {
            var descriptor = Find(type, subType);
            return descriptor != null && SupportService.IsSupported(descriptor);
        }

        /// <summary>
        /// Splits the entry's Group into its paths, drops the first one equal to currentGroup and
        /// rejoins the rest with ';'. Example: "A;B\C" with currentGroup "A" becomes "B\C". The
        /// comparison is exact, so "A\" does not match "A" unless GetMultiGroups has already
        /// trimmed it.
        /// </summary>
        public static void DeleteMultiGroups(Connection connection, string currentGroup)
        {
            var groups = GetMultiGroups(connection.Group);
            var newGroup = new List<string>();

            if (!ArrayUtils.IsNullOrEmpty(groups))
            {
                newGroup.AddRange(groups);
            }

            if (newGroup.IndexOf(currentGroup) > -1)
            {
                newGroup.Remove(currentGroup);
            }

            connection.Group = StringUtils.Concat(newGroup.ToArray(), ";");
        }

        /// <summary>The front end's engine-first call form.</summary>
        public static void EnsureNonVirtualGroup(ConnectionEngine engine, [CanBeNull] Connection connection) => EnsureNonVirtualGroup(connection);

        /// <summary>
        /// Acts only on non-null group entries whose GroupDetails are virtual. It saves the entry
        /// to the data source it belongs to, then reloads the connection list after the save.
        /// </summary>
        public static void EnsureNonVirtualGroup([CanBeNull] Connection connection)
        {
            if (connection == null || connection.ConnectionType != ConnectionType.Group || !connection.GroupDetails.IsVirtual)
            {
                return;
            }

            ConnectionManager.SaveConnection(DataSourceManager.FromConnection(connection), connection);
            ConnectionManager.RefreshConnections();
        }

        /// <summary>
        /// Plain membership test against the five listed group types; every other type gives false.
        /// </summary>
        public static bool SupportLoadFromInventory(GroupConnectionType currentConnectionType)
        {
            List<GroupConnectionType> supportedConnectionTypes = new()
            {
                GroupConnectionType.Domain,
                GroupConnectionType.ESXi,
                GroupConnectionType.Printer,
                GroupConnectionType.Hyperv,
                GroupConnectionType.Server,
            };
            return supportedConnectionTypes.Contains(currentConnectionType);
        }

        /// <summary>
        /// A null subtype counts as empty, and the test ignores case. So (Server, null), (Server,
        /// "") and a descriptor with a null SubType all match each other. Null slots in Descriptors
        /// are skipped. Returns null when nothing matches.
        /// </summary>
        public static GroupConnectionTypeDescriptor Find(GroupConnectionType connectionType, string connectionSubType)
        {
            string subType = connectionSubType.NullToEmpty().ToUpper();

            foreach (var descriptor in Descriptors)
            {
                if (descriptor != null && descriptor.ConnectionType == connectionType && string.Equals(descriptor.SubType.NullToEmpty(), subType, StringComparison.OrdinalIgnoreCase))
                {
                    return descriptor;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null for a null entry or for any entry that is not a group. Otherwise the string
        /// comes from GroupDetails.
        /// </summary>
        public static DataConnectionString GetConnectionString(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            if (connection.ConnectionType != ConnectionType.Group)
            {
                return null;
            }

            return connection.GroupDetails.ToDataConnectionString();
        }

        /// <summary>
        /// Returns ConnectShell for a null entry. Trace: a folder set to Default becomes Inherit,
        /// then takes the global DefaultGroupEntryAction option. If that option is itself Inherit,
        /// the result is ConnectDefaultProtocol. A folder value with no same-named
        /// DefaultEntryAction falls back to ConnectShell.
        /// </summary>
        public static OpenConnectionMode GetDefaultAction(Connection connection)
        {
            if (connection == null)
            {
                return OpenConnectionMode.ConnectShell;
            }

            // The folder stores its own action enum: Default means inherit, the others map by name.
            var groupAction = connection.GroupDetails.DefaultAction;
            if (groupAction == GroupEntryAction.Default || !Enum.TryParse(groupAction.ToString(), out DefaultEntryAction defaultAction))
            {
                defaultAction = groupAction == GroupEntryAction.Default ? DefaultEntryAction.Inherit : DefaultEntryAction.ConnectShell;
            }

            if (defaultAction == DefaultEntryAction.Inherit)
            {
                defaultAction = OptionService.Options.DefaultGroupEntryAction;
            }

            switch (defaultAction)
            {
                case DefaultEntryAction.Inherit:
                case DefaultEntryAction.ConnectDefaultProtocol:
                    return OpenConnectionMode.ConnectDefaultProtocol;
                case DefaultEntryAction.Modify:
                    return OpenConnectionMode.ModifyEntry;
                case DefaultEntryAction.OpenLoggedInLocation:
                    return OpenConnectionMode.OpenCurrentLocation;
                case DefaultEntryAction.ConnectShell:
                    return OpenConnectionMode.ConnectShell;
                case DefaultEntryAction.WebPortal:
                    return OpenConnectionMode.WebPortal;
                case DefaultEntryAction.ConnectShellAsAdministrator:
                    return OpenConnectionMode.ConnectShellAsAdministrator;
                default:
                    return OpenConnectionMode.ConnectShell;
            }
        }

        /// <summary>
        /// A non-group entry returns only itself. For a folder, it collects every entry in the
        /// owning engine whose GroupMain equals the folder path or starts with it plus a backslash.
        /// Example: folder "A\B" takes "A\B" and "A\B\C" but not "A\BC".
        /// </summary>
        public static Connection[] GetFolderConnections(Connection connection)
        {
            if (connection.ConnectionType != ConnectionType.Group)
            {
                return new[] { connection };
            }

            var connectionGroup = connection.GroupMain;
            var folders = new List<Connection>();

            foreach (var inner in EngineCurrencyManager.FromConnection(connection).Connections)
            {
                if (!string.IsNullOrEmpty(inner.GroupMain))
                {
                    if (inner.GroupMain == connectionGroup || inner.GroupMain.StartsWith(connectionGroup + "\\", StringComparison.Ordinal))
                    {
                        folders.Add(inner);
                    }
                }
            }

            return folders.ToArray();
        }

        /// <summary>
        /// Null entry gives null; otherwise the value is read from GroupDetails without any change.
        /// </summary>
        public static string GetHost(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            return connection.GroupDetails.Host;
        }

        public static string GetHostDomain(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            return connection.GroupDetails.Domain;
        }

        /// <summary>
        /// For Active Directory groups, the console password is used when it is not empty; if it is
        /// empty, the method falls back to GroupDetails.Password. Other group types read only
        /// GroupDetails.
        /// </summary>
        public static string GetHostPassword(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            string value = string.Empty;

            if (connection.GroupDetails.GroupType == GroupConnectionType.ActiveDirectory)
            {
                value = connection.ActiveDirectoryConsole.Password;
            }

            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }

            return connection.GroupDetails.Password;
        }

        /// <summary>
        /// Same rule as GetHostPassword, applied to the user name: the console value for Active
        /// Directory groups when it is not empty, otherwise GroupDetails.
        /// </summary>
        public static string GetHostUserName(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            string value = string.Empty;

            if (connection.GroupDetails.GroupType == GroupConnectionType.ActiveDirectory)
            {
                value = connection.ActiveDirectoryConsole.UserName;
            }

            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }

            return connection.GroupDetails.UserName;
        }

        /// <summary>
        /// Returns GroupDetails.Host as it is stored; this method adds no port.
        /// </summary>
        public static string GetHostWithPort(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            return connection.GroupDetails.Host;
        }


        /// <summary>
        /// A null entry gives an empty array, never null. Without an engine, the one owning the
        /// entry is used.
        /// </summary>
        /// <summary>
        /// The engine-first call form of the GTK front end.
        /// </summary>
        public static Connection[] GetInheritedGroups(ConnectionEngine engine, Connection connection, bool includeMe)
        {
            // Passes the engine on to the overload with optional parameters. When that engine is
            // null, the overload resolves one from the entry.
            return GetInheritedGroups(connection, includeMe, engine);
        }

        public static Connection[] GetInheritedGroups(Connection connection, bool includeMe = true, ConnectionEngine engine = null)
        {
            if (connection == null)
            {
                return Array.Empty<Connection>();
            }

            if (engine == null)
            {
                engine = EngineCurrencyManager.FromConnection(connection);
            }

            return engine.GetInheritedGroups(connection, includeMe);
        }

        /// <summary>
        /// An empty or null value gives a one-element array holding that value, never an empty
        /// array. Only a value containing ';' is sanitized before it is split. Example: "A\;A;B"
        /// sanitizes to "A;B" and splits to ["A","B"], while a single "A\" comes back untouched.
        /// </summary>
        public static string[] GetMultiGroups(string group)
        {
            if (string.IsNullOrEmpty(group))
            {
                return new[] { group };
            }

            if (group.Contains(";"))
            {
                return SanitizeGroup(group).Split(';');
            }

            return new[] { group };
        }

        /// <summary>
        /// Cleans the path with RemoveTraillingSlash and RemoveQuotes, then cuts at the last
        /// backslash. Example: "A\B\C" gives "A\B", and "A" with no backslash gives "". If cleaning
        /// leaves an empty string or one still ending in a backslash, that string is returned as
        /// is.
        /// </summary>
        public static string GetParentGroup(string group)
        {
            if (string.IsNullOrEmpty(group))
            {
                return string.Empty;
            }

            group = group.RemoveTraillingSlash();
            group = group.RemoveQuotes();

            if (string.IsNullOrEmpty(group) || group.EndsWith("\\", StringComparison.Ordinal))
            {
                return group;
            }

            int index = group.LastIndexOf("\\", StringComparison.Ordinal);

            if (index < 0)
            {
                return string.Empty;
            }

            return group.Substring(0, index).NullToEmpty();
        }

        /// <summary>
        /// Reduces a selection to the entries that should move as units: top-level entries,
        /// outermost folders, and entries not inside a selected folder. Sorting puts folders before
        /// other entries and orders them by Group, so folders are in the result before the entries
        /// they contain are checked.
        /// </summary>
        public static Connection[] GetTopMostFoldersAndIndividualConnectionsFromSelection(Connection[] currentConnections)
        {
            List<Connection> result = new List<Connection>();

            foreach (var connection in currentConnections.OrderBy((t) => t.ConnectionType == ConnectionType.Group ? 0 : 1).ThenBy(c => c.Group))
            {
                bool fSkipThis = false;
                bool removeFolder = false;

                // Entries with no Group are at the root and are always kept.
                if (string.IsNullOrEmpty(connection.Group))
                {
                    result.Add(connection);
                }
                else
                {
                    // Only the removed item and the entries after it change position, so indices
                    // still to be visited stay valid.
                    for (int i = result.Count - 1; i >= 0; i--) // reverse for-each
                    {
                        Connection re = result[i];

                        if (string.IsNullOrEmpty(re.Group))
                        {
                            continue;
                        }

                        if (connection.ConnectionType == ConnectionType.Group)
                        {
                            // if the selection contains a folder and the connection result that already contains the result.list is a subfolder of the selected folder
                            if (re.Group.StartsWith(connection.Group, StringComparison.Ordinal))
                            {
                                removeFolder = true;
                                result.Remove(re);
                                result.Add(connection);
                            }
                        }

                        // if the selection contains a connection AND the selection contains the parent folder -> ignore the connection because it will be moved with the folder
                        if (re.ConnectionType == ConnectionType.Group && connection.Group.StartsWith(re.Group, StringComparison.Ordinal))
                        {
                            fSkipThis = true;
                        }
                    }

                    // The entry is added unless it has already replaced a nested folder in the
                    // loop, or it lies under a folder that is already in the result.
                    if (!removeFolder && !fSkipThis)
                    {
                        result.Add(connection);
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Joins "Group", the enum name and the subtype, keeping the subtype's case. Example:
        /// (Server, null) gives "GroupServer", and (Server, "X") gives "GroupServerX".
        /// </summary>
        public static string GetTypeID(GroupConnectionType connectionType, string connectionSubType)
        {
            if (string.IsNullOrEmpty(connectionSubType))
            {
                return "Group" + connectionType;
            }

            return "Group" + connectionType + connectionSubType;
        }

        /// <summary>
        /// Returns false when the name is empty or department filtering is off. Otherwise it
        /// returns true if any of the entry's paths is neither a department nor inside one.
        /// Example: with departments ["Sales"], "Sales\East" gives false and "Sales;HR" gives true.
        /// </summary>
        public static bool IsCrossDepartment(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                return false;
            }

            if (!ConnectionManager.DataSource.Filters.HasDepartments)
            {
                return false;
            }

            var folders = GetMultiGroups(groupName);
            var departments = ConnectionManager.DataSource.Filters.Departments;

            // Check if none of the department match an existing manager
            return folders.Any(g => !departments.Any(f => g == f || g.StartsWith(f + "\\", StringComparison.Ordinal)));
        }

        /// <summary>
        /// Templates and non-group entries are never duplicates. Any other folder found at the same
        /// path with a different ID counts as one. The silent flag hides only the duplicate
        /// warning; the protected-name check runs after it and always shows its warning.
        /// </summary>
        public static bool IsDuplicate(Connection connection, bool isTemplate, bool silent = true, ConnectionEngine engine = null)
        {
            if (isTemplate)
            {
                return false;
            }

            if (!connection.IsGroupType())
            {
                return false;
            }

            if (engine == null)
            {
                engine = EngineCurrencyManager.FromConnection(connection);
            }

            var result = engine.FindConnectionGroups(connection.Group);

            if (result != null)
            {
                foreach (var existing in result)
                {
                    if (existing.ID != connection.ID)
                    {
                        if (silent)
                        {
                            return true;
                        }

                        UIService.ShowWarningMessage(MsgResources.CantDuplicateGroupWithTheSameName);
                        return true;
                    }
                }
            }

            if (engine.Security.IsProtectedGroup(connection))
            {
                UIService.ShowWarningMessage(MsgResources.YouDontHaveTheRightToAddAGroupWithThisName);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds currentGroup, with null treated as empty, to the entry's path list if it is not
        /// already there, then rejoins with ';'. Example: "A" plus "B" gives "A;B", and "A;B" plus
        /// "A" is unchanged.
        /// </summary>
        public static void MergeMultiGroups(Connection currentConnection, string currentGroup)
        {
            if (currentConnection == null)
            {
                return;
            }

            currentGroup = currentGroup.NullToEmpty();

            var groups = GetMultiGroups(currentConnection.Group);
            var newGroup = new List<string>();

            if (!ArrayUtils.IsNullOrEmpty(groups))
            {
                newGroup.AddRange(groups);
            }

            if (newGroup.IndexOf(currentGroup) < 0)
            {
                newGroup.Add(currentGroup);
            }

            currentConnection.Group = StringUtils.Concat(newGroup.ToArray(), ";");
        }

        /// <summary>
        /// Leaves the path alone unless it has a doubled backslash or a leading or trailing one. In
        /// those cases it rebuilds the path by joining the pieces from
        /// GroupConnectionManager.SplitGroup with single backslashes.
        /// </summary>
        public static void NormalizeGroup(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(connection.Group))
            {
                return;
            }

            if (!connection.Group.Contains(@"\\") && connection.Group[0] != '\\' && connection.Group.Last() != '\\')
            {
                return;
            }

            connection.Group = string.Join(@"\", GroupConnectionManager.SplitGroup(connection.Group, true));
        }

        /// <summary>
        /// Trims trailing spaces and backslashes from each ';' part, drops repeated parts and
        /// rejoins them. Split always yields at least one part, so Aggregate has input. Null or
        /// empty is returned unchanged.
        /// </summary>
        public static string SanitizeGroup(string group)
        {
            if (string.IsNullOrEmpty(group))
            {
                return group;
            }

            return group
                .Split(';')
                .Select(t => string.IsNullOrEmpty(t) ? t : t.TrimEnd(new[] { ' ', '\\' }))
                .Distinct()
                .Aggregate((p, n) => p + ";" + n);
        }

        /// <summary>
        /// Ignores null and non-group entries; otherwise GroupDetails stores the value.
        /// </summary>
        public static void SetConnectionString(Connection connection, DataConnectionString connectionString)
        {
            if (connection == null)
            {
                return;
            }

            if (connection.ConnectionType != ConnectionType.Group)
            {
                return;
            }

            connection.GroupDetails.SetConnectionString(connectionString);
        }

        /// <summary>
        /// Writes GroupDetails.Host directly, with no check of the group type.
        /// </summary>
        public static void SetHost(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }

            connection.GroupDetails.Host = host;
        }

        public static void SetHostDomain(Connection connection, string domain)
        {
            if (connection == null)
            {
                return;
            }

            connection.GroupDetails.Domain = domain;
        }

        /// <summary>
        /// For Active Directory groups only the console password is written, which matches
        /// GetHostPassword reading the console first. Returns false only for a null entry.
        /// </summary>
        public static bool SetHostPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return false;
            }

            if (connection.GroupDetails.GroupType == GroupConnectionType.ActiveDirectory)
            {
                connection.ActiveDirectoryConsole.Password = password;
                return true;
            }

            connection.GroupDetails.Password = password;
            return true;
        }

        /// <summary>
        /// Mirrors SetHostPassword for the user name. Active Directory groups write the console
        /// value, and other groups write GroupDetails.
        /// </summary>
        public static bool SetHostUserName(Connection connection, string userName)
        {
            if (connection == null)
            {
                return false;
            }

            if (connection.GroupDetails.GroupType == GroupConnectionType.ActiveDirectory)
            {
                connection.ActiveDirectoryConsole.UserName = userName;
                return true;
            }

            connection.GroupDetails.UserName = userName;
            return true;
        }

        public static void SetHostWithPort(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }

            connection.GroupDetails.Host = host;
        }

        /// <summary>
        /// Joins the list with ';' into Group, the form that GetMultiGroups later splits.
        /// </summary>
        public static void SetMultiGroups(Connection currentConnection, string[] groupList)
        {
            if (ArrayUtils.IsNullOrEmpty(groupList))
            {
                currentConnection.Group = string.Empty;
            }
            currentConnection.Group = StringUtils.Concat(groupList, ";");
        }

        /// <summary>
        /// If any entry in connections is a folder, the selection is first cut down to its
        /// outermost folders. Each non-folder entry then keeps only its paths that start with a
        /// selected folder path; if none remain, Group is cleared. Finally DoTrimGroup rewrites
        /// paths relative to each selected folder. Example: selected "A\B" and entry "A\B\C;X" keep
        /// "A\B\C".
        /// </summary>
        public static void TrimGroupsFromSelection(Connection[] connections, Connection[] currentSelection)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return;
            }

            bool groupSelected = false;

            foreach (var connection in connections)
            {
                if (connection.IsGroupType())
                {
                    groupSelected = true;
                    break;
                }
            }

            var uniqueSelection = currentSelection;

            if (groupSelected)
            {
                uniqueSelection = GetSelectedGroups(currentSelection);
            }

            foreach (var connection in connections)
            {
                if (!connection.IsGroupType())
                {
                    List<string> newGroup = new List<string>();

                    foreach (var group in uniqueSelection)
                    {
                        var groupMain = group.GroupMain;

                        foreach (var item in connection.Groups)
                        {
                            if (!string.IsNullOrEmpty(groupMain) && item.StartsWith(groupMain, StringComparison.Ordinal))
                            {
                                newGroup.Add(item);
                            }
                        }
                    }

                    if (newGroup.Count > 0)
                    {
                        string newing = string.Empty;

                        foreach (var x in newGroup)
                        {
                            if (string.IsNullOrEmpty(newing))
                            {
                                newing += x;
                            }
                            else
                            {
                                newing += ";" + x;
                            }
                        }

                        connection.Group = newing;
                    }
                    else
                    {
                        connection.Group = string.Empty;
                    }
                }
            }

            foreach (var group in uniqueSelection)
            {
                var groupMain = group.GroupMain;
                DoTrimGroup(connections, groupMain, groupSelected);
            }
        }

        /// <summary>
        /// Replaces each shared descriptor's SvgName with its legacy name. Every later user sees
        /// the change, and nothing here switches it back.
        /// </summary>
        public static void UseLegacyImage()
        {
            foreach (var descriptor in Descriptors)
            {
                descriptor.SvgName = descriptor.SvgLegacyName;
            }
        }

        /// <summary>
        /// Rewrites the main path of each entry whose first path piece matches the folder's first
        /// piece. The folder path is replaced by its last piece, or by nothing when no folder was
        /// selected. Example: with no folder selected, "A\B\C" under "A\B" becomes "\C". The
        /// entry's other paths are then appended again after ';'.
        /// </summary>
        private static void DoTrimGroup(IEnumerable<Connection> connections, string currentGroup, bool groupSelected)
        {
            currentGroup = currentGroup.NullToEmpty();
            currentGroup = currentGroup.TrimEnd('\\');
            currentGroup = currentGroup.TrimEnd('\\');
            var strs = GroupConnectionManager.SplitGroup(currentGroup, false);
            var folder = strs[strs.Length - 1];
            var mainFolder = strs[0];
            if (!groupSelected)
            {
                folder = string.Empty;
            }

            foreach (var connection in connections)
            {
                if (string.IsNullOrEmpty(connection.Group) && string.IsNullOrEmpty(folder))
                {
                    connection.Group = string.Empty;
                    continue;
                }

                var mainGroup = GroupConnectionManager.SplitGroup(connection.GroupMain, false)[0];

                if (mainGroup != mainFolder)
                {
                    continue;
                }

                var groups = connection.Groups;
                if (!string.IsNullOrEmpty(currentGroup))
                {
                    connection.Group = connection.GroupMain.Replace(currentGroup, folder);
                }
                for (var i = 1; i < groups.Length; i++)
                {
                    connection.Group += ";" + groups[i];
                }
            }
        }

        /// <summary>
        /// Drops non-group entries. For each pair where one folder path is a prefix of the other,
        /// it drops the longer one, which leaves the outermost folders. Two paths of equal length
        /// are both kept.
        /// </summary>
        private static Connection[] GetSelectedGroups(Connection[] currentSelection)
        {
            if (ArrayUtils.IsNullOrEmpty(currentSelection))
            {
                return Array.Empty<Connection>();
            }

            var result = currentSelection.ToList();

            for (int i = 0; i < currentSelection.Length - 1; i++)
            {
                Connection current = currentSelection[i];

                if (current.ConnectionType != ConnectionType.Group)
                {
                    result.Remove(current);
                    continue;
                }

                for (int j = 1; j < currentSelection.Length; j++)
                {
                    var inner = currentSelection[j];

                    if (inner.ConnectionType != ConnectionType.Group)
                    {
                        result.Remove(inner);
                        continue;
                    }

                    var currentGroupMain = current.GroupMain;
                    var innerGroupMain = inner.GroupMain;

                    if (innerGroupMain.StartsWith(currentGroupMain, StringComparison.Ordinal) || currentGroupMain.StartsWith(innerGroupMain, StringComparison.Ordinal))
                    {
                        if (currentGroupMain.Length > innerGroupMain.Length)
                        {
                            result.Remove(current);
                        }
                        else if (innerGroupMain.Length > currentGroupMain.Length)
                        {
                            result.Remove(inner);
                        }
                    }
                }
            }


            return result.ToArray();
        }

        /// <summary>
        /// Default is created first and placed at index 0, so Find tests the folder descriptor
        /// before all others.
        /// </summary>
        private static void Load()
        {
            Default = new GroupFolderConnectionTypeDescriptor();

            Descriptors = new GroupConnectionTypeDescriptor[]
            {
                Default,
                new GroupWorkstationConnectionTypeDescriptor(),
                new GroupServerConnectionTypeDescriptor(),
                new GroupSiteConnectionTypeDescriptor(),
                new GroupTeamConnectionTypeDescriptor(),
                new GroupDeviceConnectionTypeDescriptor(),
                new GroupPrinterConnectionTypeDescriptor(),
                new GroupCustomerConnectionTypeDescriptor(),
                new GroupCompanyConnectionTypeDescriptor(),
                new GroupDatabaseConnectionTypeDescriptor(),
                new GroupIdentityConnectionTypeDescriptor(),
                new GroupDomainConnectionTypeDescriptor(),
                new GroupSoftwareConnectionTypeDescriptor(),
                new GroupCredentialsConnectionTypeDescriptor(),
                new GroupMacroScriptToolsConnectionTypeDescriptor(),
            };
        }

        /// <summary>
        /// Records groupMain in splittedGroups. Hashtable.Add throws on a repeated key, so the same
        /// groupMain must not be passed twice. Each path piece not yet in groups, keyed without its
        /// trailing backslash, is looked up in the data source engine and appended to result.
        /// </summary>
        private static void SplitGroup(string groupMain, Hashtable splittedGroups, Hashtable groups, List<Connection> result)
        {
            var splitted = Connection.SplitGroup(groupMain);
            splittedGroups.Add(groupMain, groupMain);

            foreach (var item in splitted)
            {
                if (!groups.ContainsKey(TrimSlash(item)))
                {
                    var connection = EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(item);
                    result.Add(connection);
                    groups.Add(TrimSlash(item), item);
                }
            }
        }

        /// <summary>
        /// Removes at most one trailing backslash; null and empty values come back unchanged.
        /// </summary>
        private static object TrimSlash(string item)
        {
            if (string.IsNullOrEmpty(item))
            {
                return item;
            }

            if (item.EndsWith("\\", StringComparison.Ordinal))
            {
                return item.Substring(0, item.Length - 1);
            }
            return item;
        }

        #endregion
    }

    #endregion
}
