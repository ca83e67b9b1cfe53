/*
 * Builds a display tree of PAM connections. LoadConnectionList clears the tree and adds a root
 * node. It then creates nested group nodes from backslash-separated group paths and appends each
 * connection that is not a group or root and passes the filter under its group. Group nodes are
 * cached per top-level node in groupNodes, so a repeated path reuses its node. GroupConnections
 * maps each group path prefix to the first connection that reached it. FindItem and RefreshAccount
 * only search the tree built by the last load.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Cloud.ApiWrapper.EntityModel;
using Daldevel.RemoteDesktopManager.Business.TreeModel;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Presentation.Common.Models;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Utils.Controls;

namespace Client
{
    public class PAMConnectionTreeViewModel
    {
        private readonly static IImageService imageService = Kernel.ImageService;
        private static readonly IFilter nullFilter = new NullFilter();
        /// <summary>
        /// Keyed by the top-level node that GetGroupsDictionary resolves to; each value maps a full
        /// group path such as "A\B" to its node.
        /// </summary>
        private readonly Dictionary<ITreeListNode, Dictionary<string, ITreeListNode>> groupNodes = new Dictionary<ITreeListNode, Dictionary<string, ITreeListNode>>();
        private readonly ITreeList treeList = new TreeList();
        private string rootName;

        public ConnectionSourceContext ConnectionSourceContext => ConnectionSourceContext.SpecificData;

        public Dictionary<string, Connection> GroupConnections { get; } = new Dictionary<string, Connection>();

        public string? CustomFilterString { get; set; }

        public ConnectionEngine Engine { get; private set; }

        /// <summary>
        /// Gives the client filter's text only while UseOptionFilter is on; otherwise it is empty,
        /// even when CustomFilterString is set.
        /// </summary>
        public string Filter
        {
            get
            {
                if (UseOptionFilter)
                {
                    return ClientFilter.FilterText;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Checks whichever filter source UseOptionFilter selects, the same choice Include makes.
        /// </summary>
        public bool IsFiltered
        {
            get
            {
                if (UseOptionFilter == false)
                {
                    return !string.IsNullOrEmpty(CustomFilterString);
                }
                return !string.IsNullOrEmpty(ClientFilter.FilterText);
            }
        }

        public ITreeListNode Root { get; private set; }

        public ITreeList TreeView => treeList;

        public bool UseOptionFilter { get; set; }

        protected IFilter ClientFilter { get; set; }

        /// <summary>
        /// Starting with the null filter keeps ClientFilter non-null before any load.
        /// </summary>
        public PAMConnectionTreeViewModel(ConnectionEngine engine)
        {
            Engine = engine;
            ClientFilter = nullFilter;
            UseOptionFilter = true;
        }

        /// <summary>
        /// Both the filter and the connection name pass through here, so when the option is off
        /// both are uppercased and the match ignores case: "srv" and "WebSrv01" become "SRV" and
        /// "WEBSRV01", which matches.
        /// </summary>
        public static string ToCaseInsensitiveFilter(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return string.Empty;
            }

            if (OptionManager.Options.CaseSensitiveFilter)
            {
                return filter;
            }

            return filter.ToUpper();
        }

        /// <summary>
        /// Searches each top-level node depth-first for a group node tagged with the full group
        /// path, and returns null when none matches.
        /// </summary>
        public object FindItem(string groupName)
        {
            foreach (var node in treeList.Nodes)
            {
                var foundNode = FindNode(node, groupName);

                if (foundNode != null)
                {
                    return foundNode;
                }
            }

            return null;
        }

        public Connection[] GetGroupConnections(TreeListNode nodeParam, bool includeConnectionGroup)
        {
            return Array.Empty<Connection>();
        }

        /// <summary>
        /// A null filter falls back to nullFilter; the tree is built from the results of
        /// Clone(true, true), not from the passed connections.
        /// </summary>
        public void LoadConnectionList(IFilter? clientFilter, Connection[] connections, string rootText)
        {
            ClientFilter = clientFilter ?? nullFilter;

            LoadConnectionList(Engine, connections.Select(connection => connection.Clone(true, true)).ToArray(), rootText);
        }

        /// <summary>
        /// Finds the first connection node, depth-first from Root, whose PAM id as a Guid equals
        /// the account id, and does nothing when there is none or Root is null.
        /// </summary>
        public void RefreshAccount(IPamAccountViewModel account)
        {
            var node = FindNode(Root, n => n.Tag is Connection connection && connection.PAM.Id.ToGuid() == account.Id);
            if (node == null)
            {
                return;
            }
            PAMManager.AssignConnection(node.Tag as Connection, account);
        }

        /// <summary>
        /// Without the option filter, an empty CustomFilterString includes everything; otherwise
        /// the name must contain it as a substring, with case handled by ToCaseInsensitiveFilter.
        /// </summary>
        protected bool Include(Connection connection)
        {
            if (UseOptionFilter == false)
            {
                if (!string.IsNullOrEmpty(CustomFilterString))
                {
                    var filter = ToCaseInsensitiveFilter(CustomFilterString);
                    var node = ToCaseInsensitiveFilter(connection.Name);
                    if (node.Contains(filter))
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }

                return false;
            }

            return FilterManager.Include(Engine, connection, false);
        }

        /// <summary>
        /// An empty group name returns the first top-level node of the tree instead of searching;
        /// otherwise only nodes whose Tag is a string equal to the full path match, which are the
        /// group nodes FindTreeNodeSubGroup creates.
        /// </summary>
        private static ITreeListNode FindNode(ITreeListNode nodeParam, string groupParam)
        {
            if (nodeParam == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(groupParam))
            {
                return nodeParam.TreeList.Nodes[0];
            }

            if ((nodeParam.Tag is string groupName) && (groupName == groupParam))
            {
                return nodeParam;
            }

            foreach (ITreeListNode node in nodeParam.Nodes)
            {
                var nodeFound = FindNode(node, groupParam);

                if (nodeFound != null)
                {
                    return nodeFound;
                }
            }

            return null;
        }

        /// <summary>
        /// Pre-order depth-first search that returns the first node the predicate accepts, or null.
        /// </summary>
        private static ITreeListNode FindNode(ITreeListNode node, Predicate<ITreeListNode> match)
        {
            if (node == null)
            {
                return null;
            }

            if (match(node))
            {
                return node;
            }


            foreach (ITreeListNode child in node.Nodes)
            {
                var nodeFound = FindNode(child, match);

                if (nodeFound != null)
                {
                    return nodeFound;
                }
            }

            return null;
        }

        /// <summary>
        /// A null parent makes a top-level node with the root images; this serves both the real
        /// root and the "no accounts" message node.
        /// </summary>
        private ITreeListNode AddNode(string text, ITreeListNode parent)
        {
            ITreeListNode node;
            if (parent == null)
            {
                node = treeList.AppendNode(new[] {text}, null);
                InitRoot(node);
            }
            else
            {
                node = treeList.AppendNode(new[] {text}, parent);
            }

            return node;
        }

        /// <summary>
        /// The group cache and GroupConnections are cleared with the nodes, so no entry points at a
        /// node that is no longer shown.
        /// </summary>
        private void ClearTreeView()
        {
            treeList.Clear();
            groupNodes.Clear();
            GroupConnections.Clear();
        }

        /// <summary>
        /// The returned node is discarded, so this call is made only to create the group nodes.
        /// </summary>
        private void CreateGroup(ITreeListNode root, string groupName, Connection connectionGroup)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                return;
            }

            FindTreeNodeGroup(root, groupName, connectionGroup);
        }

        /// <summary>
        /// Trailing backslashes are trimmed, so "A\B\" and "A\B" share one node. For an uncached
        /// "A\B" the loop builds "A", then "A\B", and each step creates or reuses a child of the
        /// previous node; the "B" node is returned.
        /// </summary>
        private ITreeListNode FindTreeNodeGroup(ITreeListNode treeNode, string groupName, Connection connectionGroup)
        {
            if (treeNode == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(groupName))
            {
                groupName = "(Default)";
            }

            groupName = groupName.TrimEnd('\\');

            var groupsNode = GetGroupsDictionary(treeNode);

            if (groupsNode.ContainsKey(groupName))
            {
                return groupsNode[groupName];
            }

            string[] group = groupName.Split('\\');

            string subGroup = string.Empty;
            foreach (var grp in group)
            {
                if (!string.IsNullOrEmpty(subGroup))
                {
                    subGroup = subGroup + "\\" + grp;
                }
                else
                {
                    subGroup = grp;
                }

                // treeNode is replaced with the found or created node, so the next segment is
                // placed under it.
                treeNode = FindTreeNodeSubGroup(treeNode, subGroup, grp);
                // Dictionary.Add throws on a duplicate path; catching it keeps the first
                // connection recorded for that path.
                try
                {
                    GroupConnections.Add(subGroup, connectionGroup);
                }
                catch
                {
                    //Bad group Name
                }
            }

            return treeNode;
        }

        /// <summary>
        /// The lookup uses the full path in the shared dictionary, while text, the last segment
        /// only, is what the new node shows.
        /// </summary>
        private ITreeListNode FindTreeNodeSubGroup(ITreeListNode root, string groupName, string text)
        {
            if (root == null)
            {
                return null;
            }

            var completeGroupName = groupName;
            var groupsNode = GetGroupsDictionary(root);

            if (groupsNode.ContainsKey(completeGroupName))
            {
                return groupsNode[completeGroupName];
            }

            //We didn't find our group, create a group node.
            var node = root.Nodes.AppendNode(new[] {text}, root);
            node.Tag = groupName;
            node.ImageIndex = 0;
            node.SelectImageIndex = 1;

            if (!groupsNode.ContainsKey(groupName))
            {
                //avoid adding duplicate.
                groupsNode.Add(completeGroupName, node);
            }

            return node;
        }

        /// <summary>
        /// A nested node resolves to its RootNode, so every group under one top-level node shares
        /// one dictionary, created on first use.
        /// </summary>
        private Dictionary<string, ITreeListNode> GetGroupsDictionary(ITreeListNode treeNode)
        {
            var node = treeNode;
            if (node.ParentNode != null)
            {
                node = node.RootNode;
            }

            if (!groupNodes.ContainsKey(node))
            {
                groupNodes.Add(node, new Dictionary<string, ITreeListNode>());
            }

            return groupNodes[node];
        }

        private void InitRoot(ITreeListNode root)
        {
            root.ImageIndex = 6;
            root.SelectImageIndex = 7;
        }

        /// <summary>
        /// With no parent, the connection goes under its GroupMain group, with missing group nodes
        /// created on the way, or directly under root when it has no group. The Tag set at the end
        /// is what RefreshAccount matches on.
        /// </summary>
        private void LoadConnectionInTreeNode(ITreeListNode root, ITreeListNode parent, Connection connection)
        {
            if (root == null)
            {
                return;
            }

            ITreeListNode node;
            if (parent == null)
            {
                var nodeParent = root;
                if (!string.IsNullOrEmpty(connection.GroupMain))
                {
                    nodeParent = FindTreeNodeGroup(root, connection.GroupMain, connection);
                }

                if (nodeParent == null)
                {
                    return;
                }

                node = nodeParent.Nodes.AppendNode(ToValues(connection), nodeParent);
            }
            else
            {
                node = parent.Nodes.AppendNode(ToValues(connection), parent);
            }

            // Passing true asks the image service for the selected-state image.
            node.ImageIndex = imageService.GetImageIndex(connection);
            node.SelectImageIndex = imageService.GetImageIndex(connection, true);
            node.Tag = connection;
        }

        private void LoadConnectionList(ConnectionEngine engine, Connection[] connections, string rootText)
        {
            try
            {
                ClearTreeView();

                // An empty list shows a single message node and returns before Root is set.
                if (ArrayUtils.IsNullOrEmpty(connections))
                {
                    AddNode(UIResources.lblNoPAMAccountsFound, null);
                    return;
                }

                //Remove Root connection. UI will handle it
                Connection? rootConnection = null;
                // When the data source supports a root, the root connection comes from the list.
                // Its name becomes the root text unless it is "[Root]", in which case the caller's
                // text is kept.
                if (EngineCurrencyManager.DataSourceEngine.DataSource.Pam.IsRootSupported)
                {
                    rootConnection = (from c in connections where c.PAM.PamType == PamConnectionType.PAMRoot select c).FirstOrDefault();
                    if (rootConnection != null)
                    {
                        rootText = rootConnection?.Name == "[Root]" ? rootText : rootConnection?.Name;
                    }
                }

                // Without one, a new PAM root connection is made, so Root.Tag is a Connection in
                // either case.
                if (rootConnection == null)
                {
                    rootConnection = new Connection();
                    rootConnection.ConnectionType = ConnectionType.PAM;
                    rootConnection.PAM.PamType = PamConnectionType.PAMRoot;
                }

                Root = AddNode(rootText, null);
                Root.Tag = rootConnection;
                rootName = rootText;
                // A group is kept if it passes the filter itself, or if any connection that passes
                // has a GroupMain segment equal to the group's name. For example, group "B" is
                // kept for a matching connection in "A\B". DistinctBy creates each GroupMain path
                // once, from the first group with that path.
                foreach (Connection connection in connections.Where(g => g.IsPamGroupType() && (FilterManager.Include(Engine, g, true) || connections.Any(c => FilterManager.Include(Engine, c, true) && Connection.SplitGroup(c.GroupMain).Any(s => string.Equals(s, g.Name))))).DistinctBy(c => c.GroupMain))
                {
                    CreateGroup(Root, connection.GroupMain, connection);
                }

                // Leaf connections are loaded after the groups, so their group nodes usually exist
                // already; any missing one is created on demand.
                foreach (Connection connection in connections.Where(c =>
                             c.IsPamGroupType() == false && FilterManager.Include(Engine, c, true) && c.IsPamRootType() == false))
                {
                    LoadConnectionInTreeNode(Root, null, connection);
                }
            }
            finally
            {
                // The refresh runs even on the early return or an exception, so the control always
                // reflects the cleared or partly built tree.
                treeList.Refresh();
            }
        }

        /// <summary>
        /// The node has one column value, the connection name as formatted for this engine.
        /// </summary>
        private object[] ToValues(Connection connection)
        {
            return new object[] {connection.GetNameFormatted(Engine)};
        }
    }
}
