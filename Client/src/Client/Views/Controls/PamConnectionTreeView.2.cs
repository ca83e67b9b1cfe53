/*
 * Shows PAM accounts in a GTK tree under a single top row, with folder rows built from
 * backslash-separated group paths and account rows placed under them. LoadConnectionList clears
 * the store, adds the top row, creates folder rows through FindTreeNodeGroup and
 * FindTreeNodeSubGroup, appends account rows, restores saved state and selection, then calls
 * ApplyFilter. ApplyFilter writes each row's visibility flag and refilters. Rows are written to
 * the underlying TreeStore, but selection and lookups read the TreeModelFilter set as Model, so
 * hidden rows are skipped there. The groupNodes and groupConnections caches live until the next
 * clear, and the click flags coordinate the mouse handlers so multi-selection and double-click
 * behave as the code below sets out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Managers;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Models;
using Gdk;
using Gtk;
using Keyboard = Client.Managers.KeyboardManager;

namespace Client.Views.Controls
{
    public class PamConnectionTreeView : TreeView, ITreeConnectionSource, IConnectionSource
    {
        /// <summary>
        /// Column indexes into the TreeStore built in the constructor: image (Pixbuf), display text
        /// (string), the row payload (a Connection for account rows, a StringTag holding the full
        /// group path for folder rows), and the bool that the filter reads as visibility.
        /// </summary>
        private const int CONN_TREE_COLUMN_IMAGE = 0;
        private const int CONN_TREE_COLUMN_NAME = 1;
        private const int CONN_TREE_COLUMN_VALUE = 2;
        private const int CONN_TREE_COLUMN_VISIBLE = 3;
        /// <summary>
        /// Same index as CONN_TREE_COLUMN_VALUE, so the payload column is also public under this
        /// name.
        /// </summary>
        public const int CONN_TREE_COLUMN_TAG = 2;
        public const int SESSION_ROOT_TAG = 0;

        /// <summary>
        /// Set at the end of a LoadConnectionList call that had connections; the empty-list path
        /// returns before reaching it.
        /// </summary>
        private bool firstLoadDone;
        /// <summary>
        /// True while a plain left press on an already selected row has locked the selection in a
        /// multi-selection; OnButtonReleased decides what to select and unlocks it.
        /// </summary>
        private bool isClickWaiting;
        /// <summary>
        /// Set by OnRowActivated and cleared by any key release or by the next double-click press,
        /// which it then swallows.
        /// </summary>
        private bool reachActivateHandler;

        /// <summary>
        /// Top row label without the filter suffix; ApplyFilter rebuilds the visible label from it
        /// each time.
        /// </summary>
        private string rootText;

        /// <summary>
        /// Underlying store that all row writes go to; null if Model is not a filter.
        /// </summary>
        private TreeStore ConnectionStore => (Model as TreeModelFilter)?.ChildModel as TreeStore;

        private TreeModelFilter ConnectionModelFilter => Model as TreeModelFilter;

        /// <summary>
        /// Maps a full group path (trailing backslashes trimmed) to the group Connection passed
        /// when that folder was first created; TryAdd keeps the first one, and intermediate folders
        /// created on the way get no entry.
        /// </summary>
        private readonly Dictionary<string, Connection> groupConnections = new Dictionary<string, Connection>();

        /// <summary>
        /// Cache of folder rows by group path. GetGroupsDictionary keys it by the parent of the row
        /// passed in, or by the row itself at the top level, so several levels can share one
        /// dictionary.
        /// </summary>
        private readonly Dictionary<TreeIter, Dictionary<string, TreeIter>> groupNodes =
            new Dictionary<TreeIter, Dictionary<string, TreeIter>>();

        private PamConnectionTreeStateHelper PamConnectionTreeStateHelper { get; } 

        /// <summary>
        /// Store iterator of the top row, replaced on every LoadConnectionList call.
        /// </summary>
        private TreeIter PamVaultRoot { get; set; }

        private bool ShiftPressed => Keyboard.ShiftPressed;

        public ConnectionSourceContext ConnectionSourceContext => ConnectionSourceContext.PamVaultTree;

        /// <summary>
        /// First selected account; null if nothing is selected or only folder rows are.
        /// </summary>
        public Connection CurrentConnection
        {
            get
            {
                var connections = CurrentConnections;
                return connections.Length == 0 ? null : connections[0];
            }
        }

        /// <summary>
        /// Keeps only rows whose payload is a Connection, so folder rows drop out; the top row
        /// counts once it has been given its Connection in LoadConnectionList.
        /// </summary>
        public Connection[] CurrentConnections
        {
            get
            {
                var nodes = Selection.GetSelectedRows();
                if (nodes.IsEmpty())
                {
                    return Array.Empty<Connection>();
                }

                var connections = new List<Connection>();

                foreach (var node in nodes)
                {
                    if (Model.GetIter(out TreeIter iter, node))
                    {
                        if (Model.GetValue(iter, CONN_TREE_COLUMN_VALUE) is Connection connection)
                        {
                            connections.Add(connection);
                        }
                    }
                }

                return connections.ToArray();
            }
        }

        /// <summary>
        /// Goes through ToConnection, so a selected folder row yields the group Connection stored
        /// in groupConnections; folders without an entry are dropped.
        /// </summary>
        public Connection[] CurrentConnectionsWithGroups
        {
            get
            {
                var nodes = Selection.GetSelectedRows();
                if (nodes.IsEmpty())
                {
                    return Array.Empty<Connection>();
                }

                var connections = new List<Connection>();

                foreach (var node in
                    nodes)
                {
                    if (Model.GetIter(out TreeIter iter, node))
                    {
                        var connection = ToConnection(iter);
                        if (connection != null)
                        {
                            connections.Add(connection);
                        }
                    }
                }

                return connections.ToArray();
            }
        }

        public Connection CurrentConnectionWithGroup
        {
            get
            {
                // Reads the property twice, and each read re-scans the current selection.
                return CurrentConnectionsWithGroups.Length == 0 ? null : CurrentConnectionsWithGroups[0];
            }
        }

        /// <summary>
        /// While this tree is the main form's source and group details are shown, a selected folder
        /// can be returned; otherwise only an account row can, so a folder-only selection gives
        /// null.
        /// </summary>
        public Connection CurrentFocusedConnection
        {
            get
            {
                if (CurrentConnectionsWithGroups.IsNullOrEmpty())
                {
                    return null;
                }

                if (UIService.FrmMain.TreeSource == this && UIService.IsShowGroupDetails)
                {
                    return CurrentConnectionsWithGroups[0];
                }

                return CurrentConnection;
            }
        }

        /// <summary>
        /// Returns the full path stored on the first selected folder row, for example
        /// "Servers\Linux"; the top row and account rows give an empty string.
        /// </summary>
        public string CurrentGroup
        {
            get
            {
                if (IsConnectionRootSelected)
                {
                    return string.Empty;
                }

                if (IsGroupSelected)
                {
                    TreePath[] nodes = Selection.GetSelectedRows();
                    if (nodes.IsEmpty())
                    {
                        return null;
                    }

                    if (Model.GetIter(out TreeIter iter, nodes[0]))
                    {
                        return (Model.GetValue(iter, CONN_TREE_COLUMN_VALUE) as StringTag)?.Value;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Looks up the current folder path in groupConnections, so an intermediate folder such as
        /// "Servers" created only on the way to "Servers\Linux" returns null.
        /// </summary>
        public Connection CurrentGroupConnection
        {
            get
            {
                if (!IsGroupSelected)
                {
                    return null;
                }

                string currentGroup = CurrentGroup;
                groupConnections.TryGetValue(currentGroup, out Connection groupConnection);
                return groupConnection;
            }
        }

        public Connection[] CurrentSelection
        {
            get
            {
                TreePath[] nodes = Selection.GetSelectedRows();
                if (nodes.IsEmpty())
                {
                    return Array.Empty<Connection>();
                }

                List<Connection> connections = new List<Connection>();

                foreach (TreePath node in nodes)
                {
                    if (Model.GetIter(out TreeIter iter, node))
                    {
                        Connection connection = ToConnection(iter);
                        if (connection != null)
                        {
                            connections.Add(connection);
                        }
                    }
                }

                return connections.ToArray();
            }
        }

        /// <summary>
        /// Only the first selected row is checked, and it is compared with the first top-level row
        /// of the filter model.
        /// </summary>
        public bool IsConnectionRootSelected
        {
            get
            {
                var nodes = Selection.GetSelectedRows();
                if (nodes.IsEmpty())
                {
                    return false;
                }

                return Model.GetIter(out TreeIter iter, nodes[0]) && iter.Equals(FirstVisibleItem);
            }
        }

        /// <summary>
        /// Depends on the global filter text, not on the text last passed to ApplyFilter.
        /// </summary>
        public bool IsFiltered => !string.IsNullOrEmpty(FilterManager.Filter);

        /// <summary>
        /// A StringTag payload marks a folder row; the "no accounts" top row also carries one, so
        /// it counts as a group here.
        /// </summary>
        public bool IsGroupSelected
        {
            get
            {
                var nodes = Selection.GetSelectedRows();
                if (nodes.IsEmpty())
                {
                    return false;
                }

                if (Model.GetIter(out TreeIter iter, nodes[0]))
                {
                    if (Model.GetValue(iter, CONN_TREE_COLUMN_VALUE) is StringTag)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public Action<IConnectionSource> OnRightClick { get; set; }

        public Action<IConnectionSource> OnSelectionChange { get; set; }

        public ConnectionRootType RootType => ConnectionRootType.None;


        /// <summary>
        /// First top-level row of the filter model, or TreeIter.Zero when the filter shows no rows.
        /// </summary>
        TreeIter FirstVisibleItem
        {
            get
            {
                if (!ConnectionModelFilter.GetIterFirst(out TreeIter iter))
                {
                    return TreeIter.Zero;
                }

                return iter;
            }
        }

        /// <summary>
        /// Wraps the native widget and installs a filter over a fresh four-column store whose
        /// column order must match the CONN_TREE_COLUMN constants. Setting VisibleColumn makes the
        /// filter hide every row whose column 3 is false. The PopupMenu handler covers the
        /// keyboard-triggered context menu; mouse right-clicks reach OnRightClick from
        /// OnButtonReleased.
        /// </summary>
        public PamConnectionTreeView(IntPtr raw) : base(raw)
        {
            TreeModelFilter treeModelFilter = new TreeModelFilter(new TreeStore(typeof(Pixbuf), typeof(string), typeof(GLib.Value), typeof(bool)), null);
            Model = treeModelFilter;
            ButtonPressEvent += OnButtonPressed;
            ButtonReleaseEvent += OnButtonReleased;
            KeyReleaseEvent += OnKeyReleased;
            KeyPressEvent += OnKeyPressed;
            RowActivated += OnRowActivated;
            Selection.Changed += OnTreeSelectionChanged;
            PopupMenu += delegate(object o, PopupMenuArgs args)
            {
                OnRightClick?.Invoke(this);
            };

            PamConnectionTreeStateHelper = new PamConnectionTreeStateHelper(this);

            if (Model is TreeModelFilter filter)
            {
                filter.VisibleColumn = CONN_TREE_COLUMN_VISIBLE;
            }
        }

        /// <summary>
        /// filterText only chooses the branch; the actual matching is FilterManager.Include.
        /// Without a filter, each row's flag comes from Include, with folder rows tested through a
        /// temporary Connection named after their path, and every row is recorded as visible. With
        /// a filter, a matching account row also forces every ancestor visible, so the path down to
        /// a match is shown.
        /// </summary>
        public void ApplyFilter(string filterText)
        {
            TreeStore store = ConnectionStore;
            Connection firstConnectionFound = null;
            Connection[] selectedConnections = CurrentSelection;
            List<Connection> visibleConnections = new List<Connection>();

            if (string.IsNullOrEmpty(filterText))
            {
                store?.Foreach(delegate(ITreeModel model, TreePath path, TreeIter iter)
                {
                    var connection = model.GetValue(iter, CONN_TREE_COLUMN_VALUE) is Connection conn
                        ? conn
                        : model.GetValue(iter, CONN_TREE_COLUMN_VALUE) is StringTag tag
                            ? new Connection { Name = tag.Value } : null;

                    model.SetValue(iter, CONN_TREE_COLUMN_VISIBLE, Include(connection));
                    visibleConnections.Add(connection);
                    // Returning false keeps Foreach walking the whole store.
                    return false;
                });
            }
            else
            {
                store?.Foreach(delegate(ITreeModel model, TreePath path, TreeIter iter)
                {
                    // Folder rows give null here, so only their own Include result or a matching
                    // descendant makes them visible.
                    var connection = model.GetValue(iter, CONN_TREE_COLUMN_VALUE) as Connection;
                    var include = Include(connection);
                    model.SetValue(iter, CONN_TREE_COLUMN_VISIBLE, include);
                    if (include)
                    {
                        if (firstConnectionFound == null)
                        {
                            firstConnectionFound = connection;
                        }

                        visibleConnections.Add(connection);

                        // Foreach visits a parent before its children, so this upward walk
                        // overrides any false value written earlier for the ancestors.
                        while (model.IterParent(out TreeIter parentIter, iter))
                        {
                            model.SetValue(parentIter, CONN_TREE_COLUMN_VISIBLE, true);
                            iter = parentIter;
                        }
                    }
                    return false;
                });
            }

            // The top row is always forced visible, overriding what the walk above wrote, and its
            // label gains the filtered suffix while a filter is active.
            ConnectionStore.SetValue(PamVaultRoot, CONN_TREE_COLUMN_VISIBLE, true);
            ConnectionStore.SetValue(PamVaultRoot, CONN_TREE_COLUMN_NAME,
                IsFiltered ? string.Concat(rootText, " ", UIResources.lblFilteredWithParenthesis) : rootText);

            (Model as TreeModelFilter)?.Refilter();

            // A filtered view expands everything so matches are visible; otherwise the top row and
            // every folder are expanded without moving the selection.
            if (IsFiltered)
            {
                ExpandAll();
            }
            else
            {
                ExpandRoot(false, true);
            }

            // Restores the earlier selection, keeping only connections still counted as visible.
            List<Connection> conns = new List<Connection>();
            foreach (Connection connection in selectedConnections)
            {
                if (visibleConnections.Contains(connection))
                {
                    conns.Add(connection);
                }
            }

            if (!conns.IsEmpty())
            {
                SelectConnections(conns.ToArray(), true);
            }

            // Fallback when nothing stayed selected: with no visible connections the first
            // top-level row is selected; with a filter the first match is; without a filter
            // firstConnectionFound stays null, so ExpandRoot selects the top row.
            if (Selection.CountSelectedRows() < 1)
            {
                if (visibleConnections.IsEmpty())
                {
                    Selection.SelectPath(ConnectionModelFilter.GetPath(FirstVisibleItem));
                }
                else if (firstConnectionFound != null)
                {
                    SelectConnection(firstConnectionFound);
                }
                else
                {
                    ExpandRoot();
                }
            }
        }

        /// <summary>
        /// ScrollToCell with alignment on puts the first selected row a quarter of the way down the
        /// view.
        /// </summary>
        public void ScrollToSelectedConnection()
        {
            TreePath[] nodes = Selection.GetSelectedRows();
            if (nodes.Length == 0)
            {
                return;
            }
            ScrollToCell(nodes[0], null, true, 0.25f, 0.0f);
        }

        /// <summary>
        /// Collapses every row, then re-expands the top row and selects it so the first level stays
        /// shown.
        /// </summary>
        public void CollapseAll()
        {
            base.CollapseAll();
            ExpandRoot();
        }

        /// <summary>
        /// connectionRootType is not used; the group Connection comes from the current engine and
        /// is matched by the rules in ExpandToSelectedEntry, adding to the current selection.
        /// </summary>
        public void ExpandGroup(string groupName, ConnectionRootType connectionRootType)
        {
           var connection = FindConnectionGroup(groupName, false);
           ExpandToSelectedEntry(connection, true);
        }

        /// <summary>
        /// Searches depth-first from each top-level row of the filter model for a folder whose
        /// stored path equals groupName exactly, and returns a filter iterator. It gives
        /// TreeIter.Zero when the first top-level row has no visible children.
        /// </summary>
        public TreeIter FindItem(string groupName)
        {
            if (!ConnectionModelFilter.GetIterFirst(out var iter))
            {
                return TreeIter.Zero;
            }

            if (ConnectionModelFilter.IterNChildren(iter) == 0)
            {
                return TreeIter.Zero;
            }

            do
            {
                var node = FindNode(iter, groupName);
                if (!node.Equals(TreeIter.Zero))
                {
                    return node;
                }
            } while (ConnectionModelFilter.IterNext(ref iter));

            return TreeIter.Zero;
        }

        /// <summary>
        /// Finds the first store row whose account Id matches and passes that Connection with the
        /// account to PAMManager; returning true from the callback stops Foreach at the match.
        /// </summary>
        public void RefreshAccount(IPamAccountViewModel account)
        {
            Connection myEntry = null;
            ConnectionStore?.Foreach(delegate(ITreeModel model, TreePath path, TreeIter iter)
            {
                var connection = model.GetValue(iter, CONN_TREE_COLUMN_VALUE) is Connection conn
                    ? conn
                    : null;

                if (connection == null)
                {
                    return false;
                }

                if (connection.PAM.Id != account.Id)
                {
                    return false;
                }

                myEntry = connection;
                return true;
            });
            if (myEntry == null)
            {
                return;
            }
            PAMManager.AssignConnection(myEntry, account);
        }

        /// <summary>
        /// Does nothing while no main form exists.
        /// </summary>
        public void RefreshView(bool checkOnline)
        {
            if (UIManager.FrmMain == null)
            {
                return;
            }
            UIManager.FrmMain.RefreshView(checkOnline);
        }

        /// <summary>
        /// Captures the selection before the clear wipes it. A null or empty list leaves only a "no
        /// accounts" top row and returns before state, selection or filter are applied. Otherwise
        /// folders are created before accounts so that each account finds its folder row and the
        /// group Connections are registered first.
        /// </summary>
        public void LoadConnectionList(Connection[] connections, string rootText)
        {
            var selConnections = CurrentSelection;

            ClearConnectionTree();

            if (connections.IsNullOrEmpty())
            {
                PamVaultRoot = AddNode(UIResources.lblNoPAMAccountsFound);
                this.rootText = UIResources.lblNoPAMAccountsFound;
                return;
            }
            else
            {
                // The top row's StringTag payload is replaced by this Connection, so selection
                // properties treat the top row as a group-type account entry rather than a folder.
                Connection rootConnection = new Connection
                {
                    ConnectionType = ConnectionType.Group,
                    PAM = { PamType = PamConnectionType.VaultFolder }
                };

                this.rootText = rootText;
                PamVaultRoot = AddNode(rootText);
                ConnectionStore.SetValue(PamVaultRoot, CONN_TREE_COLUMN_VALUE, rootConnection);

                if (connections.Length == 0)
                {
                    ExpandRoot();
                    return;
                }

                // IsPamGroupType(false) splits the list: group entries only build folder rows, and
                // the remaining entries become account rows under their GroupMain folder.
                foreach (var groupConnection in connections.Where(g => g.IsPamGroupType(false)))
                {
                    CreateGroup(PamVaultRoot, groupConnection.GroupMain, groupConnection);
                }

                foreach (var connection in connections.Where(c => !c.IsPamGroupType(false)))
                {
                    LoadConnectionInTreeNode(PamVaultRoot, TreeIter.Zero, connection);
                }

                // If no saved state was applied, fall back to the root expanded; the selection is
                // restored below.
                if (!this.PamConnectionTreeStateHelper.LoadState())
                {
                    ExpandRoot(false);
                }

                // Restored connections are added to the current selection, then ApplyFilter
                // re-filters and may select something else if nothing restored is still visible.
                if (selConnections is { Length: > 0 })
                {
                    SelectConnections(selConnections, true);
                }
                else
                {
                    ExpandRoot();
                }

                ApplyFilter(IsFiltered ? FilterManager.LastAppliedFilter : string.Empty);
            }

            if (!firstLoadDone)
                firstLoadDone = true;
        }

        /// <summary>
        /// Reapplies the saved tree state through the helper created in the constructor.
        /// </summary>
        public void LoadStates()
        {
            PamConnectionTreeStateHelper.LoadState();
        }

        public void SaveTreeState()
        {
            PamConnectionTreeStateHelper.SaveState();
        }

        /// <summary>
        /// Scrolls to the first selected row, which is not the given connection when it was added
        /// below an existing selection.
        /// </summary>
        public void SelectConnection(Connection connection, bool extendSelection)
        {
            ExpandToSelectedEntry(connection, extendSelection);
            ScrollToSelectedConnection();
        }

        public void SelectConnection(Connection connection)
        {
            SelectConnection(connection, false);
        }

        /// <summary>
        /// Adds each connection to the current selection without clearing it first, so rows
        /// selected before the call stay selected.
        /// </summary>
        public void SelectConnections(Connection[] connections, bool includeGroups = false)
        {
            foreach (Connection connection in connections)
            {
                SelectConnection(connection, true);
            }
        }

        /// <summary>
        /// Clears the selection, then selects and reveals each folder named by GetMultiGroups; an
        /// empty name selects the first top-level row, and names with no folder row are skipped.
        /// </summary>
        public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
        {
            string[] groups = GroupConnectionTypeManager.GetMultiGroups(groupName);
            Selection.UnselectAll();
            foreach (string group in groups)
            {
                TreeIter item = string.IsNullOrEmpty(group) ? FirstVisibleItem : FindItem(group);
                if (!item.Equals(TreeIter.Zero))
                {
                    Selection.SelectIter(item);
                    ExpandToPath(ConnectionModelFilter.GetPath(item));
                }
            }
        }

        public string CurrentSelectedCustomFolder => string.Empty;

        /// <summary>
        /// Wraps each selected filter row with the name and payload columns; rows whose iterator
        /// cannot be resolved are left out.
        /// </summary>
        public ITreeListNode[] CurrentSelectedNodes
        {
            get
            {
                if (Selection.CountSelectedRows() != 0)
                {
                    ITreeListNode[] nodes = Selection.GetSelectedRows().Select(path =>
                    {
                        if (!Model.GetIter(out var iter, path))
                        {
                            return null;
                        }
                        
                        return new TreeListNode(Model, iter, CONN_TREE_COLUMN_NAME, CONN_TREE_COLUMN_VALUE);
                    }).FilterOutNull().ToArray();
        
                    return nodes;
                }
        
                return Array.Empty<ITreeListNode>();
            }
        }

        public bool IsCustomFolderSelected => false;

        public ITreeList TreeView { get; }

        public void UpdateConnectedConnection(Guid id, string groupName, string remoteAppName)
        {
            
        }

        public void UpdateDisconnectedConnection(Guid id, string groupName, string remoteAppName)
        {
            
        }
        
        /// <summary>
        /// Returns null for a null connection; otherwise the image from ImageManager is cast to a
        /// Pixbuf.
        /// </summary>
        private static Pixbuf GetEntryImage(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            return (Pixbuf)ImageManager.GetSmallImage(connection);
        }

        /// <summary>
        /// Adds a top-level row with the root folder image and a StringTag of its own text,
        /// initially visible.
        /// </summary>
        private TreeIter AddNode(string text)
        {
            return ConnectionStore.AppendValues(
                ImageResources.GroupRootSmall.ToPixbuf(),
                text,
                new StringTag(text),
                true);
        }

        /// <summary>
        /// The selection handler is detached so removing rows does not fire OnSelectionChange or
        /// SetControlStates for each removal. Paths are collected in visit order and removed in
        /// reverse, so later and deeper rows go first and the remaining stored paths still point at
        /// the same rows. The caches are cleared last because they hold iterators to the removed
        /// rows.
        /// </summary>
        private void ClearConnectionTree()
        {
            Selection.Changed -= OnTreeSelectionChanged;

            List<TreePath> paths = new List<TreePath>();
            ConnectionStore.Foreach((model, path, iter) =>
            {
                // Copied so each stored path outlives the callback.
                paths.Add(path.Copy());
                return false;
            });
            paths.Reverse();
            foreach (TreePath path in paths)
            {
                if (ConnectionStore.GetIter(out var iter, path))
                {
                    ConnectionStore.Remove(ref iter);
                }
            }

            groupNodes.Clear();
            groupConnections.Clear();
            Selection.Changed += OnTreeSelectionChanged;
        }

        /// <summary>
        /// Empty group names create nothing, so accounts without a group sit directly under the top
        /// row.
        /// </summary>
        private void CreateGroup(TreeIter root, string groupName, Connection connectionGroup)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                return;
            }

            FindTreeNodeGroup(root, groupName, connectionGroup);
        }

        /// <summary>
        /// Toggles a filter-model row between expanded and collapsed; rows without visible children
        /// are ignored.
        /// </summary>
        private void ExpandCollapse(TreePath path)
        {
            ConnectionModelFilter.GetIter(out var iter, path);
            if (!ConnectionModelFilter.IterHasChild(iter))
            {
                return;
            }

            if (GetRowExpanded(path))
            {
                CollapseRow(path);
            }
            else
            {
                ExpandRow(path, false);
            }
        }

        /// <summary>
        /// Expands only the first level of the top row. includeFolder also expands every folder row
        /// found in the store, and selectRoot then selects the top row.
        /// </summary>
        private void ExpandRoot(bool selectRoot = true, bool includeFolder = false)
        {
            TreePath path = ConnectionModelFilter.GetPath(FirstVisibleItem);
            if (ConnectionModelFilter.IterHasChild(FirstVisibleItem))
            {
                ExpandRow(path, false);
            }

            if (includeFolder)
            {
                ConnectionStore?.Foreach((model, rowPath, iter) =>
                {
                    if (model.GetValue(iter, CONN_TREE_COLUMN_VALUE) is StringTag)
                    {
                        ExpandRow(rowPath, false);
                    }

                    return false;
                });
            }

            if (selectRoot)
            {
                Selection.SelectPath(path);
            }
        }

        /// <summary>
        /// Vault entries are never selected. Folder entries match a row whose name (the full path
        /// for folder rows) equals their Name; other entries match by PAM.Id. Only the filter model
        /// is searched, so hidden rows cannot be found, and the first match wins.
        /// </summary>
        private void ExpandToSelectedEntry(Connection selectedEntry, bool extendSelection = false)
        {
            if (selectedEntry?.PAM.PamType == PamConnectionType.Vault)
            {
                return;
            }

            TreePath path = new TreePath("0");
            bool pathFound = false;

            if (selectedEntry != null)
            {
                Model?.Foreach(delegate(ITreeModel model, TreePath treePath, TreeIter iter)
                {
                    Connection nodeConnection = model.GetValue(iter, CONN_TREE_COLUMN_VALUE) is Connection conn ? conn : (model.GetValue(iter, CONN_TREE_COLUMN_VALUE) is StringTag tag ? new Connection { Name = tag.Value } : null);
                    
                    if (selectedEntry.PAM.PamType == PamConnectionType.Folder)
                    {
                        if (selectedEntry.Name != nodeConnection?.Name)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if ((nodeConnection?.PAM.Id ?? Guid.Empty) != selectedEntry.PAM.Id)
                        {
                            return false;
                        }
                    }

                    path = treePath.Copy();
                    pathFound = true;
                    return true;
                });
            }

            // No match leaves the selection and expansion unchanged.
            if (!pathFound)
            {
                return;
            }

            // Without extendSelection the match replaces the current selection; otherwise it is
            // added to it.
            if (!extendSelection)
            {
                Selection.UnselectAll();
            }

            ExpandToPath(path);
            Selection.SelectPath(path);
        }

        /// <summary>
        /// Group Connections come from the private vault engine in that view mode and from the data
        /// source engine in every other mode.
        /// </summary>
        private Connection FindConnectionGroup(string currentGroup, bool allowNull = true)
        {
            return UIService.ViewMode == ViewMode.PrivateVault
                ? EngineCurrencyManager.PrivateVaultEngine.FindConnectionGroup(currentGroup, allowNull)
                : EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(currentGroup, allowNull);
        }

        /// <summary>
        /// Pre-order recursive search that checks the row itself before its children, taken by
        /// index until IterNthChild fails; TreeIter.Zero means not found.
        /// </summary>
        private TreeIter FindNode(TreeIter nodeParam, string groupParam)
        {
            if (nodeParam.Equals(TreeIter.Zero))
            {
                return TreeIter.Zero;
            }

            if (ConnectionModelFilter.GetValue(nodeParam, CONN_TREE_COLUMN_VALUE) is StringTag groupTag &&
                groupTag.Value == groupParam)
            {
                return nodeParam;
            }

            int j = 0;

            while (ConnectionModelFilter.IterNthChild(out TreeIter iter, nodeParam, j++))
            {
                TreeIter node = FindNode(iter, groupParam);

                if (!node.Equals(TreeIter.Zero))
                {
                    return node;
                }
            }

            return TreeIter.Zero;
        }

        /// <summary>
        /// Creates or finds the folder chain for a backslash path, one segment at a time, and
        /// returns the deepest folder row. For "Servers\Linux\" under the top row: the path is
        /// trimmed to "Servers\Linux", groupConnections gets that key, then FindTreeNodeSubGroup
        /// builds "Servers" under the top row and "Linux" (tagged "Servers\Linux") under it. Both
        /// are cached in the top row's dictionary; a third level would be cached under the
        /// "Servers" row's dictionary, so the early full-path lookup only hits paths at most two
        /// levels deep.
        /// </summary>
        private TreeIter FindTreeNodeGroup(TreeIter treeNode, string groupName, Connection connectionGroup)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                groupName = "(Default)";
            }

            groupName = groupName.TrimEnd('\\'); 

            Dictionary<string, TreeIter> keyValues = GetGroupsDictionary(treeNode);
            if (keyValues.ContainsKey(groupName))
            {
                return keyValues[groupName];
            }

            string[] strArray = groupName.Split('\\');
            string groupSoFar = string.Empty;

            // The group Connection is recorded only when the full path was not already cached, so
            // a second call for the same path keeps the first one.
            if (strArray.Length != 0)
            {
                groupConnections.TryAdd(groupName, connectionGroup);
            }

            foreach (string str in strArray)
            {
                if (!string.IsNullOrEmpty(groupSoFar))
                {
                    groupSoFar = groupSoFar + "\\" + str;
                }
                else
                {
                    groupSoFar = str;
                }
                treeNode = FindTreeNodeSubGroup(treeNode, groupSoFar, str);
            }
            return treeNode;
        }

        /// <summary>
        /// Returns an existing folder for this partial path from the cache or by scanning root's
        /// direct children, and otherwise appends a visible folder row showing only the last
        /// segment but tagged with the full path, then caches it.
        /// </summary>
        private TreeIter FindTreeNodeSubGroup(TreeIter root, string groupName, string text)
        {
            string parentGroup = groupName;
            Dictionary<string, TreeIter> keyValues = GetGroupsDictionary(root);
            if (keyValues.ContainsKey(parentGroup))
            {
                return keyValues[parentGroup];
            }
            TreeStore store = ConnectionStore;
            if (store.IterChildren(out TreeIter iter, root))
            {
                do
                {
                    if ((store.GetValue(iter, CONN_TREE_COLUMN_VALUE) is StringTag stringTag) && stringTag.Value == groupName)
                    {
                        return iter;
                    }
                } while (store.IterNext(ref iter));
            }
            TreeIter tempNode = store.AppendValues(root, 
                ImageResources.GroupFolderSmall.ToPixbuf(),
                text, 
                new StringTag(groupName), 
                true);

            if (!keyValues.ContainsKey(groupName))
                keyValues.Add(parentGroup, tempNode);

            return tempNode;
        }

        private Connection[] GetGroupConnections(ITreeModel model, TreeIter nodeParam, bool includeConnectionGroup)
        {
            return Array.Empty<Connection>();
        }

        /// <summary>
        /// Rows below the top level share their parent's dictionary, so a lookup from a folder row
        /// searches its siblings' cache; a top-level row gets its own. A missing dictionary is
        /// created on first use.
        /// </summary>
        private Dictionary<string, TreeIter> GetGroupsDictionary(TreeIter treeNode)
        {
            TreeIter root = treeNode;

            if (ConnectionStore.IterParent(out TreeIter iter, root))
            {
                root = iter;
            }

            if (!groupNodes.ContainsKey(root))
            {
                groupNodes.Add(root, new Dictionary<string, TreeIter>());
            }

            return groupNodes[root];
        }

        /// <summary>
        /// Resolves a filter-model path to its payload, or null when the path is null or no longer
        /// points at a row.
        /// </summary>
        private object GetTagFromPath(TreePath path)
        {
            if (ConnectionModelFilter.GetIterFromString(out TreeIter iter, path?.ToString()))
            {
                return ConnectionModelFilter.GetValue(iter, CONN_TREE_COLUMN_VALUE);
            }

            return null;
        }

        private bool Include(Connection connection)
        {
            return FilterManager.Include(connection);
        }

        /// <summary>
        /// Account rows added here are visible only if they pass the current filter at load time;
        /// ApplyFilter recomputes this later. An explicit parent puts the row straight under it and
        /// always visible. VaultFolder entries are not added.
        /// </summary>
        private void LoadConnectionInTreeNode(TreeIter root, TreeIter parent, Connection connection)
        {
            TreeStore store = ConnectionStore;

            if (connection.PAM.PamType == PamConnectionType.VaultFolder)
            {
                return;
            }

            Pixbuf image = GetEntryImage(connection);
            bool isVisible = Include(connection);

            if (parent.Equals(TreeIter.Zero))
            {
                TreeIter node = root;

                if (!string.IsNullOrEmpty(connection.GroupMain))
                {
                    node = FindTreeNodeGroup(root, connection.GroupMain, connection);
                }

                if (node.Equals(TreeIter.Zero))
                {
                    return; 
                }

                store.AppendValues(node, image, connection.GetNameFormatted(), connection, isVisible);
            }
            else
            {
                store.AppendValues(parent, image, connection.GetNameFormatted(), connection, true); 
            }
        }

        /// <summary>
        /// Folder rows map to their registered group Connection or null; account rows return their
        /// own Connection; any other payload gives null.
        /// </summary>
        private Connection ToConnection(TreeIter node)
        {
            if (node.Equals(TreeIter.Zero))
            {
                return null;
            }
            object entry = ConnectionModelFilter.GetValue(node, CONN_TREE_COLUMN_VALUE);
            if (!(entry is StringTag groupName))
            {
                return entry as Connection;
            }
            if (groupConnections.TryGetValue(groupName.Value, out var connection))
            {
                return connection;
            }

            return null;
        }

        /// <summary>
        /// Runs before the default handler, so setting RetVal stops the default selection change. A
        /// right press over a multi-selection is swallowed to keep the selection, and the release
        /// still raises OnRightClick. A double click right after a row activation is swallowed
        /// once; otherwise it toggles folder rows, and rows with an IntTag payload equal to 0, and
        /// swallows it for other rows.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnButtonPressed(object sender, ButtonPressEventArgs arg)
        {
            if (arg.Event.Button == 3u && Selection.GetSelectedRows().Length > 1)
            {
                arg.RetVal = true;
            }
            else if (arg.Event.Button == 1u && arg.Event.Type == EventType.TwoButtonPress)
            {
                if (reachActivateHandler)
                {
                    reachActivateHandler = false;
                    arg.RetVal = true;
                }
                else if (GetPathAtPos((int)arg.Event.X, (int)arg.Event.Y, out var path))
                {
                    if (GetTagFromPath(path) is StringTag || (GetTagFromPath(path) as IntTag)?.Value == CONN_TREE_COLUMN_IMAGE)
                    {
                        ExpandCollapse(path);
                    }
                    else
                    {
                        arg.RetVal = true;
                    }
                }
            }
            else if (!ShiftPressed && arg.Event.Button == 1u && arg.Event.Type == EventType.ButtonPress && Selection.GetSelectedRows().Length > 1)
            {
                GetPathAtPos((int)arg.Event.X, (int)arg.Event.Y, out var path);
                if (path != null && Selection.PathIsSelected(path))
                {
                    Selection.SelectFunction = (selection, model, treePath, selected) => false;
                    isClickWaiting = true;
                }
            }
        }

        /// <summary>
        /// On a left release over a still-selected row of the held multi-selection, selection
        /// changes are allowed again, then Ctrl removes that row and a plain click leaves only that
        /// row selected.
        /// </summary>
        private void OnButtonReleased(object sender, ButtonReleaseEventArgs arg)
        {
            if (arg.Event.Button == 3u)
            {
                OnRightClick?.Invoke(this);
            }
            if (!ShiftPressed && isClickWaiting && arg.Event.Button == 1u && Selection.GetSelectedRows().Length > 1)
            {
                GetPathAtPos((int)arg.Event.X, (int)arg.Event.Y, out var path);
                if (path != null && Selection.PathIsSelected(path))
                {
                    Selection.SelectFunction = (selection, model, treePath, selected) => true;
                    isClickWaiting = false;
                    if (UIService.ControlPressed)
                    {
                        Selection.UnselectPath(path);
                    }
                    else
                    {
                        Selection.UnselectAll();
                        Selection.SelectPath(path);
                    }
                }
            }
            // If the release landed elsewhere, selection changes are allowed again anyway so the
            // tree is not left unable to select.
            if (isClickWaiting && arg.Event.Button == 1u)
            {
                Selection.SelectFunction = (selection, model, treePath, selected) => true;
                isClickWaiting = false;
            }
        }

        /// <summary>
        /// Any key release clears the activation flag so a flag left by keyboard activation does
        /// not swallow the next double click.
        /// </summary>
        private void OnKeyReleased(object sender, KeyReleaseEventArgs arg)
        {
            reachActivateHandler = false;
        }

        /// <summary>
        /// Only active with Windows-style tree navigation. Left on a collapsed row moves the cursor
        /// to its parent, and Right on an expanded row with children moves it to the first child;
        /// both consume the key. Every other case falls through to the default handling.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnKeyPressed(object sender, KeyPressEventArgs args)
        {
            if (!OptionManager.Options.WindowsStyleTreeNavigation)
            {
                return;
            }

            TreePath[] nodes = Selection.GetSelectedRows();
            if (nodes == null || nodes.Length == 0)
            {
                return;
            }

            if (!Model.GetIter(out var nodeIter, nodes[0]))
            {
                return;
            }

            switch (args.Event.Key)
            {
                case Gdk.Key.Left:
                {
                    if (!GetRowExpanded(nodes[0]) && Model.IterParent(out var parentIter, nodeIter))
                    {
                        SetCursor(Model.GetPath(parentIter), Columns[0], false);
                        args.RetVal = true;
                    }

                    break;
                }
                case Gdk.Key.Right when Model.IterChildren(out var childIter, nodeIter) && GetRowExpanded(nodes[0]):
                    SetCursor(Model.GetPath(childIter), Columns[0], false);
                    args.RetVal = true;
                    break;
            }
        }

        /// <summary>
        /// Records the activation so OnButtonPressed swallows the matching double-click press.
        /// Folder rows, and rows with an IntTag payload equal to 0, toggle expansion.
        /// </summary>
        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            reachActivateHandler = true;
            if (GetTagFromPath(args.Path) is StringTag || (GetTagFromPath(args.Path) as IntTag)?.Value == CONN_TREE_COLUMN_IMAGE)
            {
                ExpandCollapse(args.Path);
            }
            else
            {
                args.RetVal = true;
            }
        }

        /// <summary>
        /// A multi-selection only refreshes the main form's control states; a single row or an
        /// empty selection raises OnSelectionChange instead.
        /// </summary>
        private void OnTreeSelectionChanged(object sender, EventArgs args)
        {
            if (Selection.CountSelectedRows() > 1)
            {
                UIManager.FrmMain.SetControlStates();
            }
            else
            {
                OnSelectionChange?.Invoke(this);
            }
        }

        /// <summary>
        /// Expands every row through the base TreeView, including rows below the first level.
        /// </summary>
        void ITreeConnectionSource.ExpandAll()
        {
            ExpandAll();
        }
    }
}
