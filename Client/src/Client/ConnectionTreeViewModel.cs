/*
 * Builds and maintains a tree of connections for a view. LoadConnectionList clears the tree and
 * its group-node cache, adds top-level root nodes (sessions, and optionally credentials and
 * session tools), creates folder nodes from backslash-separated group paths, and then appends
 * connection nodes under them, with their sub-connections when enabled. When a custom folder
 * manager is supplied, LoadConnectionListWithCustomFolderManager lays out that manager's folders
 * instead. The rootsDictionnary cache is shared by every folder-creating helper so each group path
 * is built once per root, and ClearCache must run before any rebuild. Other members search the
 * tree by id or group path, show connected or disconnected state, and move or copy connections on
 * drag and drop by rewriting their group and saving them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Business = Daldevel.RemoteDesktopManager.Business;
using Managers = Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
    /// <summary>
    /// Overrides the base list model's loading, search and connection-status methods. All node
    /// creation goes through the single ITreeList held in treeView.
    /// </summary>
    public class ConnectionTreeViewModel : BaseConnectionListViewModel
    {
        /// <summary>
        /// Root node tags are stored in Tag as boxed ints. GetConnectionRootType and both DropNode
        /// overloads treat an int tag as "a root", while folder nodes carry string paths and
        /// connection nodes carry Connection objects.
        /// </summary>
        public const int SESSION_ROOT_TAG = 0;
        public const int CREDENTIAL_ROOT_TAG = 1;
        public const int TOOL_ROOT_TAG = 2;
        /// <summary>
        /// Column positions of a node's values. GetObjectsFromConnection fills positions 0 to 4.
        /// ApplyFilteredConnection writes positions 0, 3, 4 and 8 as literals that match the name,
        /// description, status and status message constants.
        /// </summary>
        public const int COLUMN_NAME_INDEX = 0;
        public const int COLUMN_HOST_INDEX = 1;
        public const int COLUMN_USERNAME_INDEX = 2;
        public const int COLUMN_DESCRIPTION_INDEX = 3;
        public const int COLUMN_STATUS_INDEX = 4;
        public const int COLUMN_STATUS_EXPIRATION = 5;
        public const int COLUMN_CONNECTION_SECURITY = 6;
        public const int COLUMN_CONNECTION_IS_AVAILABLE_INDEX = 7;
        public const int COLUMN_STATUS_MESSAGE_INDEX = 8;



        /// <summary>
        /// Shared by every instance and read once, when the type is initialised. It gives the
        /// normal and selected image indexes for connection nodes.
        /// </summary>
        private static readonly IImageService imageService = Daldevel.RemoteDesktopManager.Kernel.ImageService;

        /// <summary>
        /// Per-root cache of folder nodes. The key is a top-level node, and its value maps a full
        /// group path such as "A\B" to the folder node for that path. Only the folder helpers fill
        /// it, and only ClearCache empties it, together with the tree.
        /// </summary>
        private readonly Dictionary<ITreeListNode, Dictionary<string, ITreeListNode>> rootsDictionnary = new Dictionary<ITreeListNode, Dictionary<string, ITreeListNode>>();


        private ITreeListNode credentialRoot;
        /// <summary>
        /// Owned by this model for its whole life. Loading clears and refills it rather than
        /// replacing it, so the reference handed out by TreeView stays valid.
        /// </summary>
        private readonly ITreeList treeView = new TreeList();

        private Daldevel.RemoteDesktopManager.ConnectionSourceContext connectionSourceContext;
        /// <summary>
        /// When true, AppendFilteredConnection does not add sub-connections, even if the
        /// LoadSubConnectionInTreeView option is on.
        /// </summary>
        private bool disableLoadSubConnectionInTreeView;
        private Daldevel.RemoteDesktopManager.Business.CustomFolderManager customFolderManager;
        private Daldevel.RemoteDesktopManager.ConnectionTreeMode mode;
        private bool showNameWithParent;
        private ITreeListNode sessionsRoot;
        private ITreeListNode sessionToolsRoot;

        /// <summary>
        /// Subscribers are attached directly to the inner tree, so they receive whatever rename
        /// notifications that tree raises.
        /// </summary>
        public event RenameNodeEventHandler NodeRenamed
        {
            add
            {
                treeView.NodeRenamed += value;
            }

            remove
            {
                treeView.NodeRenamed -= value;
            }
        }

        /// <summary>
        /// Vault mode selects the private vault engine context and every other mode selects the UI
        /// engine. That context decides which readiness flag LoadConnectionList checks and which
        /// engine GetConnectionGroup searches. A non-null customFolderManager routes
        /// LoadConnectionList to the custom folder layout.
        /// </summary>
        public ConnectionTreeViewModel(Daldevel.RemoteDesktopManager.ConnectionTreeMode mode = Daldevel.RemoteDesktopManager.ConnectionTreeMode.Normal, Daldevel.RemoteDesktopManager.Business.CustomFolderManager customFolderManager = null)
        {
            Mode = mode;
            ConnectionSourceContext = Mode == Daldevel.RemoteDesktopManager.ConnectionTreeMode.Vault
                ? Daldevel.RemoteDesktopManager.ConnectionSourceContext.PrivateVaultEngine
                : Daldevel.RemoteDesktopManager.ConnectionSourceContext.UIEngine;

            CustomFolderManager = customFolderManager;
        }


        /// <summary>
        /// Maps the tag of the node's root (its topmost ancestor that holds a tree-list node; the
        /// tree controller's own top node holds none) to its root type. The session root tag,
        /// other tags and non-tree-list nodes all give None.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.ConnectionRootType GetConnectionRootType(NSTreeNode node)
        {
            var rootNSTreeNode = node;

            // Climbs while the parent still represents a TreeListNode, so the loop ends on the
            // highest such node even when the controller adds its own top node above it.
            while (rootNSTreeNode.ParentNode?.RepresentedObject is TreeListNode)
            {
                rootNSTreeNode = rootNSTreeNode.ParentNode;
            }

            var treeListNode = rootNSTreeNode.RepresentedObject as TreeListNode;
            if (treeListNode == null)
            {
                return Daldevel.RemoteDesktopManager.ConnectionRootType.None;
            }

            // Folder nodes (string tags) and connection nodes (Connection tags) give null here, so
            // a node whose topmost tree-list ancestor is not an int-tagged root yields None.
            var tag = treeListNode.Tag as int?;
            if (tag != null)
            {
                switch (tag.Value)
                {
                    case CREDENTIAL_ROOT_TAG:
                        return Daldevel.RemoteDesktopManager.ConnectionRootType.Credential;
                    case TOOL_ROOT_TAG:
                        return Daldevel.RemoteDesktopManager.ConnectionRootType.SessionTool;
                    default:
                        return Daldevel.RemoteDesktopManager.ConnectionRootType.None;
                }
            }

            return Daldevel.RemoteDesktopManager.ConnectionRootType.None;
        }

        /// <summary>
        /// Public and settable, so changing it after construction switches which engine later loads
        /// and group lookups use.
        /// </summary>
        public Daldevel.RemoteDesktopManager.ConnectionSourceContext ConnectionSourceContext
        {
            get
            {
                return connectionSourceContext;
            }
            set
            {
                connectionSourceContext = value;
            }
        }

        public ITreeListNode CredentialsRoot
        {
            get
            {
                return credentialRoot;
            }
            private set
            {
                credentialRoot = value;
            }
        }

        public Daldevel.RemoteDesktopManager.Business.CustomFolderManager CustomFolderManager
        {
            get
            {
                return customFolderManager;
            }
            private set
            {
                customFolderManager = value;
            }
        }

        public bool DisableLoadSubConnectionInTreeView
        {
            get
            {
                return disableLoadSubConnectionInTreeView;
            }
            set
            {
                disableLoadSubConnectionInTreeView = value;
            }
        }

        public Daldevel.RemoteDesktopManager.ConnectionTreeMode Mode
        {
            get
            {
                return mode;
            }
            private set
            {
                mode = value;
            }
        }

        public ITreeListNode SessionsRoot
        {
            get
            {
                return sessionsRoot;
            }
            private set
            {
                sessionsRoot = value;
            }
        }

        public ITreeListNode SessionToolsRoot
        {
            get
            {
                return sessionToolsRoot;
            }
            private set
            {
                sessionToolsRoot = value;
            }
        }

        /// <summary>
        /// True when any one of the three group-only flags is set. LoadConnectionList then skips
        /// pre-building folders, and AppendFilteredConnection adds no connection nodes at all.
        /// </summary>
        public bool ShowGroupOnly
        {
            get
            {
                return ShowCredentialGroupOnly || ShowSessionGroupOnly || ShowSessionToolGroupOnly;
            }
        }

        public bool ShowNameWithParent
        {
            get
            {
                return showNameWithParent;
            }
            set
            {
                showNameWithParent = value;
            }
        }

        public ITreeList TreeView
        {
            get
            {
                return treeView;
            }
        }


        /// <summary>
        /// Appends to the caller's list the connections found under nodeParam by
        /// GetGroupConnections. An empty list takes them all at once. Otherwise each candidate is
        /// added only if no existing entry is == to it, so calling twice for the same node adds
        /// nothing new, at a cost of one list scan per candidate.
        /// </summary>
        public void AddGroupConnections(ITreeListNode nodeParam, List<Business.Connection> connections, bool includeConnectionGroup)
        {
            var groupConnections = this.GetGroupConnections(nodeParam, includeConnectionGroup);

            if (connections.Count == 0)
            {
                connections.AddRange(groupConnections);
                return;
            }

            foreach (var groupConnection in groupConnections)
            {
                if (connections.Exists(cur => cur == groupConnection))
                {
                    continue;
                }

                connections.Add(groupConnection);
            }
        }

        public void DropNode(TreeListNode destinationNode, Business.Connection sourceConnection,
            List<Daldevel.RemoteDesktopManager.Business.Connection> movedConnections, bool copy = false)
        {
            // The edit check runs before anything else. A refusal shows the access-denied message
            // and leaves the connection and movedConnections untouched.
            var tmp = Daldevel.RemoteDesktopManager.Managers.SecurityManager.CanEdit(sourceConnection);
            if (!tmp.Result)
            {
                Daldevel.RemoteDesktopManager.Kernel.UIService.ShowAccessDenied(tmp);
                return;
            }

            // movedConnections is shared across one drag operation. If the source is already in
            // it, the call returns before cloning or saving.
            if (movedConnections.Contains(sourceConnection))
            {
                return;
            }

            // From here on only the clone is changed and saved. The Clone call receives the
            // inverted copy flag as its first argument.
            sourceConnection = sourceConnection.Clone(!copy, true);

            // The destination's Tag decides the new group. A root or untagged node means no group
            // (empty string), a folder node gives its string path, and a connection node gives
            // that connection's GroupMain. Any other tag type returns without saving.
            if (destinationNode.Tag == null || destinationNode.Tag is int)
            {
                ChangeNode(sourceConnection, string.Empty);
            }
            else if (destinationNode.Tag is string)
            {
                ChangeNode(sourceConnection, destinationNode.Tag.ToString());
            }
            else
            {
                var destinationConnection = destinationNode.Tag as Business.Connection;
                if (destinationConnection == null) return;
                ChangeNode(sourceConnection, destinationConnection.GroupMain);
            }

            // A copy made while offline is flagged as an add, so it is recorded as a new item
            // rather than an update.
            if (copy)
            {
                if (Daldevel.RemoteDesktopManager.Managers.OfflineManager.IsOffline)
                {
                    sourceConnection.OfflineAction = Daldevel.RemoteDesktopManager.OfflineAction.Add;
                }
            }

            // The clone is saved to the connection service's current data source and then recorded
            // as handled.
            Daldevel.RemoteDesktopManager.Kernel.ConnectionService.SaveConnection(Daldevel.RemoteDesktopManager.Kernel.ConnectionService.DataSource, sourceConnection);
            movedConnections.Add(sourceConnection);
        }

        public void DropNode(ITreeListNode destinationNode, ITreeListNode sourceNode,
            List<Daldevel.RemoteDesktopManager.Business.Connection> movedConnections, bool copy = false)
        {
            // Only tagged nodes can be dragged. Untagged nodes return at once.
            if (sourceNode.Tag == null)
            {
                return;
            }

            // Collected before any tags change, with includeConnectionGroup true, so the group's
            // own connection (real or virtual) is moved along with everything beneath it.
            Daldevel.RemoteDesktopManager.Business.Connection[] connections = GetGroupConnections(sourceNode, true);

            var name = GetNodeName(sourceNode);

            // The old path is captured now because the node's Tag is overwritten further down. The
            // prefix replacement in the loop depends on this original length.
            var sourceNodeTagString = sourceNode.Tag.ToString();

            string destinationNodeTagString;

            // The destination path is built from the destination tag. Roots (null or int) give "",
            // a folder gives its path, and a connection gives its Group. A non-string tag that
            // isn't a connection returns.
            switch (destinationNode.Tag)
            {
                case null:
                case int i:
                    destinationNodeTagString = "";
                    break;

                default:
                    destinationNodeTagString = destinationNode.Tag is string ? destinationNode.Tag.ToString() : (destinationNode.Tag as Business.Connection)?.Group;
                    if (destinationNodeTagString == null) return;
                    break;
            }

            // When a named group moves to a different place, its own name is appended to the
            // destination. For example, moving "A\B" (name "B") onto "C" gives "C\B", and moving
            // it onto a root gives "B". Dropping onto the same path leaves the path unchanged.
            if (!string.IsNullOrEmpty(sourceNodeTagString) && sourceNodeTagString != destinationNodeTagString)
            {
                if (string.IsNullOrEmpty(destinationNodeTagString))
                {
                    destinationNodeTagString += name;
                }
                else
                {
                    destinationNodeTagString = destinationNodeTagString + @"\" + name;
                }
            }

            // Retags the dragged node with its new path, so later lookups by group path find it
            // where it now belongs.
            sourceNode.Tag = destinationNodeTagString;

            // ReSharper disable once ForCanBeConvertedToForeach
            for (var i = 0; i < connections.Length; i++)
            {
                if (movedConnections.Contains(connections[i]))
                {
                    continue;
                }

                // Connections already handled in this operation are skipped. Each remaining one is
                // cloned, and only the clone is changed and saved.
                var connection = connections[i].Clone(!copy, true);

                // An exact match takes the new path. A deeper connection keeps its suffix after
                // the old prefix. For example, "A\B\D" with old path "A\B" (length 3) keeps "\D"
                // and becomes "C\B\D".
                if (connection.Group == sourceNodeTagString)
                {
                    connection.Group = destinationNodeTagString;
                }
                else
                {
                    connection.Group = destinationNodeTagString + connection.Group.Substring(StringUtils.NullToEmpty(sourceNodeTagString).Length, (connection.Group.Length - StringUtils.NullToEmpty(sourceNodeTagString).Length));
                }

                // As in the single-connection overload, copies made while offline are flagged as
                // additions.
                if (copy && Daldevel.RemoteDesktopManager.Managers.OfflineManager.IsOffline)
                {
                    connection.OfflineAction = Daldevel.RemoteDesktopManager.OfflineAction.Add;
                }


                // This overload saves to ConnectionManager.DataSource, while the single-connection
                // overload saves to the connection service's DataSource.
                Daldevel.RemoteDesktopManager.Kernel.ConnectionService.SaveConnection(Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSource, connection);
                movedConnections.Add(connection);
            }
        }

        /// <summary>
        /// Searches each top-level node depth first and returns the first node whose connection has
        /// this id, whatever its group. Returns null when nothing matches.
        /// </summary>
        public object FindItem(Guid connectionId)
        {
            foreach (ITreeListNode node in treeView.Nodes)
            {
                var found = FindItem(node, connectionId, null);
                if (found != null)
                    return found;
            }

            return null;
        }

        /// <summary>
        /// Same search, but a non-null groupName also requires the connection's GroupMain to equal
        /// it. The same connection can appear under several groups.
        /// </summary>
        public override object FindItem(Guid connectionId, string groupName)
        {
            foreach (ITreeListNode node in treeView.Nodes)
            {
                var tmp = FindItem(node, connectionId, groupName);
                if (tmp != null)
                    return tmp;
            }

            return null;
        }

        /// <summary>
        /// Searches for a folder node whose string tag equals groupName exactly. An empty or null
        /// name returns the first top-level node.
        /// </summary>
        public override object FindItem(string groupName)
        {
            foreach (ITreeListNode node in treeView.Nodes)
            {
                var found = FindItem(node, groupName);
                if (found != null)
                    return found;
            }

            return null;
        }

        /// <summary>
        /// Gathers connections depth first. For a folder node (string tag) with
        /// includeConnectionGroup set, the group's own connection comes first: the engine's stored
        /// group if one exists, otherwise a virtual group connection made by the vault or UI engine
        /// depending on Mode. Then each child follows, either its Connection tag or, for
        /// non-connection children, their own recursive result.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.Connection[] GetGroupConnections(ITreeListNode nodeParam, bool includeConnectionGroup)
        {
            var connections = new List<Business.Connection>();

            if (includeConnectionGroup)
            {
                if (nodeParam.Tag is string e && e != null)
                {
                    var groupConnection = GetConnectionGroup(e);
                    if (groupConnection != null)
                    {
                        connections.Add(groupConnection);
                    }
                    else
                    {
                        connections.Add(Mode == Daldevel.RemoteDesktopManager.ConnectionTreeMode.Vault ? Daldevel.RemoteDesktopManager.Managers.ConnectionManager.CreateVirtualGroupConnection((e)) : Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager.CurrentUIEngine.GetVirtualGroupConnection((e)));
                    }
                }
            }

            // Children whose Tag isn't a Connection, such as subfolders or roots, are recursed
            // into. Only connection nodes are added directly, and their own child nodes are not
            // visited.
            foreach (ITreeListNode _node in nodeParam.Nodes)
            {
                var connection = _node.Tag as Business.Connection;
                if (connection == null)
                {
                    var childs = GetGroupConnections(_node, includeConnectionGroup);
                    if (childs.Length > 0)
                    {
                        connections.AddRange(childs);
                    }
                }
                else
                {
                    connections.Add(connection);
                }
            }

            return connections.ToArray();
        }

        public override void LoadConnectionList(Daldevel.RemoteDesktopManager.Business.Connection[] connections)
        {
            // A custom folder manager replaces the whole standard layout, and nothing below runs
            // in that case.
            if (CustomFolderManager != null)
            {
                this.LoadConnectionListWithCustomFolderManager(connections);
                return;
            }

            using (DebugStopwatchManager.Create(nameof(ConnectionTreeViewModel), true, ProfilerLevel.Normal))
            {
                // A null list is treated as empty, so the root placeholders are still built.
                if (connections == null)
                {
                    connections = new Business.Connection[0];
                }

                using (var generalProfiler = DebugStopwatchManager.Create("LoadItems", true, ProfilerLevel.Normal))
                using (var extractGroupProfiler = DebugStopwatchManager.Create("Extract Group", generalProfiler, start: false, level: ProfilerLevel.Normal))
                using (var loadingProfiler = DebugStopwatchManager.Create("Loading", generalProfiler, start: false, level: ProfilerLevel.Normal))
                using (var sortProfiler = DebugStopwatchManager.Create("Sort", generalProfiler, start: false, level: ProfilerLevel.Normal))
                {
                    try
                    {
                        // The tree and its folder cache are cleared before anything else, so every
                        // path below starts from an empty tree.
                        ClearCache();

                        // Without registration, or with an enterprise data source on a
                        // non-enterprise edition, the tree shows a single message node. The
                        // finally block still refreshes the view.
                        if (!Daldevel.RemoteDesktopManager.Managers.RegistrationManager.IsReady() || (Daldevel.RemoteDesktopManager.Managers.DataSourceManager.DataSource.IsEnterpriseDataSource && !Daldevel.RemoteDesktopManager.Managers.RegistrationManager.IsEnterpriseEdition))
                        {
                            var item = DummyItem(UIResources.lblNoEnterpriseLicenseFound, null);
                            return;
                        }

                        // The readiness flag comes from the private connection service in the
                        // private vault context and from the connection manager otherwise. Offline
                        // mode overrides a not-ready state.
                        var isConnectionReady = Daldevel.RemoteDesktopManager.Managers.ConnectionManager.IsReady;
                        if (ConnectionSourceContext == Daldevel.RemoteDesktopManager.ConnectionSourceContext.PrivateVaultEngine)
                        {
                            isConnectionReady = Daldevel.RemoteDesktopManager.Kernel.PrivateConnectionService.IsReady;
                        }


                        if (!isConnectionReady && !Daldevel.RemoteDesktopManager.Managers.OfflineManager.IsOffline)
                        {
                            // Not ready and not offline: a single message node says the repository
                            // is locked or that there is no connection.
                            var item = DummyItem(Daldevel.RemoteDesktopManager.Managers.RepositoryManager.IsLocked ? UIResources.lblLocked : UIResources.lblNotConnected, null);
                            return;
                        }

                        // Each root is reset to null first, so a root that isn't created in this
                        // load isn't left pointing at a node from the cleared tree.
                        SessionsRoot = null;
                        if (CanLoadSessionRoot(connections))
                        {
                            var groupName = GetSessionRootName();
                            SessionsRoot = DummyItem(groupName, null);
                            SessionsRoot.Tag = SESSION_ROOT_TAG;
                        }

                        CredentialsRoot = null;
                        // A separate credentials root exists only when credentials aren't merged
                        // into sessions, or when only credential groups are shown. With merging
                        // on, credential groups and entries go under SessionsRoot.
                        if (!Daldevel.RemoteDesktopManager.Managers.DataSourceManager.MergeCredentials || this.ShowCredentialGroupOnly)
                        {
                            if (CanLoadCredentialRoot(connections))
                            {
                                CredentialsRoot = DummyItem(UIResources.gbCredentials, null);
                                CredentialsRoot.Tag = CREDENTIAL_ROOT_TAG;
                            }
                        }

                        SessionToolsRoot = null;
                        // The session tools root follows the same rule, based on the
                        // MergeSessionTools setting and the session-tool-only flag.
                        if (!Daldevel.RemoteDesktopManager.Managers.DataSourceManager.MergeSessionTools || this.ShowSessionToolGroupOnly)
                        {
                            if (CanLoadSessionToolRoot(connections))
                            {
                                SessionToolsRoot = DummyItem(BusinessResources.ConnectionType_TypingMacros, null);
                                SessionToolsRoot.Tag = TOOL_ROOT_TAG;
                            }
                        }

                        // With no connections the tree holds only the roots created above.
                        if (connections.Length == 0)
                        {
                            return;
                        }


                        // When unfiltered, every group folder is built up front from the group
                        // list, so groups with no matching entries still appear. The filtered
                        // branch below builds folders only from connections that passed the
                        // filter.
                        if (!IsFiltered)
                        {
                            if (!ShowGroupOnly)
                            {
                                extractGroupProfiler.Run(true);

                                // Credential and session-tool groups are routed to their own root
                                // unless merged. Other groups go to the root chosen by
                                // GetRootByConnection and carry their group connection, so the
                                // folder takes its icon and values.
                                foreach (var connection in Daldevel.RemoteDesktopManager.Managers.GroupConnectionManager.GetConnectionGroupList(connections, ShowCredentialGroupOnly, LoadCredentialsInSessions))
                                {
                                    switch (connection.ConnectionType)
                                    {
                                        case Daldevel.RemoteDesktopManager.ConnectionType.Credential:
                                            if (Daldevel.RemoteDesktopManager.Managers.DataSourceManager.MergeCredentials)
                                            {
                                                AppendGroupOrRelatedNode(SessionsRoot, connection.GroupMain, null);
                                            }
                                            else
                                            {
                                                AppendGroupOrRelatedNode(CredentialsRoot, connection.GroupMain, null);
                                            }
                                            break;

                                        case Daldevel.RemoteDesktopManager.ConnectionType.SessionTool:
                                            if (Daldevel.RemoteDesktopManager.Managers.DataSourceManager.MergeSessionTools)
                                            {
                                                AppendGroupOrRelatedNode(SessionsRoot, connection.GroupMain, null);
                                            }
                                            else
                                            {
                                                AppendGroupOrRelatedNode(SessionToolsRoot, connection.GroupMain, null);
                                            }
                                            break;

                                        default:
                                            var node = GetRootByConnection(connection);
                                            AppendGroupOrRelatedNode(node, connection.GroupMain, GetConnectionRoot(connection));
                                            break;
                                    }
                                }
                                extractGroupProfiler.Pause();
                            }
                        }

                        // Connection nodes are then inserted at index 0 of their parent. Reversing
                        // first restores the original order within each parent: [a,b,c] becomes
                        // [c,b,a], and prepending each gives a, b, c. Array.Reverse reorders the
                        // caller's array in place.
                        if (Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.ShowTreeViewGroupLast)
                        {
                            Array.Reverse(connections);
                        }

                        loadingProfiler.Run(false);
                        if (IsFiltered)
                        {
                            // Only connections that pass Include remain. The credentials and tools
                            // roots are removed when nothing loadable is left for them.
                            connections = connections.Where(Include).ToArray();

                            if (CredentialsRoot != null)
                            {
                                if (!CanLoadCredentialRoot(connections))
                                {
                                    treeView.RemoveNode(CredentialsRoot);
                                }
                            }

                            if (SessionToolsRoot != null)
                            {
                                if (!CanLoadSessionToolRoot(connections))
                                {
                                    treeView.RemoveNode(SessionToolsRoot);
                                }
                            }

                            foreach (var connection in Daldevel.RemoteDesktopManager.Managers.GroupConnectionManager.GetConnectionGroupList(connections.ToArray(), ShowCredentialGroupOnly, LoadCredentialsInSessions))
                            {

                                // Groups holding only credentials or only session tools are
                                // skipped here unless merged, because the two loops below build
                                // them under their own roots.
                                if (connection.GroupDetails.IsCredendialOnly)
                                {
                                    if (!Daldevel.RemoteDesktopManager.Managers.DataSourceManager.MergeCredentials)
                                    {
                                        continue;
                                    }
                                }

                                if (connection.GroupDetails.IsSessionToolOnly)
                                {
                                    if (!Daldevel.RemoteDesktopManager.Managers.DataSourceManager.MergeSessionTools)
                                    {
                                        continue;
                                    }
                                }

                                var node = GetRootByConnection(connection);
                                AppendGroupOrRelatedNode(node, connection.GroupMain, GetConnectionRoot(connection));
                            }

                            if (!Daldevel.RemoteDesktopManager.Managers.DataSourceManager.MergeCredentials)
                            {
                                foreach (var connection in Daldevel.RemoteDesktopManager.Managers.GroupConnectionManager.GetCredentialGroupList(connections))
                                {
                                    AppendGroupOrRelatedNode(CredentialsRoot, connection.GroupMain, GetConnectionRoot(connection));
                                }
                            }

                            if (!Daldevel.RemoteDesktopManager.Managers.DataSourceManager.MergeSessionTools)
                            {
                                foreach (var connection in Daldevel.RemoteDesktopManager.Managers.GroupConnectionManager.GetSessionToolGroupList(connections))
                                {
                                    AppendGroupOrRelatedNode(SessionToolsRoot, connection.GroupMain, GetConnectionRoot(connection));
                                }
                            }
                        }


                        // Every remaining connection is offered to AppendFilteredConnection, which
                        // rejects those failing Include, builds the folder path, and adds nodes
                        // only for non-group connections.
                        foreach (var connection in connections)
                        {
                            switch (connection.ConnectionType)
                            {
                                case Daldevel.RemoteDesktopManager.ConnectionType.Credential:
                                    if (Daldevel.RemoteDesktopManager.Managers.DataSourceManager.MergeCredentials)
                                    {
                                        this.AppendFilteredConnection(SessionsRoot, null, connection);
                                    }
                                    else
                                    {
                                        this.AppendFilteredConnection(CredentialsRoot, null, connection);
                                    }
                                    break;
                                case Daldevel.RemoteDesktopManager.ConnectionType.SessionTool:
                                    if (Daldevel.RemoteDesktopManager.Managers.DataSourceManager.MergeSessionTools)
                                    {
                                        this.AppendFilteredConnection(SessionsRoot, null, connection);
                                    }
                                    else
                                    {
                                        this.AppendFilteredConnection(SessionToolsRoot, null, connection);
                                    }
                                    break;
                                default:
                                    // Group-type connections are logged differently, but both
                                    // kinds follow the same append path.
                                    if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group)
                                    {
                                        Daldevel.RemoteDesktopManager.Managers.LogManager.LogDebug($"Load Virtual Group {connection.Name}; ID:{connection.ID}", Daldevel.RemoteDesktopManager.DebugLevel.Trace, false);
                                    }
                                    else
                                    {
                                        Daldevel.RemoteDesktopManager.Managers.LogManager.LogDebug($"Load Connection {connection.Name}; ID:{connection.ID}", Daldevel.RemoteDesktopManager.DebugLevel.Trace, false);
                                    }

                                    var root = GetRootByConnection(connection);

                                    this.AppendFilteredConnection(root, null, connection);
                                    break;
                            }
                        }

                        loadingProfiler.Pause();

                        // A sort step runs only when a filter text is set.
                        if (!string.IsNullOrEmpty(Filter))
                        {
                            sortProfiler.Run(false);
                            ApplyFilterSort();
                            sortProfiler.Pause();
                        }
                    }
                    finally
                    {
                        // Runs on every exit, including the early returns that show a message
                        // node, so the view always reflects the cleared or rebuilt tree.
                        treeView.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Adds group folders only. It neither clears the tree nor creates roots, so the roots must
        /// already exist; a null root makes AppendDummyNodeSession return null without adding
        /// anything. When only credential groups are shown, general groups go under
        /// CredentialsRoot.
        /// </summary>
        public void LoadGroups(Daldevel.RemoteDesktopManager.Business.Connection[] connections)
        {
            foreach (var connection in Daldevel.RemoteDesktopManager.Managers.GroupConnectionManager.GetConnectionGroupList(connections, ShowCredentialGroupOnly, LoadCredentialsInSessions))
            {
                switch (connection.ConnectionType)
                {
                    case Daldevel.RemoteDesktopManager.ConnectionType.Credential:
                        AppendGroupOrRelatedNode(CredentialsRoot, connection.GroupMain, null);
                        break;

                    case Daldevel.RemoteDesktopManager.ConnectionType.SessionTool:
                        AppendGroupOrRelatedNode(SessionToolsRoot, connection.GroupMain, null);
                        break;

                    default:
                        if (ShowCredentialGroupOnly)
                        {
                            AppendGroupOrRelatedNode(CredentialsRoot, connection.GroupMain, GetConnectionRoot(connection));
                        }
                        else
                        {
                            AppendGroupOrRelatedNode(SessionsRoot, connection.GroupMain, GetConnectionRoot(connection));
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Stops at the first top-level subtree where the recursive overload reports a match, so at
        /// most one node is marked.
        /// </summary>
        public override void UpdateConnectedConnection(Guid id, string groupName, string remoteAppName)
        {
            foreach (ITreeListNode node in treeView.Nodes)
            {
                if (UpdateConnectedConnection(id, groupName, remoteAppName, node))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Same walk as the connected case, but it restores the node's normal look instead of
        /// marking it.
        /// </summary>
        public override void UpdateDisconnectedConnection(Guid id, string groupName, string remoteAppName)
        {
            foreach (ITreeListNode node in treeView.Nodes)
            {
                if (UpdateDisconnectConnection(id, groupName, remoteAppName, node))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Recomputes the session root label, for example after the filter or favorites state
        /// changes. It applies only when the root is a concrete TreeListNode.
        /// </summary>
        public void UpdateRoot()
        {
            var node = sessionsRoot as TreeListNode;
            if (node != null) node.Name = GetSessionRootName().ToNSString();
        }

        private static ITreeListNode FindItem(ITreeListNode node, Guid connectionId, string name)
        {
            // An empty id never matches, so the whole search returns null at once. Pre-order: the
            // node itself is tested before its children.
            if (connectionId == Guid.Empty || node == null)
            {
                return null;
            }

            var item = node.Tag as Daldevel.RemoteDesktopManager.Business.Connection;
            if (item != null)
            {
                if (item.ID == connectionId)
                {
                    if (name == null || name.Equals(item.GroupMain))
                    {
                        return node;
                    }
                }
            }

            foreach (ITreeListNode child in node.Nodes)
            {
                var found = FindItem(child, connectionId, name);
                if (found != null)
                    return found;
            }

            return null;
        }

        private static ITreeListNode FindItem(ITreeListNode node, string name)
        {
            if (node == null)
            {
                return null;
            }

            // An empty name returns the first top-level node of the tree that contains node,
            // whichever subtree the search started in.
            if (string.IsNullOrEmpty(name))
            {
                return node.TreeList.Nodes[0];
            }

            if (node.Tag is string groupName)
            {
                if (groupName == name)
                {
                    return node;
                }
            }

            foreach (ITreeListNode child in node.Nodes)
            {
                var found = FindItem(child, name);
                if (found != null)
                    return found;
            }

            return null;
        }

        /// <summary>
        /// The target group's add permission is checked first. On refusal the connection is left
        /// unchanged, but the caller carries on.
        /// </summary>
        private static void ChangeNode(Daldevel.RemoteDesktopManager.Business.Connection connection, string newValue)
        {
            var tmp = Daldevel.RemoteDesktopManager.Managers.SecurityManager.CanAddInGroup(newValue);
            if (!tmp.Result)
            {
                Daldevel.RemoteDesktopManager.Kernel.UIService.ShowAccessDenied(tmp);
                return;
            }

            // A connection in a single group has Group equal to GroupMain and is simply
            // reassigned. Otherwise the multi-group list is rebuilt with GroupMain replaced by
            // newValue, and the other groups are kept.
            if (connection.Group == connection.GroupMain)
            {
                connection.Group = newValue;
                return;
            }

            var group = new List<string>(Daldevel.RemoteDesktopManager.Managers.GroupConnectionTypeManager.GetMultiGroups(connection.Group));
            group.Remove(connection.GroupMain);
            group.Add(newValue);
            Daldevel.RemoteDesktopManager.Managers.GroupConnectionTypeManager.SetMultiGroups(connection, group.ToArray());
        }

        /// <summary>
        /// A negative index means no image. Without a normal image the node keeps its current
        /// indexes. Without a selected image the selected index copies the normal one.
        /// </summary>
        private static void ApplyConnectionIconTag(ITreeListNode node, Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            var index = imageService.GetImageIndex(connection, false);
            var index2 = imageService.GetImageIndex(connection, true);

            if (index > -1)
            {
                node.ImageIndex = index;

                if (index2 > -1)
                {
                    node.SelectImageIndex = index2;
                }
                else
                {
                    node.SelectImageIndex = node.ImageIndex;
                }
            }
        }

        private static void ApplyFilterSort()
        {
        }

        /// <summary>
        /// Node changes are marshalled through UIService.Invoke. This undoes
        /// MarkSessionNodeAsConnected by taking indexes from ImageManager again and clearing bold.
        /// </summary>
        private static void ApplyRootItem(ITreeListNode node)
        {
            //Master thread
            Daldevel.RemoteDesktopManager.Kernel.UIService.Invoke(() =>
            {
                var connection = node.Tag as Daldevel.RemoteDesktopManager.Business.Connection;

                node.ImageIndex = Daldevel.RemoteDesktopManager.Managers.ImageManager.GetImageIndex(connection, false);
                node.SelectImageIndex = Daldevel.RemoteDesktopManager.Managers.ImageManager.GetImageIndex(connection, true);
                node.Bold = false;
            });
        }

        /// <summary>
        /// Empty or null strings sort before non-empty ones, and two empty ones are equal.
        /// Otherwise the UseDefaultSort option picks string.CompareTo (culture-sensitive) or the
        /// alphanumeric comparator.
        /// </summary>
        private static int CompareNodeByGroup(string x, string y)
        {
            if (string.IsNullOrEmpty(x))
            {
                if (string.IsNullOrEmpty(y))
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(y))
                {
                    return 1;
                }
            }

            if (Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.UseDefaultSort)
            {
                return StringUtils.NullToEmpty(x).CompareTo(StringUtils.NullToEmpty(y));
            }

            return Daldevel.RemoteDesktopManager.Business.AlphaNumericComparator.Compare(StringUtils.NullToEmpty(x), StringUtils.NullToEmpty(y));
        }

        /// <summary>
        /// Returns null both for a null node and for a node whose tag isn't a Connection.
        /// </summary>
        private static Daldevel.RemoteDesktopManager.Business.Connection GetConnection(ITreeListNode node)
        {
            if (node == null)
            {
                return null;
            }

            return node.Tag as Daldevel.RemoteDesktopManager.Business.Connection;
        }

        /// <summary>
        /// Top-level nodes get the fixed root image indexes from ApplyIconTag. Child nodes created
        /// here keep the tree's defaults.
        /// </summary>
        private ITreeListNode DummyItem(string name, ITreeListNode parent)
        {
            ITreeListNode node;

            if (parent == null)
            {
                node = treeView.AppendNode(new[] { name }, null);
                ApplyIconTag(node);
            }
            else
            {
                node = treeView.AppendNode(new[] { name }, parent);
            }

            return node;
        }

        /// <summary>
        /// Tree and cache must be cleared together. A cache that outlives the tree would hand back
        /// folder nodes that are no longer in it.
        /// </summary>
        private void ClearCache()
        {
            treeView.Clear(null);
            rootsDictionnary.Clear();
        }

        /// <summary>
        /// Passes group connections through and maps everything else to null, so only groups lend
        /// their icon and values to the folder node built for them.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.Connection GetConnectionRoot(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            if (connection == null || connection.ConnectionType != Daldevel.RemoteDesktopManager.ConnectionType.Group)
            {
                return null;
            }

            return connection;
        }
    
        /// <summary>
        /// Searches the private vault engine in that context and the data source engine otherwise,
        /// passing true as the second argument. Null means the engine holds no stored group for
        /// that path.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.Connection GetConnectionGroup(string groupName)
        {
            return ConnectionSourceContext == Daldevel.RemoteDesktopManager.ConnectionSourceContext.PrivateVaultEngine ? Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager.PrivateVaultEngine.FindConnectionGroup(groupName, true) : Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(groupName, true);
        }

        /// <summary>
        /// Null node or connection does nothing. The name column is replaced only when
        /// GroupNameFormatted differs from GroupMain, using FileManager.GetFileName on it. Status
        /// is written only when it isn't the default. The status message is always written.
        /// Description is written only when non-empty.
        /// </summary>
        private void ApplyFilteredConnection(ITreeListNode node, Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            if (node == null || connection == null)
            {
                return;
            }

            ApplyConnectionIconTag(node, connection);

            if (connection.GroupMain != connection.GroupNameFormatted)
            {
                node.SetValue(0, Daldevel.RemoteDesktopManager.Managers.FileManager.GetFileName(connection.GroupNameFormatted));
            }

            if (!ConnectionStatusManager.IsDefault(connection.Status))
            {
                node.SetValue(4, Daldevel.RemoteDesktopManager.Managers.ConnectionStatusManager.GetConnectionStatusBehavior(connection));
            }

            node.SetValue(8, connection.StatusMessage);

            if (!string.IsNullOrEmpty(connection.Description))
            {
                node.SetValue(3, connection.Description);
            }
        }

        /// <summary>
        /// Fixed image indexes that ImageIndex and SelectImageIndex use for top-level nodes.
        /// </summary>
        private void ApplyIconTag(ITreeListNode node)
        {
            node.ImageIndex = 6;
            node.SelectImageIndex = 7;
        }

        /// <summary>
        /// Empty group names add nothing. Otherwise the folder chain for the path is ensured, and
        /// the connection's values go on the last folder.
        /// </summary>
        private void AppendGroupOrRelatedNode(ITreeListNode node, string groupName, Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                return;
            }

            var dummy = AppendDummyNodeSession(node, groupName, connection);
        }

        /// <summary>
        /// One-level, cached folder creation used by FindTreeNodeCustomFolder. The key is the full
        /// path and the node shows only the segment name. A cached path returns its existing node,
        /// so repeated calls never duplicate a folder under the same root.
        /// </summary>
        private ITreeListNode AppendDummyNode(ITreeListNode node, string groupName, string name)
        {
            if (node == null)
            {
                return null;
            }

            var key = groupName;

            // The cache is per root, so the same path under different roots gives separate nodes.
            var rootDictionary = GetRootDictionary(node);

            if (rootDictionary.ContainsKey(key))
            {
                return rootDictionary[key];
            }

            var nextItemNode = node.Nodes.AppendNode(new object[] { name }, null);
            nextItemNode.Tag = key;
            nextItemNode.ImageIndex = 0;
            nextItemNode.SelectImageIndex = 1;

            if (!rootDictionary.ContainsKey(groupName))
            {
                rootDictionary.Add(key, nextItemNode);
            }

            return nextItemNode;
        }

        /// <summary>
        /// Picks the root for a group connection. Credential-only groups go to CredentialsRoot and
        /// session-tool-only groups to SessionToolsRoot, each only when that kind isn't merged.
        /// Everything else, including null, goes to the sessions root. The result can be null when
        /// the chosen root wasn't created in this load.
        /// </summary>
        private ITreeListNode GetRootByConnection(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            if (connection == null)
            {
                return this.sessionsRoot;
            }

            if (!Daldevel.RemoteDesktopManager.Managers.DataSourceManager.MergeCredentials)
            {
                if (connection.GroupDetails.IsCredendialOnly)
                {
                    return CredentialsRoot;
                }
            }
            if (!Daldevel.RemoteDesktopManager.Managers.DataSourceManager.MergeSessionTools)
            {
                if (connection.GroupDetails.IsSessionToolOnly)
                {
                    return this.SessionToolsRoot;
                }
            }

            return sessionsRoot;
        }

        /// <summary>
        /// Any node maps to its topmost ancestor, and a top-level node is its own key. An inner map
        /// is created on first use, so this never returns null.
        /// </summary>
        private Dictionary<string, ITreeListNode> GetRootDictionary(ITreeListNode node)
        {
            var rootNode = node;

            if (rootNode.ParentNode != null)
            {
                rootNode = rootNode.RootNode;
            }

            if (!rootsDictionnary.ContainsKey(rootNode))
            {
                rootsDictionnary.Add(rootNode, new Dictionary<string, ITreeListNode>());
            }

            return rootsDictionnary[rootNode];
        }

        /// <summary>
        /// Reads column 0 as a string, which gives null when that value is not a string.
        /// </summary>
        private string GetNodeName(ITreeListNode node)
        {
            return node.GetValue(0) as string;
        }

        /// <summary>
        /// Label precedence: data source name, or the generic session list label when data source
        /// names are hidden. When ready or offline and a root connection exists, its name replaces
        /// that, or, for a default or unnamed root, the data source name adjusted by repository.
        /// Vault and Favorites modes then override it, and filter and favorites suffixes are
        /// appended. For example, data source "Main" with repository "Team" under
        /// LocalAndRepository gives "Main (Team)".
        /// </summary>
        private string GetSessionRootName()
        {
            try
            {
                var name = Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSource.Name;

                if (!Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.ShowDataSourceNameInTreeView && Daldevel.RemoteDesktopManager.Managers.ApplicationManager.IsRemoteDesktopManager)
                {
                    name = Daldevel.RemoteDesktopManager.Properties.UIResources.gbSessionList;
                }
                else if (Daldevel.RemoteDesktopManager.Managers.ConnectionManager.IsReadyOrOffline())
                {
                    var rootConnection = Daldevel.RemoteDesktopManager.Managers.RootConnectionManager.HasRootConnection || Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSource.SupportDynamicRootCreation ? Daldevel.RemoteDesktopManager.Managers.RootConnectionManager.RootConnection : null;
                    if (rootConnection != null)
                    {
                        if (string.Equals(rootConnection.Name, Daldevel.RemoteDesktopManager.Managers.RootConnectionManager.DEFAULT_ROOT_NAME, StringComparison.CurrentCultureIgnoreCase) || rootConnection.Name == string.Empty)
                        {
                            name = Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSource.Name;

                            if (Daldevel.RemoteDesktopManager.Managers.RepositoryManager.IsNoneRepositoryCurrent)
                            {
                                name = UIResources.lblNoSharedVaultsAvailable;
                            }
                            else if (Daldevel.RemoteDesktopManager.Managers.RepositoryManager.Repository != null)
                            {
                                // The user option wins unless it is None, in which case the data
                                // source setting decides. Local keeps the data source name, and
                                // Repository uses the repository name alone.
                                switch (Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.DefaultVaultRootLabel != Daldevel.RemoteDesktopManager.VaultRootLabel.None ? Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.DefaultVaultRootLabel : Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSourceSettings.DefaultVaultRootLabel)
                                {
                                    case Daldevel.RemoteDesktopManager.VaultRootLabel.Local:
                                        break;
                                    case Daldevel.RemoteDesktopManager.VaultRootLabel.Repository:
                                        name = Daldevel.RemoteDesktopManager.Managers.RepositoryManager.RepositoryName;
                                        break;
                                    case Daldevel.RemoteDesktopManager.VaultRootLabel.LocalAndRepository:
                                    default:
                                        // The repository is appended only when it isn't the one
                                        // whose name equals the default label.
                                        if (Daldevel.RemoteDesktopManager.Managers.RepositoryManager.Repository.Name != Daldevel.RemoteDesktopManager.Properties.UIResources.lblDefault)
                                        {
                                            name = name + " (" + Daldevel.RemoteDesktopManager.Managers.RepositoryManager.Repository.Name + ")";
                                        }
                                        break;
                                }
                            }
                        }
                        else
                        {
                            name = rootConnection.Name;
                        }
                    }
                }

                switch (this.Mode)
                {
                    case Daldevel.RemoteDesktopManager.ConnectionTreeMode.Vault:
                        name = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuPrivateVault;
                        break;
                    case Daldevel.RemoteDesktopManager.ConnectionTreeMode.Favorites:
                        name = Daldevel.RemoteDesktopManager.Properties.UIResources.lblFavorites;
                        break;
                }

                if (IsFiltered)
                {
                    name = name + " - " + Daldevel.RemoteDesktopManager.Properties.UIResources.lblFilteredWithParenthesis;
                }

                if (IsFavorites)
                {
                    name = name + " | " + Daldevel.RemoteDesktopManager.Properties.UIResources.lblFavoritesOnly;
                }

                return name;
            }
            catch (Business.Exceptions.RootException)
            {
                return UIResources.lblNotConnected;
            }
        }

        /// <summary>
        /// Returns null on an empty tree. An empty groupName gives the first top-level node, and
        /// any other path is built or found under that node through AppendDummyNodeSession.
        /// </summary>
        private ITreeListNode FindGroupNode(string groupName, bool create)
        {
            if (treeView.Nodes.Length == 0)
            {
                return null;
            }

            var node = treeView.Nodes[0];

            if (!string.IsNullOrEmpty(groupName))
            {
                node = AppendDummyNodeSession(treeView.Nodes[0], groupName, null);
            }

            return node;
        }

        /// <summary>
        /// Bold follows the UseBoldFontInTreeView option. Both image indexes are set to the same
        /// fixed value, which ApplyRootItem later replaces.
        /// </summary>
        private void MarkSessionNodeAsConnected(ITreeListNode node)
        {
            node.Bold = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.UseBoldFontInTreeView;
            node.ImageIndex = 2;
            node.SelectImageIndex = 2;
        }

        /// <summary>
        /// Comparison rules, in order: nulls first; group connections before other connections;
        /// differing parent groups, where an ancestor group sorts first (parent1 "A\B" starting
        /// with connection2's GroupMain "A" returns 1) and other parents are compared by name;
        /// among groups, higher SortPriority first; and finally GroupMain by name.
        /// </summary>
        private int SortConnection(Daldevel.RemoteDesktopManager.Business.Connection connection1, Daldevel.RemoteDesktopManager.Business.Connection connection2)
        {
            if (connection1 == null)
            {
                if (connection2 == null) return 0;
            }

            if (connection1 == null) return -1;
            if (connection2 == null) return 1;

            if (connection1.ConnectionType == ConnectionType.Group)
            {
                if (connection2.ConnectionType != ConnectionType.Group) return -1;
            }

            if (connection2.ConnectionType == ConnectionType.Group)
            {
                if (connection1.ConnectionType != ConnectionType.Group) return 1;
            }

            var parent1 = Daldevel.RemoteDesktopManager.Managers.GroupConnectionTypeManager.GetParentGroup(connection1.GroupMain);
            var parent2 = Daldevel.RemoteDesktopManager.Managers.GroupConnectionTypeManager.GetParentGroup(connection2.GroupMain);

            if (parent1 != parent2)
            {
                if (parent1.StartsWith(StringUtils.NullToEmpty(connection2.GroupMain)))
                {
                    return 1;
                }
                else if (parent2.StartsWith(StringUtils.NullToEmpty(connection1.GroupMain)))
                {
                    return -1;
                }
                else
                {
                    return CompareNodeByGroup(parent1, parent2);
                }
            }

            if (connection1.ConnectionType == ConnectionType.Group)
            {
                if (connection2.ConnectionType == ConnectionType.Group)
                {
                    var v1 = connection1.SortPriority;
                    var v2 = connection2.SortPriority;

                    if (connection1.ConnectionType != ConnectionType.Group) v1 = 0;
                    if (connection2.ConnectionType != ConnectionType.Group) v2 = 0;

                    if (v1 > v2)
                    {
                        return -1;
                    }

                    if (v1 < v2)
                    {
                        return 1;
                    }
                }
            }

            return CompareNodeByGroup(connection1.GroupMain, connection2.GroupMain);
        }

        /// <summary>
        /// Builds values for column positions 0 to 4 only. The name shows either the
        /// parent-qualified name or the formatted name, depending on ShowNameWithParent.
        /// </summary>
        private object[] GetObjectsFromConnection(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            var objArray = new object[5];
            objArray[0] = ShowNameWithParent ? connection.NameWithParent : connection.NameFormatted;
            objArray[1] = connection.Host;
            objArray[2] = Daldevel.RemoteDesktopManager.Kernel.ConnectionTypeService.GetHostUserName(connection, false);
            objArray[3] = connection.Description;
            objArray[4] = Daldevel.RemoteDesktopManager.Managers.ConnectionStatusManager.GetConnectionStatusBehavior(connection);
            return objArray;
        }

        /// <summary>
        /// Removes a single trailing backslash: "A\B\" becomes "A\B", and "A\\" becomes "A\". Null
        /// and empty input are returned unchanged.
        /// </summary>
        private string RemoveTrailingBackSlash(string group)
        {
            if (string.IsNullOrEmpty(group))
            {
                return group;
            }

            if (group.EndsWith(@"\"))
            {
                return group.Substring(0, group.Length - 1);
            }

            return group;
        }

        /// <summary>
        /// A node is marked only when id, remote app, group, embedded-open state and data source
        /// all match, which limits marking to the current data source's tab. Returns true at the
        /// first marked node so the caller stops searching.
        /// </summary>
        private bool UpdateConnectedConnection(Guid id, string groupName, string remoteAppName, ITreeListNode node)
        {
            var connection = node.Tag as Business.Connection;
            if (connection != null)
            {
                if (connection.ID == id && connection.IsRemoteApp(remoteAppName))
                {
                    if (groupName == connection.GroupMain)
                    {
                        if (Daldevel.RemoteDesktopManager.Managers.OpenedConnectionManager.IsOpenedEmbedded(connection))
                        {
                            if (connection.DataSourceID == Daldevel.RemoteDesktopManager.Kernel.ConnectionService.DataSource.ID)
                            {
                                MarkSessionNodeAsConnected(node);
                                return true;
                            }
                        }
                    }
                }
            }

            foreach (TreeListNode subNode in node.Nodes)
            {
                if (UpdateConnectedConnection(id, groupName, remoteAppName, subNode))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Needs only id, remote app and group to match before restoring the look. Unlike the
        /// connected case, it doesn't check embedded state or data source.
        /// </summary>
        private bool UpdateDisconnectConnection(Guid id, string groupName, string remoteAppName, ITreeListNode node)
        {
            var connection = node.Tag as Business.Connection;
            if (connection != null)
            {
                if (connection.ID == id)
                {
                    if (connection.IsRemoteApp(remoteAppName) && connection.GroupMain == groupName)
                    {
                        ApplyRootItem(node);
                        return true;
                    }
                }
            }

            foreach (TreeListNode subNode in node.Nodes)
            {
                if (UpdateDisconnectConnection(id, groupName, remoteAppName, subNode))
                {
                    return true;
                }
            }

            return false;
        }

        #region LoadConnectionListWithCustomFolderManager  

        /// <summary>
        /// Runs the same licence and readiness checks as the standard path, then builds only a
        /// sessions root. Folders come from CustomFolderManager sorted by name ignoring case, and
        /// each folder lists connection ids. Matching connections are taken out of the pool, ids
        /// with no match are rebuilt from the folder's payload, and whatever remains is placed
        /// directly under the root, sorted by formatted name.
        /// </summary>
        private void LoadConnectionListWithCustomFolderManager(Business.Connection[] connections)
        {
            using (DebugStopwatchManager.Create(nameof(ConnectionTreeViewModel), true, ProfilerLevel.Normal))
            {
                Daldevel.RemoteDesktopManager.Managers.LogManager.LogDebug($"Connection({connections.Length})", Daldevel.RemoteDesktopManager.DebugLevel.Trace, false);
                using (DebugStopwatchManager.Create("LoadItems", true, ProfilerLevel.Normal))
                {
                    try
                    {
                        this.ClearCache();

                        if (!Daldevel.RemoteDesktopManager.Managers.RegistrationManager.IsReady() || (Daldevel.RemoteDesktopManager.Managers.DataSourceManager.DataSource.IsEnterpriseDataSource && !Daldevel.RemoteDesktopManager.Managers.RegistrationManager.IsEnterpriseEdition))
                        {
                            var item = DummyItem(UIResources.lblNoEnterpriseLicenseFound, null);
                            return;
                        }

                        var isConnectionReady = Daldevel.RemoteDesktopManager.Managers.ConnectionManager.IsReady;
                        if (ConnectionSourceContext == Daldevel.RemoteDesktopManager.ConnectionSourceContext.PrivateVaultEngine)
                        {
                            isConnectionReady = Daldevel.RemoteDesktopManager.Managers.PrivateConnectionManager.IsReady;
                        }
                        if (!isConnectionReady && !Daldevel.RemoteDesktopManager.Managers.OfflineManager.IsOffline)
                        {
                            var item = DummyItem(UIResources.lblNotConnected, null);
                            return;
                        }

                        var list = new List<Business.Connection>(connections);
                        var folderAndItems = new List<(Business.ICustomConnectionFolder Folder, ITreeListNode Node)>();

                        var folders = CustomFolderManager.Folders;

                        var groupName = GetSessionRootName();
                        SessionsRoot = this.DummyItem(groupName, null);

                        // Null folders are skipped. Folders are handled in name order, which
                        // decides which folder gets a connection listed by more than one.
                        foreach (var folder in folders.OrderBy(i => i.Name, StringComparer.OrdinalIgnoreCase))
                        {
                            if (folder != null)
                            {
                                var node = this.GetFolderNode(SessionsRoot, folder);
                                folderAndItems.Add((folder, node));
                            }
                        }

                        foreach (var (folder, node) in folderAndItems)
                        {
                            foreach (var id in folder.IDs)
                            {
                                // Ids are compared against the connection's ID string ignoring
                                // case. Removing the match means a connection appears in only the
                                // first folder, in sorted order, that lists it, and never among
                                // the loose items at the end.
                                var connection = list.Find(cur => StringUtils.AreCaseInsensitiveEquals(cur.ID.ToString(), id));
                                if (connection != null)
                                {
                                    var removeResult = list.Remove(connection);
                                    this.AppendCustomConnectionNode(node, connection);
                                    continue;
                                }

                                // An id not among the loaded connections is rebuilt from the
                                // folder's payload. It is shown only when its repository is
                                // accessible and exists.
                                connection = folder.CreateFromPayload(id);
                                if (connection != null)
                                {
                                    if (Daldevel.RemoteDesktopManager.Managers.RepositoryManager.HasAccessToRepositoryAndExists(connection.RepositoryID))
                                    {
                                        this.AppendCustomConnectionNode(node, connection);
                                    }
                                }
                            }
                        }

                        foreach (var connection in list.OrderBy(i => i.NameFormatted, StringComparer.OrdinalIgnoreCase))
                        {
                            this.AppendCustomConnectionNode(SessionsRoot, connection);
                        }

                        var temp = SessionsRoot.Nodes;
                    }
                    finally
                    {
                        treeView.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Normalises the path first: null or empty becomes "\" and then "" after trailing
        /// backslashes are trimmed. A cached path is returned as is. Otherwise each segment is
        /// created through AppendDummyNode with cumulative keys: "A\B" gives keys "A" and "A\B"
        /// with names "A" and "B". The last node's Tag is then replaced by the folder object, while
        /// its cache entry stays keyed by the path.
        /// </summary>
        public ITreeListNode FindTreeNodeCustomFolder(ITreeListNode treeNode, string groupName, Daldevel.RemoteDesktopManager.Business.ICustomConnectionFolder folder)
        {
            if (treeNode == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(groupName))
            {
                groupName = "\\";
            }

            groupName = groupName.TrimEnd('\\');

            var dico = GetRootDictionary(treeNode);

            if (dico.ContainsKey(groupName))
            {
                return dico[groupName];
            }

            var splits = groupName.Split('\\');
            string k = string.Empty;

            foreach (var item in splits)
            {
                if (!string.IsNullOrEmpty(k))
                {
                    k = k + "\\" + item;
                }
                else
                {
                    k = item;
                }

                treeNode = this.AppendDummyNode(treeNode, k, item);
            }

            treeNode.Tag = folder;
            return treeNode;
        }

        /// <summary>
        /// Creates one folder level keyed by its full path, or returns the cached node. Folders
        /// below any node other than SessionsRoot take the icon of their stored group connection
        /// when the engine has one, while folders directly under SessionsRoot keep the default
        /// folder indexes.
        /// </summary>
        private ITreeListNode FindTreeNodeCustomFolder2(ITreeListNode treeNode, string groupName, string name)
        {
            if (treeNode == null)
            {
                return null;
            }

            string key = groupName;

            var dico = GetRootDictionary(treeNode);
            if (dico.ContainsKey(key))
            {
                return dico[key];
            }

            ITreeListNode nextItemNode = treeNode.Nodes.AppendNode(new[] { name }, treeNode);
            nextItemNode.Tag = groupName;
            nextItemNode.ImageIndex = 0;
            nextItemNode.SelectImageIndex = 1;

            if (treeNode != this.SessionsRoot)
            {
                var connectionGroup = GetConnectionGroup(groupName);

                if (connectionGroup != null)
                {
                    ApplyConnectionIconTag(nextItemNode, connectionGroup);
                }
            }

            if (!dico.ContainsKey(key))
            {
                dico.Add(key, nextItemNode);
            }

            return nextItemNode;
        }

        private ITreeListNode GetFolderNode(ITreeListNode node, Daldevel.RemoteDesktopManager.Business.ICustomConnectionFolder folder)
        {
            if (string.IsNullOrEmpty(folder.Name))
            {
                return node;
            }

            return this.FindTreeNodeCustomFolder(node, folder.Name, folder);
        }

        private void AppendCustomConnectionNode(ITreeListNode node, Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            if (node == null || connection == null)
            {
                return;
            }

            if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.VirtualConnection)
            {
                return;
            }

            var newNode = node.Nodes.AppendNode(this.GetObjectsFromConnection(connection), null);
            newNode.ImageIndex = imageService.GetImageIndex(connection, false);
            newNode.SelectImageIndex = imageService.GetImageIndex(connection, true);

            if (Daldevel.RemoteDesktopManager.Managers.OpenedConnectionManager.IsOpenedEmbedded(connection))
            {
                this.MarkSessionNodeAsConnected(newNode);
            }

            newNode.Tag = connection;
        }
        #endregion

        #region loading sessions
        /// <summary>
        /// Trims trailing backslashes, with empty treated as "\" and so becoming "". A cached path
        /// returns early, and in that case the connection's values are not applied. Otherwise each
        /// cumulative prefix ("A", then "A\B") is created or found one level at a time. When
        /// filtered, each level also takes its stored group's values. The final folder takes the
        /// passed connection's values.
        /// </summary>
        private ITreeListNode AppendDummyNodeSession(ITreeListNode node, string name, Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            if (node == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(name))
            {
                name = "\\";
            }

            name = name.TrimEnd('\\');

            var dico = GetRootDictionary(node);

            if (dico.ContainsKey(name))
            {
                return dico[name];
            }

            var splits = name.Split('\\');
            string k = string.Empty;

            foreach (var item in splits)
            {
                if (!string.IsNullOrEmpty(k))
                {
                    k = k + "\\" + item;
                }
                else
                {
                    k = item;
                }

                node = this.FindTreeNodeCustomFolder2(node, k, item);
                if(this.IsFiltered)
                {
                    var connectionGroup = this.GetConnectionGroup(k);
                    if (connectionGroup != null)
                    {
                        ApplyFilteredConnection(node, connectionGroup);
                    }
                }
            }

            if (connection != null)
            {
                ApplyFilteredConnection(node, connection);
            }

            return node;
        }
        #endregion
        /// <summary>
        /// parentNode is null for top-level calls and set for sub-connections. The Include filter
        /// applies only to top-level calls, so sub-connections of an included connection are always
        /// shown. Null roots are logged and skipped, and so are group-only views and virtual
        /// connections.
        /// </summary>
        private void AppendFilteredConnection(ITreeListNode rootNode, ITreeListNode parentNode, Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            if (rootNode == null)
            {
                Daldevel.RemoteDesktopManager.Managers.LogManager.LogDebug("no root", Daldevel.RemoteDesktopManager.DebugLevel.Error, false);
                return;
            }

            if (!this.Include(connection) && parentNode == null)
            {
                Daldevel.RemoteDesktopManager.Managers.LogManager.LogDebug("123", Daldevel.RemoteDesktopManager.DebugLevel.Error, false);
                return;
            }

            if (this.ShowGroupOnly)
            {
                Daldevel.RemoteDesktopManager.Managers.LogManager.LogDebug("123", Daldevel.RemoteDesktopManager.DebugLevel.Error, false);
                return;
            }

            if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.VirtualConnection)
            {
                return;
            }

            ITreeListNode newNode;

            if (parentNode == null)
            {
                var startNode = rootNode;
                // The group path is built first, which also creates folders for group-type
                // connections. Those connections stop there and never get a node of their own.
                if (!string.IsNullOrEmpty(connection.GroupMain))
                {
                    startNode = this.AppendDummyNodeSession(rootNode, connection.GroupMain, GetConnectionRoot(connection));
                }

                if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group)
                {
                    return;
                }

                if (startNode == null)
                {
                    Daldevel.RemoteDesktopManager.Managers.LogManager.LogDebug("123", Daldevel.RemoteDesktopManager.DebugLevel.Error, false);
                    return;
                }

                // With groups shown last, the node is added through the tree and moved to index 0.
                // LoadConnectionList's earlier reversal keeps the final order matching the input.
                if (Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.ShowTreeViewGroupLast)
                {
                    newNode = startNode.TreeList.AppendNode(this.GetObjectsFromConnection(connection), startNode);
                    startNode.TreeList.SetNodeIndex(newNode, 0);
                }
                else
                {
                    newNode = startNode.Nodes.AppendNode(this.GetObjectsFromConnection(connection), startNode);
                }
            }
            else
            {
                if (connection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group)
                {
                    return;
                }

                if (Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.ShowTreeViewGroupLast)
                {
                    newNode = parentNode.TreeList.AppendNode(this.GetObjectsFromConnection(connection), parentNode);
                    parentNode.TreeList.SetNodeIndex(newNode, 0);
                }
                else
                {
                    newNode = parentNode.Nodes.AppendNode(this.GetObjectsFromConnection(connection), parentNode);
                }
            }

            // Image indexes come from the shared image service. The embedded-open check then
            // overrides them with the connected look.
            newNode.ImageIndex = imageService.GetImageIndex(connection, false);
            newNode.SelectImageIndex = imageService.GetImageIndex(connection, true);


            if (Daldevel.RemoteDesktopManager.Managers.OpenedConnectionManager.IsOpenedEmbedded(connection))
            {
                this.MarkSessionNodeAsConnected(newNode);
            }

            // The Tag is what every search, drag and status update reads to identify this node's
            // connection.
            newNode.Tag = connection;

            // Sub-connections are added only when the option is on and not disabled on this model.
            // Each is appended recursively under the new node with the same root.
            if (!Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.LoadSubConnectionInTreeView || DisableLoadSubConnectionInTreeView)
            {
                return;
            }

            foreach (var children in connection.Children)
            {
                this.AppendFilteredConnection(rootNode, newNode, children);
            }
        }


    }
}
