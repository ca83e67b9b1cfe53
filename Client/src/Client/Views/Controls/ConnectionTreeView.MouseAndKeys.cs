/*
 * Locates, builds and interacts with rows of the connection tree. The node finders recurse through
 * the filtered model (ConnectionModelFilter), and the group builders append folder rows to the
 * underlying ConnectionStore, caching them per parent iter in the shared groupNodes dictionary.
 * LoadConnectionInTreeNode builds on the group builders to place each entry row, and GetRootText
 * composes the root label. The mouse handlers share flags between events: reachActivateHandler
 * links row activation to the next double-click, isClickWaiting and a blocking SelectFunction link
 * a press to its release or to a drag start, and dragCancelled links OnDragBegin to OnDragDrop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presenters.Operations;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.UI.Controls;
using Daldevel.RemoteDesktopManager.UI.Controls.Connections.TreeView;
using Daldevel.Utils;
using Client.Utils;
using Creds = Daldevel.RemoteDesktopManager.Business.Credentials;
using DRDMResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using UIHelper = Client.Helpers.UIHelper;

namespace Client.Views.Controls
{
    public partial class ConnectionTreeView : TreeView,
        ITreeConnectionSource
    {
        /// <summary>
        /// Depth-first search from nodeParam that returns the first iter whose entry has
        /// connectionID, or TreeIter.Zero when nothing matches. A match needs GroupMain equal to
        /// groupName, except in hub mode, where the ID alone is enough. Group rows take part only
        /// when includeGroups is set.
        /// </summary>
        TreeIter FindNode(TreeIter nodeParam, Guid connectionID, string groupName, bool includeGroups = false)
        {
            // An empty ID or a Zero start iter ends the search at once with Zero.
            if (connectionID == System.Guid.Empty || nodeParam.Equals(TreeIter.Zero))
            {
                return TreeIter.Zero;
            }

            object nodeValue = ConnectionModelFilter.GetValue(nodeParam, TreeSchema.Tag);
            var connection = nodeValue as Connection;

            // Group rows carry a StringTag rather than a Connection, so they are matched through
            // the group entry found for the tag's path.
            if (includeGroups && connection == null && nodeValue is StringTag tag)
            {
                connection = EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(tag.Value, true);
            }

            if (connection != null && connection.ID == connectionID && connection.GroupMain == groupName)
            {
                return nodeParam;
            }

            // In hub mode the group is not compared, so if the same ID sits in several groups, the
            // first one found in depth-first order wins.
            if (connection != null && connection.ID == connectionID && DataSourceManager.IsHub)
            {
                return nodeParam;
            }

            // The index is post-incremented, so children 0, 1, 2… are visited in turn until
            // IterNthChild returns false.
            int theInt = 0;
            bool hasname;
            while ((hasname = ConnectionModelFilter.IterNthChild(out var childIter, nodeParam, theInt++)))
            {
                var tr = FindNode(childIter, connectionID, groupName, includeGroups);
                if (!tr.Equals(TreeIter.Zero))
                {
                    return tr;
                }
            }
            return TreeIter.Zero;
        }
        
        /// <summary>
        /// Overload that finds a row by group name, depth-first, returning Zero when none matches.
        /// In favorites mode the name compared is a Connection row's Name. Otherwise it is a group
        /// row's StringTag value, so in that mode connection rows never match.
        /// </summary>
        TreeIter FindNode(TreeIter nodeParam, string groupParam)
        {
            if (nodeParam.Equals(TreeIter.Zero))
            {
                return TreeIter.Zero;
            }

            object nodeValue = ConnectionModelFilter.GetValue(nodeParam, TreeSchema.Tag);
            var connection = nodeValue as Connection;
            var groupName = FavoriteManager.IsCurrent ? connection?.Name : (nodeValue as StringTag)?.Value;

            if (groupName != null && groupName == groupParam)
            {
                return nodeParam;
            }

            int theInt = 0;
            bool hasname;
            while ((hasname = ConnectionModelFilter.IterNthChild(out var childIter, nodeParam, theInt++)))
            {
                var tr = FindNode(childIter, groupParam);
                if(!tr.Equals(TreeIter.Zero))
                {
                    return tr;
                }
            }
            return TreeIter.Zero;
        }

        /// <summary>
        /// Resolves a backslash-separated group path to its folder row under treeNode in
        /// ConnectionStore, creating missing levels. Example: "A\B\" is trimmed to "A\B". If that
        /// key is not cached, the path splits into "A" and "B". The first pass calls
        /// FindTreeNodeSubGroup with path "A" and text "A". The second pass uses A's row as the
        /// root, with path "A\B" and text "B", and returns B's row.
        /// </summary>
        TreeIter FindTreeNodeGroup(TreeIter treeNode, string groupName, Connection connectionGroup)
        {
            // Entries without a group are placed under a "(Default)" folder.
            if (string.IsNullOrEmpty(groupName))
            {
                groupName = "(Default)";
            }

            // Trimming keeps "A" and "A\" on one cache key and stops Split from producing an empty
            // last segment.
            groupName = groupName.TrimEnd('\\');

            // The cache is keyed by the full path, so a known path skips the level-by-level walk.
            var groupDictionary = GetGroupsDictionary(treeNode);

            if (groupDictionary.ContainsKey(groupName))
            {
                return groupDictionary[groupName];
            }

            var splitted = groupName.Split('\\');
            var parentName = string.Empty;
            foreach (string node in splitted)
            {
                if (!string.IsNullOrEmpty(parentName))
                {
                    parentName += "\\" + node;
                }
                else
                {
                    parentName = node;
                }
                treeNode = FindTreeNodeSubGroup(treeNode, parentName, node);
            }

            // The group entry is only applied when a row was resolved.
            if (connectionGroup != null && !treeNode.Equals(TreeIter.Zero))
            {
                AssignGroupValues(treeNode, connectionGroup);
            }

            return treeNode;
        }

        /// <summary>
        /// Resolves a single level. It tries the cache first, then scans root's direct children for
        /// a group row whose StringTag holds the same full path. If neither finds one, it appends a
        /// new folder row that shows only the last segment as its text and stores the full path as
        /// its tag.
        /// </summary>
        TreeIter FindTreeNodeSubGroup( TreeIter root, string groupName, string text)
        {
            var id = groupName;

            var groups = GetGroupsDictionary(root);
            if (groups.TryGetValue(id, out TreeIter node))
            {
                return node;
            }

            var store = ConnectionStore;
            if (store.IterChildren(out TreeIter iter, root))
            {
                do
                {
                    var groupf = store.GetValue(iter, TreeSchema.Tag) as StringTag;
                    if (groupf != null)
                    {
                        if (groupf.Value == groupName)
                        {
                            return iter;
                        }
                    }
                }
                while (store.IterNext(ref iter));
            }

            var groupCon = FindConnectionGroup(groupName, true);
            // Values follow the same column order as the connection rows appended in
            // LoadConnectionInTreeNode. The folder icon palette depends on IsCustomFolderMode, and
            // the row's color comes from the group entry, if any.
            var groupNode = store.AppendValues(root, GetEntryImage(Engine, groupCon, (Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.Folder, this.IsCustomFolderMode ? ImagePaletteType.Tertiary : ImagePaletteType.Primary)), text, new StringTag(groupName), true, false, GetForegroundColor(groupCon), this.showSelectCheckBox);
            // Dictionary.Add throws on an existing key, so the guard keeps a second add of the
            // same path from failing.
            if (!groups.ContainsKey(groupName))
            {
                groups.Add(id, groupNode);
            }
            return groupNode;
        }

        /// <summary>
        /// Maps a path in the filtered view to the entry behind it. The iter is converted to a
        /// store iter only to recognise the Sessions root row, which yields null. A group row
        /// yields its group entry, or null if FindConnectionGroup finds none. OnDragDrop treats
        /// null as a drop at root level.
        /// </summary>
        Connection GetConnection(TreePath path)
        {
            if (this.Model is TreeModelFilter filter && filter.GetIter(out TreeIter iterFilter, path))
            {
                var iter = filter.ConvertIterToChildIter(iterFilter);
                if (iter.Equals(SessionsRoot))
                {
                    return null;
                }

                switch (filter.GetValue(iterFilter, TreeSchema.Tag))
                {
                    case Connection connection:
                        return connection;
                    case StringTag groupTag:
                        return FindConnectionGroup(groupTag.Value, false);
                }
            }
            return null;
        }

        /// <summary>
        /// Scans the whole store; returning true from the Foreach delegate stops the walk at the
        /// first row matching ID, GroupMain and remote app name. Returns false, with iter set to
        /// Zero, when no row matches.
        /// </summary>
        bool GetConnectionIter(Guid id, string groupName, string remoteAppName, out TreeIter iter )
        {
            TreeIter connectionIter = TreeIter.Zero;
            ConnectionStore.Foreach(delegate (ITreeModel treeModel, TreePath path, TreeIter treeIter)
            {
                if (!(treeModel.GetValue(treeIter, TreeSchema.Tag) is Connection connection))
                {
                    return false;
                }

                if (connection.ID == id && connection.GroupMain == groupName && connection.IsRemoteApp(remoteAppName))
                {
                    connectionIter = treeIter;
                    return true;
                }

                return false;
            });
            iter = connectionIter;
            return !connectionIter.Equals(TreeIter.Zero);
        }

        /// <summary>
        /// Lazily yields every entry under nodeParam, recursing through child rows. When
        /// includeConnectionGroup is set and nodeParam is a group row, the group's own entry comes
        /// first. If the group has no stored entry, a virtual group entry is built from
        /// ConnectionManager in the private view, or taken from the data source engine otherwise.
        /// </summary>
        IEnumerable<Connection> GetGroupConnections(ITreeModel model, TreeIter nodeParam, bool includeConnectionGroup)
        {
            if (includeConnectionGroup && model.GetValue(nodeParam, TreeSchema.Tag) is StringTag tag)
            {
                var connection = FindConnectionGroup(tag.Value, true);
                if (connection != null)
                {
                    yield return connection;
                }
                else
                {
                    yield return this.ViewMode == ConnectionViewMode.Private ? ConnectionManager.CreateVirtualGroupConnection(Engine, tag.Value) : EngineCurrencyManager.DataSourceEngine.GetVirtualGroupConnection(tag.Value);
                }
            }

            if (model.IterChildren(out TreeIter iter, nodeParam))
            {
                do
                {
                    if (model.GetValue(iter, TreeSchema.Tag) is Connection connection)
                    {
                        yield return connection;
                        // After a connection row is yielded, the recursion into that row's own
                        // children runs with the flag off, so rows below it are never yielded as
                        // group entries.
                        includeConnectionGroup = false;
                    }

                    foreach (Connection child in GetGroupConnections(model, iter, includeConnectionGroup))
                    {
                        yield return child;
                    }
                }
                while (model.IterNext(ref iter));
            }
        }

        /// <summary>
        /// Returns the group cache for treeNode, creating an empty one on first use. The key is
        /// treeNode's parent when it has one, and treeNode itself at top level. Calls for a
        /// top-level root and for its direct child therefore share one dictionary.
        /// </summary>
        Dictionary<string, TreeIter> GetGroupsDictionary(TreeIter treeNode)
        {
            var iter = treeNode;
            if (ConnectionStore.IterParent(out TreeIter parentIter, iter))
            {
                iter = parentIter;
            }

            if (!groupNodes.ContainsKey(iter))
            {
                groupNodes.Add(iter, new Dictionary<string, TreeIter>());
            }

            return groupNodes[iter];
        }

        /// <summary>
        /// Chooses the top-level section for an entry. Null goes to Sessions. Credential-only
        /// groups go to the Credentials root when that root exists. Session-tool-only groups go to
        /// the Session Tools root unless the data source merges session tools, and everything else
        /// goes to Sessions.
        /// </summary>
        TreeIter GetGroupRoot(Connection connection)
        {
            if (connection == null)
            {
                return SessionsRoot;
            }

            if (connection.GroupDetails.IsCredendialOnly && !CredentialsRoot.Equals(TreeIter.Zero))
            {
                return CredentialsRoot;
            }

            return !DataSourceManager.MergeSessionTools && connection.GroupDetails.IsSessionToolOnly ? SessionToolsRoot : SessionsRoot;
        }

        /// <summary>
        /// The path is converted to a string to look it up in the filtered model. A null path, or
        /// one with no row, gives null.
        /// </summary>
        object GetTagFromPath(TreePath path)
        {
            if (this.ConnectionModelFilter.GetIterFromString(out TreeIter iter, path?.ToString()))
            {
                return this.ConnectionModelFilter.GetValue(iter, TreeSchema.Tag);
            }
            return null;
        }

        /// <summary>
        /// The group name of a group row (its StringTag); null for any other row.
        /// </summary>
        string GetGroupNameFromPath(TreePath path)
        {
            // OnDragDrop relies on the null result to drop non-group rows after FilterOutNull.
            return (this.GetTagFromPath(path) as StringTag)?.Value;
        }

        /// <summary>
        /// Builds the root row's label in order of precedence. An unlicensed message or a
        /// locked/not-connected message returns at once. Otherwise the label starts from the data
        /// source name and may be replaced by the session-list label or by a root/repository-based
        /// label. The Private, SystemVault and Favorites views override it. Finally, filter and
        /// favorites-only suffixes are appended. Example: source "Main", repository "Ops",
        /// NameRepositoryName, filtered, giving "Main (Ops)" followed by the filtered label.
        /// </summary>
        string GetRootText()
        {
            bool isReady = ConnectionManager.IsReady;
            // The private view takes its readiness from the user engine instead of the connection
            // manager.
            if (this.ViewMode == ConnectionViewMode.Private)
            {
                isReady = this.Engine.UserEngine.IsReady;
            }

            if (IsUnlicensed(Engine))
            {
                return DRDMResources.lblNoEnterpriseLicenseFound;
            }
            else if (Engine.IsVaultLocked || (!isReady && !Engine.IsOffline))
            {
                // A locked vault is reported even when the engine is ready or offline, and it
                // takes priority over "not connected".
                return Engine.IsVaultLocked ? DRDMResources.lblLocked : DRDMResources.lblNotConnected;
            }

            string text = Engine.DataSource.Name;

            if (!OptionManager.Options.ShowDataSourceNameInTreeView && ApplicationManager.IsRemoteDesktopManager)
            {
                text = DRDMResources.gbSessionList;
            }
            else if (Engine.IsReadyOrOffline && Engine.DataSource.IsReady)
            {
                // A root entry is only considered when the engine has one or the data source can
                // create one dynamically.
                var root = Engine.HasRootConnection || Engine.DataSource.SupportDynamicRootCreation ? Engine.RootConnection : null;
                if (root != null)
                {
                    // A default or empty root name falls back to the data source and repository
                    // naming. Any other root name is shown as is.
                    if (string.Equals(root.Name, RootConnectionManager.DEFAULT_ROOT_NAME, StringComparison.CurrentCultureIgnoreCase) || root.Name == string.Empty)
                    {
                        text = Engine.DataSource.Name;
                        var repo = Engine.Repository;
                        if (RepositoryConsts.IsNoneRepositoryID(repo?.ID))
                        {
                            text = DRDMResources.lblNoSharedVaultsAvailable;
                        }
                        else if (repo != null)
                        {
                            switch (Engine.DataSourceSettings.DefaultVaultRootLabel)
                            {
                                // Unknown settings behave like NameRepositoryName. The repository
                                // name is appended in parentheses unless it is empty or equals the
                                // localized default label.
                                case VaultRootLabel.NameRepositoryName:
                                default:
                                    string repositoryName = repo.Name;
                                    if (!string.IsNullOrEmpty(repositoryName) && repositoryName != DRDMResources.lblDefault)
                                    {
                                        text += " (" + repo.Name + ")";
                                    }
                                    break;
                                case VaultRootLabel.RepositoryName:
                                    text = repo.Name;
                                    break;
                                case VaultRootLabel.Name:
                                    break;
                            }
                        }
                    }
                    else
                    {
                        text = root.Name;
                    }
                }
            }

            // These view modes replace whatever was built above, but not the license or lock
            // messages, which returned earlier.
            switch (this.ViewMode)
            {
                case ConnectionViewMode.Private:
                    text = DRDMResources.lblPrivateVault;
                    break;
                case ConnectionViewMode.SystemVault:
                    text = DRDMResources.lblSystemVault;
                    break;
                case ConnectionViewMode.Favorites:
                    text = DRDMResources.lblFavorites;
                    break;
            }

            if (this.IsFiltered)
            {
                text += " " + DRDMResources.lblFilteredWithParenthesis;
            }

            if (this.IsFavorites)
            {
                text += " - " + DRDMResources.lblFavoritesOnly;
            }

            return text;
        }

        /// <summary>
        /// When the option filter is off, only CustomFilterString applies. Both it and the name
        /// pass through ToCaseInsensitiveFilter before a Contains check, and an empty filter
        /// includes everything. A null entry, or the option filter being on, defers to
        /// FilterManager.Include.
        /// </summary>
        bool Include(Connection connection, bool disableCheckSubConnection = false)
        {
            if (this.UseOptionFilter == false && connection != null)
            {
                if (!string.IsNullOrEmpty(CustomFilterString))
                {
                    var filter = FilterManager.ToCaseInsensitiveFilter(CustomFilterString);
                    if(FilterManager.ToCaseInsensitiveFilter(connection.Name).Contains(filter))
                    {
                        return true;
                    }
                    return false;
                }
                return true;
            }
            return FilterManager.Include(Engine, connection, disableCheckSubConnection);
        }

        /// <summary>
        /// Appends one entry row unless root is Zero, the entry is an opened session or a search
        /// query, or only groups are shown. With no parent, the row goes into its group folder, or
        /// under its parent entry's row for a sub-connection. With a parent, the row goes directly
        /// under it. Sub-connections already present under the target are not appended twice.
        /// </summary>
        void LoadConnectionInTreeNode(TreeIter root, TreeIter parent, Connection connection)
        {
            if (root.Equals(TreeIter.Zero))
            {
                return;
            }

            var store = ConnectionStore;

            if (connection.ConnectionType == ConnectionType.OpenedSession) //This option as been introduced with terminal sessions but should never happen in our treeview
            {
                return;
            }

            if (this.ShowGroupOnly)
            {
                return;
            }

            var loadSubConnectionInTreeView = OptionManager.Options.LoadSubConnectionInTreeView;

            bool expanded;
            TreeIter iter;
            Pixbuf img = GetEntryImage(Engine, connection, null);
            if (parent.Equals(TreeIter.Zero))
            {
                var iterRoot = root;
                if (string.IsNullOrEmpty(connection.GroupMain) == false)
                {
                    // Folders for the entry's group path are resolved and created if missing
                    // before the search-query check below.
                    iterRoot = this.FindTreeNodeGroup(root, connection.GroupMain, this.AsGroup(connection));
                }

                if (connection.ConnectionType == ConnectionType.SearchQuery)
                {
                    return;
                }

                if (connection.IsSubConnection)
                {
                    if(loadSubConnectionInTreeView == false)
                    {
                        return;
                    }

                    // A sub-connection whose parent row cannot be found is dropped rather than
                    // placed in the folder.
                    iterRoot = FindParentTreeNode(iterRoot, connection.ParentID);
                    if (iterRoot.Equals(TreeIter.Zero))
                    {
                        return;
                    }

                    // Duplicate check against the target's direct children, compared with ==.
                    if (store.IterChildren(out TreeIter childIter, iterRoot))
                    {
                        do
                        {
                            if (store.GetValue(childIter, TreeSchema.Tag) is Connection con)
                            {
                                if (con == connection)
                                {
                                    return;
                                }
                            }
                        }
                        while (store.IterNext(ref childIter));
                    }
                }

                // At top level the include flag comes from Include. Rows appended under an
                // explicit parent are always flagged true.
                iter = store.AppendValues(iterRoot, img, connection.GetNameFormatted(Engine), connection, Include(connection), expanded = false, this.GetForegroundColor(connection), this.showSelectCheckBox);
            }
            else
            {
                if (connection.ConnectionType == ConnectionType.SearchQuery)
                {
                    return;
                }

                if (store.IterChildren(out TreeIter childIter, parent))
                {
                    do
                    {
                        if (store.GetValue(childIter, TreeSchema.Tag) is Connection con)
                        {
                            if (con == connection)
                            {
                                return;
                            }
                        }
                    }
                    while (store.IterNext(ref childIter));
                }

                iter = store.AppendValues(parent, img, connection.GetNameFormatted(Engine), connection, true, expanded = false, GetForegroundColor(connection), this.showSelectCheckBox);
            }

            // Embedded sessions that are already open are marked as connected as soon as their row
            // appears.
            if (OpenedConnectionManager.IsOpenedEmbedded(connection))
            {
                SetNodeConnected(iter);
            }

            if (loadSubConnectionInTreeView == false)
            {
                return;
            }

            // The new row becomes the parent for the entry's sub-connections.
            AddSubConnections(root, connection, iter);
        }

        /// <summary>
        /// ConnectBefore runs this ahead of the TreeView's default press handling, and RetVal =
        /// true stops that default. A right press on a multi-row selection is swallowed so the
        /// default handler does not reduce the selection to the clicked row.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnButtonPressed(object sender, ButtonPressEventArgs arg)
        {
            if (arg.Event.Button == 3 && this.Selection.GetSelectedRows().Length > 1)
            {
                arg.RetVal = true;
                return;
            }
            else if (arg.Event.Button == 3)
            {
                return;
            }

            if (arg.Event.Button == 1)    // Primary Click 
            {
                if (arg.Event.Type == EventType.TwoButtonPress)  // Is Double-Click
                {
                    // RowActivated already handled this double-click, so it is consumed here to
                    // avoid firing the action twice.
                    if (this.reachActivateHandler)
                    {
                        this.reachActivateHandler = false;
                        arg.RetVal = true; 
                        return;
                    }

                    if (this.GetPathAtPos((int)arg.Event.X, (int)arg.Event.Y, out TreePath path))
                    {
                        if (this.GetTagFromPath(path) is StringTag || (this.GetTagFromPath(path) as IntTag)?.Value == 0)  // filter
                        {
                            this.ExpandCollapse(path);
                        }
                        else
                        {
                            OnDoubleClick?.Invoke(this);
                            arg.RetVal = true;
                        }
                    }
                }
                else
                {
                    // Pressing an already selected row in a multi-selection blocks selection
                    // changes so the whole selection can still be dragged. OnButtonReleased or
                    // OnDragBegin then restores the selection function.
                    if (!ShiftPressed && arg.Event.Type == EventType.ButtonPress && this.Selection.GetSelectedRows().Length > 1)
                    {
                        this.GetPathAtPos((int)arg.Event.X, (int)arg.Event.Y, out var path);

                        if (path != null && this.Selection.PathIsSelected(path))
                        {
                            this.Selection.SelectFunction = delegate (TreeSelection selection, ITreeModel model, TreePath treePath, bool selected) { return false; };
                            this.isClickWaiting = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes plain EventArgs so it can serve both press and release signals, and ignores any
        /// other argument type. A right click raises the header event when there are no columns,
        /// and the tree event otherwise.
        /// </summary>
        private void OnButtonReleased(object sender, EventArgs arg)
        {
            int btn;
            double x = 0;
            double y = 0;
            if (arg is ButtonPressEventArgs btnPress)
            {
                x = btnPress.Event.X;
                y = btnPress.Event.Y;
                btn = (int)btnPress.Event.Button;
            }
            else if (arg is ButtonReleaseEventArgs btnRelease)
            {
                x = btnRelease.Event.X;
                y = btnRelease.Event.Y;
                btn = (int)btnRelease.Event.Button;
            }
            else
            {
                return;
            }

            if (btn == 3)///3 = right button click
            {
                if (this.Columns.IsEmpty())
                {
                    OnHeaderRightClick?.Invoke(null);
                }
                else
                {
                    OnTreeRightClick?.Invoke(this);
                }
            }

            // Finishes a pending click from OnButtonPressed that did not become a drag. Ctrl
            // removes the clicked row from the selection; otherwise the selection collapses to
            // that row.
            if (!ShiftPressed && isClickWaiting && btn == 1 && Selection.GetSelectedRows().Length > 1)
            {
                this.GetPathAtPos((int)x, (int)y, out var path);
                this.Selection.SelectFunction = delegate (TreeSelection selection, ITreeModel model, TreePath treePath, bool selected) { return true; };
                isClickWaiting = false;

                if (path != null && this.Selection.PathIsSelected(path))
                {
                    if (UIService.ControlPressed)
                    {
                        this.Selection.UnselectPath(path);
                        return;
                    }

                    this.Selection.UnselectAll();
                    this.Selection.SelectPath(path);
                }
            }
        }

        /// <summary>
        /// Right-click on a column header. Other buttons return false so default handling
        /// continues. The title is read from the Label inside the header button and matched
        /// case-insensitively. First throws if no column title matches.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnButtonReleasedHeader(object sender, ButtonReleaseEventArgs arg)
        {
            if (arg.Event.Button != 3)
            {
                arg.RetVal = false;
                return;
            }

            var columnName = string.Empty;
            if (sender is Button btn)
            {
                columnName = btn.GetFirstChildOfType<Gtk.Label>().Text;
            }
            
            if (columnName.IsNullOrEmpty())
            {
                arg.RetVal = false;
                return;
            }

            arg.RetVal = true;
            OnHeaderRightClick?.Invoke(this.Columns.First(column => column.Title.Equals(columnName, StringComparison.OrdinalIgnoreCase)));
        }

        private void OnKeyReleased(object sender, KeyReleaseEventArgs arg)
        {
            // Clears the flag so a keyboard activation does not cause the next real double-click
            // to be swallowed.
            this.reachActivateHandler = false;
        }

        /// <summary>
        /// Sets the flag that makes OnButtonPressed consume the double-click that follows an
        /// activation. Group rows and IntTag 0 rows toggle expansion unless select checkboxes are
        /// shown, in which case every row raises OnDoubleClick.
        /// </summary>
        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            this.reachActivateHandler = true;

            if (!showSelectCheckBox)
            {
                var tag = this.GetTagFromPath(args.Path);
                if (tag is StringTag || (tag as IntTag)?.Value == 0)
                {
                    this.ExpandCollapse(args.Path);
                    return;
                }
            }

            OnDoubleClick?.Invoke(this);
            args.RetVal = true;
        }

        void OnDragBegin(object sender, DragBeginArgs args)
        {
            // Starting a drag resolves any pending click, so the release will not collapse the
            // selection.
            this.Selection.SelectFunction = delegate (TreeSelection selection, ITreeModel model, TreePath treePath, bool selected) { return true; };
            this.isClickWaiting = false;

            // The drop is refused later if nothing is selected, if the first visible row (the
            // root) is selected, or if any option, data-source setting, security right or policy
            // disables drag and drop.
            dragCancelled = this.CurrentSelection.IsEmpty()
                            || this.Selection.PathIsSelected(this.ConnectionModelFilter.GetPath(this.FirstVisibleItem))
                            || OptionManager.Options.DisableDragAndDrop
                            || Engine.DataSourceSettings.DisableDragAndDrop
                            || Engine.Security.AllowDragAndDrop == false
                            || PolicyManager.Policy.DisableDragAndDrop;
        }

        [GLib.ConnectBefore]
        void OnDragDrop(object sender, DragDropArgs args)
        {
            // Always handled here, so the default TreeView drop never runs even when the drop is
            // rejected.
            args.RetVal = true;

            if (!canDragDrop || dragCancelled)
            {
                return;
            }

            DragContext context = args.Context;
            if ((context.Actions & Gdk.DragAction.Ask) != 0)
            {
                return;
            }

            SaveTreeState();

            var copy = (context.SelectedAction == Gdk.DragAction.Copy);

            // Sub-connections are never moved directly.
            List<Connection> selection = CurrentSelection.Where(c => !c.IsSubConnection).ToList();

            if (selection.Count == 0)
            {
                return;
            }

            if (CurrentConnectionsWithGroups.FirstOrDefault(x => x.SealState == SealState.Sealed) is Connection conn)
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.TheEntryXIsSealed, conn.Name));
                return;
            }

            // The move stops if any selected entry is checked out in a way that denies editing to
            // the current user.
            if (selection.Any(c => !ConnectionStateManager.GetCheckoutInfo(Engine, c).CanEdit(Engine.Context.User.UserID)))
            {
                UIService.ShowErrorMessage(MsgResources.TheSelectionCannotBeMovedBecauseItContainsAnEntryWhichIsCheckedOutByAnotherUser);
                return;
            }

            Connection connectionTarget = null;
            // GetPathAtPos works in bin-window coordinates, hence the conversion. A drop on the
            // first visible row is treated like a drop at root level.
            this.ConvertWidgetToBinWindowCoords(args.X, args.Y, out int dstX, out int dstY);
            if (this.GetPathAtPos(dstX, dstY, out TreePath path) && this.ConnectionModelFilter.GetIter(out TreeIter i, path) && !i.Equals(this.FirstVisibleItem))
            {
                connectionTarget = GetConnection(path);
            }

            // user is trying to drop his entry at Root level
            if (connectionTarget == null)
            {
                if (!this.Engine.Role.CanAddInRoot)
                {
                    UIService.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot);
                    return;
                }
            }

            // The security checks are awaited synchronously through Result.
            if (!this.Engine.Security.CanEdit(selection.ToArray()).Result)
            {
                UIService.ShowErrorMessage(MsgResources.ShowAccessDenied);
                return;
            }

            if (!this.Engine.Role.CanMove(CurrentConnectionsWithGroups))
            {
                UIService.ShowErrorMessage(MsgResources.ShowAccessDeniedMove);
                return;
            }

            // The destination group is the target's Group, so dropping on an entry moves into that
            // entry's group, and an empty string means root.
            if (!this.Engine.Security.CanAddInGroup(connectionTarget == null ? string.Empty : connectionTarget.Group).Result)
            {
                UIService.ShowErrorMessage(MsgResources.ShowAccessDenied);
                return;
            }

            if (OptionManager.Options.ConfirmOnDragAndDropMove)
            {
                // Confirmation is only asked for moves, never for copies.
                if (!copy && !UIService.ShowConfirmationMessage(MsgResources.DoYouReallyWantToMoveThisSelection))
                {
                    return;
                }
            }

            var dataSource = Engine.DataSource;
            // EndBatch runs in finally, so the batch closes even if MoveConnections throws. The
            // exception is only logged at debug level and is not shown to the user.
            dataSource.BeginBatch(Engine);
            try
            {
                // Paths are ordered by depth. Entry rows supply the entries to move, and group
                // rows supply the group names to move with their contents.
                var paths = this.Selection.GetSelectedRows().OrderBy(x => x.Depth).ToArray();
                var tagFromPaths = paths.Select(GetTagFromPath);
                var connectionFromPath = tagFromPaths.OfType<Connection>().ToArray(); //when copying a group we want to copy all the child, so no need to include the child
                var groupsToMove = paths.Select(GetGroupNameFromPath).FilterOutNull().ToArray();
                GroupConnectionManager.MoveConnections(dataSource, this, connectionTarget == null ? string.Empty : connectionTarget.Group, connectionFromPath, groupsToMove, copy, null);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
            finally
            {
                dataSource.EndBatch(Engine);
            }

            RefreshView(false);

            // Expansion state saved before the move is restored after the refresh. Then the
            // target, or the moved entries when dropped at root, is selected and the state is
            // saved again.
            this.LoadTreeState();
            if (connectionTarget != null)
            {
                SelectConnection(connectionTarget);
            }
            else
            {
                SelectConnections(selection.ToArray(), true);
            }

            SaveTreeState();
        }
    }
}
