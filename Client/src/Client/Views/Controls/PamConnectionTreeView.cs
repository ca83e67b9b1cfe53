/*
 * Shows PAM vault accounts as a GTK tree under one root row, with folder rows built from each
 * entry's backslash-separated group path, and exposes the selection to the rest of the client
 * through ITreeConnectionSource. Rows live in a TreeStore whose four columns hold icon, display
 * text, a value object and a visibility flag. The view reads them through a TreeModelFilter keyed
 * on that flag, so filtering sets the flag per row and then refilters. Column 2 holds a Connection
 * for accounts and the loaded root, and a StringTag carrying the full group path for folders; most
 * selection properties branch on which of the two a row holds. LoadConnectionList rebuilds
 * everything: it clears the store, builds group folders before accounts, restores saved expansion
 * and the previous selection, then reapplies the current filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Managers;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Send.ApiWrapper;
using Daldevel.Utils;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Application = Gtk.Application;

namespace Client.Views.Controls
{
    /// <summary>
    /// Besides the GTK widget state, holds two lookup tables for folder rows. They are only valid
    /// until the next ClearConnectionTree, because they store iterators into the current store.
    /// </summary>
    public class PamConnectionTreeView : TreeView, ITreeConnectionSource
    {
        /// <summary>
        /// Column indices into the child TreeStore, matching the four types passed to its
        /// constructor: icon, display text, value object, visibility flag.
        /// </summary>
        private const int CONN_TREE_COLUMN_IMAGE = 0;
        private const int CONN_TREE_COLUMN_NAME = 1;
        private const int CONN_TREE_COLUMN_VALUE = 2;
        private const int CONN_TREE_COLUMN_VISIBLE = 3;
        /// <summary>
        /// Same index as CONN_TREE_COLUMN_VALUE; the value column doubles as the row's tag.
        /// </summary>
        public const int CONN_TREE_COLUMN_TAG = 2;
        /// <summary>
        /// Value an IntTag must carry for a row to be toggled like a folder on activation or
        /// double-click.
        /// </summary>
        public const int SESSION_ROOT_TAG = 0;

        private bool firstLoadDone;
        /// <summary>
        /// True between a left press on an already-selected row of a multi-selection and the
        /// matching release; while true, the selection function refuses every change.
        /// </summary>
        private bool isClickWaiting;
        /// <summary>
        /// Set by OnRowActivated so OnButtonPressed can swallow the double-click press that follows
        /// the activation; cleared there and on any key release.
        /// </summary>
        private bool reachActivateHandler;

        /// <summary>
        /// Maps a full backslash-separated group path to the Connection first registered for it by
        /// FindTreeNodeGroup; ToConnection and CurrentGroupConnection turn folder rows into
        /// connections through it.
        /// </summary>
        private readonly Dictionary<string, Connection> groupConnections = new Dictionary<string, Connection>();
        /// <summary>
        /// Per-parent cache from full group path to folder row, keyed by iterators into the current
        /// store; GetGroupsDictionary chooses which key a node uses.
        /// </summary>
        private readonly Dictionary<TreeIter, Dictionary<string, TreeIter>> groupNodes = new Dictionary<TreeIter, Dictionary<string, TreeIter>>();
        /// <summary>
        /// Root label without the filtered suffix, so ApplyFilter can rebuild the label on every
        /// call.
        /// </summary>
        private string rootText;
        public PamConnectionTreeView(nint raw) : base(raw)
        {
            // The filter's virtual root is null, so it exposes the whole store; iterators and
            // paths taken from Model are filter iterators, not store iterators.
            Model = new TreeModelFilter(new TreeStore(typeof(Pixbuf), typeof(string), typeof(GLib.Value), typeof(bool)), null);

            ButtonPressEvent += OnButtonPressed;
            ButtonReleaseEvent += OnButtonReleased;
            KeyReleaseEvent += OnKeyReleased;
            KeyPressEvent += OnKeyPressed;
            RowActivated += OnRowActivated;
            Selection.Changed += OnTreeSelectionChanged;

            // The keyboard popup-menu signal goes to the same callback as a right-button release.
            PopupMenu += (o, args) => { OnRightClick?.Invoke(this); };

            // The helper gets this view and backs LoadStates and SaveTreeState; LoadConnectionList
            // also calls its LoadState to restore saved expansion.
            PamConnectionTreeStateHelper = new PamConnectionTreeStateHelper(this);

            (Model as TreeModelFilter).VisibleColumn = CONN_TREE_COLUMN_VISIBLE;
        }

        public ConnectionSourceContext ConnectionSourceContext => ConnectionSourceContext.PAM;
        /// <summary>
        /// The connection half of CurrentConnectionEx; null when no account row is selected.
        /// </summary>
        public Connection CurrentConnection => CurrentConnectionEx.Item2;

        /// <summary>
        /// Only rows whose value is a Connection are included; folder rows are left out.
        /// </summary>
        public Connection[] CurrentConnections => CurrentConnectionsEx.Select(c => c.Item2).ToArray();

        /// <summary>
        /// Like CurrentConnections, but folder rows count too: ToConnection swaps each for the
        /// group connection registered under its path, and folders without one are dropped.
        /// </summary>
        public Connection[] CurrentConnectionsWithGroups
        {
            get
            {
                var selections = Selection.GetSelectedRows();

                if (selections.IsEmpty())
                {
                    return [];
                }

                var connections = new List<Connection>();

                foreach (TreePath selection in selections)
                {
                    TreeIter item;

                    if (Model.GetIter(out item, selection))
                    {
                        var conn = ToConnection(item);

                        if (conn != null) connections.Add(conn);
                    }
                }

                return connections.ToArray();
            }
        }

        /// <summary>
        /// Evaluates CurrentConnectionsWithGroups twice, walking the selection each time; null when
        /// no selected row maps to a connection.
        /// </summary>
        public Connection CurrentConnectionWithGroup => CurrentConnectionsWithGroups.Length != 0 ? CurrentConnectionsWithGroups[0] : null;

        public Connection CurrentFocusedConnection
        {
            get
            {
                if (CurrentConnectionsWithGroups.IsNullOrEmpty()) return null;

                // Group rows count only when this tree is the main form's active source and group
                // details are shown; otherwise a folder-only selection gives null through
                // CurrentConnection.
                return Kernel.UIService.FrmMain.TreeSource == this && Kernel.UIService.IsShowGroupDetails ? CurrentConnectionsWithGroups[0] : CurrentConnection;
            }
        }

        /// <summary>
        /// Returns the full group path of the first selected folder row; the root row and
        /// non-folder selections give an empty string.
        /// </summary>
        public string CurrentGroup
        {
            get
            {
                // Checked first, so a placeholder root that still holds a StringTag (empty account
                // list) reads as the root, not as a group.
                if (IsConnectionRootSelected)
                {
                    return string.Empty;
                }

                if (IsGroupSelected)
                {
                    var selRows = Selection.GetSelectedRows();

                    if (selRows.IsEmpty())
                    {
                        return null;
                    }

                    if (Model.GetIter(out var iter, selRows[0]))
                    {
                        // A folder row's StringTag carries the full path, not the displayed
                        // segment: a folder shown as B under A yields A\B.
                        return (Model.GetValue(iter, 2) as StringTag)?.Value;
                    }
                }

                return string.Empty;
            }
        }

        public Connection CurrentGroupConnection
        {
            get
            {
                if (!IsGroupSelected) return null;

                string group = CurrentGroup;
                // Intermediate folders never registered themselves, so selecting folder A when
                // only A\B was registered gives null.
                groupConnections.TryGetValue(group, out Connection connection);
                return connection;
            }
        }

        /// <summary>
        /// Same result as CurrentConnectionsWithGroups; ApplyFilter and LoadConnectionList take it
        /// as the selection snapshot to restore.
        /// </summary>
        public Connection[] CurrentSelection
        {
            get
            {
                var selections = Selection.GetSelectedRows();

                if (selections.IsEmpty())
                {
                    return [];
                }

                var connections = new List<Connection>();

                foreach (TreePath selection in selections)
                {
                    TreeIter item;

                    if (Model.GetIter(out item, selection))
                    {
                        var conn = ToConnection(item);

                        if (conn != null) connections.Add(conn);
                    }
                }

                return connections.ToArray();
            }
        }

        /// <summary>
        /// Set only through LoadEngine and ClearEngine; Include, row images and formatted names
        /// read it.
        /// </summary>
        public ConnectionEngine Engine { get; private set; }

        public bool IsConnectionRootSelected
        {
            get
            {
                var selections = Selection.GetSelectedRows();

                if (selections.IsEmpty())
                {
                    return false;
                }

                // Compares against the first top-level row of the filtered model, which is the
                // vault root once the store is loaded; only the first selected row is checked.
                return Model.GetIter(out var iter, selections[0]) && Equals(iter, FirstVisibleItem);
            }
        }

        /// <summary>
        /// Reads the filter text held by FilterManager, not the text passed to ApplyFilter.
        /// </summary>
        public bool IsFiltered => !string.IsNullOrEmpty(FilterManager.Filter);

        public bool IsGroupSelected
        {
            get
            {
                var selections = Selection.GetSelectedRows();

                if (selections.IsEmpty())
                {
                    return false;
                }

                // Folder rows and the placeholder root are the rows whose value is a StringTag.
                return Model.GetIter(out var iter, selections[0]) && Model.GetValue(iter, 2) is StringTag;
            }
        }
        public ConnectionRootType RootType => ConnectionRootType.Connections;
        public Action<IConnectionSource> OnRightClick { get; set; }
        public Action<IConnectionSource> OnSelectionChange { get; set; }
        /// <summary>
        /// The underlying store; all writes go here and reach the view through the filter.
        /// </summary>
        private TreeStore ConnectionStore => (Model as TreeModelFilter)?.ChildModel as TreeStore;
        private TreeModelFilter ConnectionModelFilter => Model as TreeModelFilter;
        private PamConnectionTreeStateHelper PamConnectionTreeStateHelper { get; }
        /// <summary>
        /// Store iterator of the root row created by AddNode; ApplyFilter writes its label and
        /// visibility directly on the store.
        /// </summary>
        private TreeIter PamVaultRoot { get; set; }

        /// <summary>
        /// TreeIter.Zero when the filtered model has no rows; callers compare against it as a
        /// not-found marker.
        /// </summary>
        private TreeIter FirstVisibleItem
        {
            get
            {
                if (!ConnectionModelFilter.GetIterFirst(out var iter))
                {
                    return TreeIter.Zero;
                }

                return iter;
            }
        }

        private bool ShiftPressed => KeyboardManager.ShiftPressed;

        /// <summary>
        /// A null connection gives a null image.
        /// </summary>
        private static Pixbuf GetEntryImage(ConnectionEngine engine, Connection connection)
            => (Pixbuf)(connection == null ? null : ImageManager.GetSmallImage(engine, connection));

        /// <summary>
        /// Recomputes each row's visibility flag through FilterManager, refilters, fixes expansion,
        /// then restores or chooses a selection.
        /// </summary>
        public void ApplyFilter(string filterText)
        {
            TreeStore store = this.ConnectionStore;
            Connection firstConnectionFound = null;
            // Taken before any visibility flag changes, since rows the filter hides can no longer
            // be selected through it.
            Connection[] selectedConnections = CurrentSelection;
            List<Connection> visibleConnections = new List<Connection>();

            if (string.IsNullOrEmpty(filterText))
            {
                // With no filter, every row, folders included, goes through Include; folders are
                // passed as a temporary Connection named after their full path, and every value,
                // even null, is recorded as visible.
                store?.Foreach((model, path, iter) =>
                {
                    var conn = model.GetValue(iter, 2) switch
                    {
                        Connection connection => connection,
                        StringTag stringTag => new Connection { Name = stringTag.Value },
                        _ => null,
                    };

                    model.SetValue(iter, 3, Include(conn));
                    visibleConnections.Add(conn);

                    return false;
                });
            }
            else
            {
                // With a filter, only account rows can match. Folder rows get Include(null) and
                // stay visible when a matching descendant forces them on.
                store?.Foreach((model, path, iter) =>
                {
                    var connection = model.GetValue(iter, 2) as Connection;

                    bool visible = Include(connection);
                    model.SetValue(iter, 3, visible);

                    if (visible)
                    {
                        // Keeps the first matching account, in store order, as the fallback
                        // selection.
                        firstConnectionFound ??= connection;

                        visibleConnections.Add(connection);

                        // Reuses the lambda's iter to climb through the parents; each ancestor up
                        // to the top-level root is set visible.
                        while (model.IterParent(out iter, iter))
                        {
                            // always show containers
                            model.SetValue(iter,  3, true);
                        }
                    }

                    return false;
                });
            }

            // The root is forced visible whatever Include said, and its label gets the filtered
            // suffix when FilterManager holds a filter.
            ConnectionStore.SetValue(PamVaultRoot, CONN_TREE_COLUMN_VISIBLE, true);
            ConnectionStore.SetValue(PamVaultRoot, CONN_TREE_COLUMN_NAME, IsFiltered ? rootText + " " + UIResources.lblFilteredWithParenthesis : rootText);
            (Model as TreeModelFilter)?.Refilter();

            // Filtered results are fully expanded; otherwise the root and every folder are
            // expanded without selecting the root.
            if (IsFiltered)
            {
                ExpandAll();
            }
            else
            {
                ExpandRoot(false, true);
            }

            List<Connection> connectionsToSelect = new List<Connection>();
            // Only previously selected connections still recorded as visible are reselected,
            // matched through List.Contains.
            foreach (var connection in selectedConnections)
            {
                if (visibleConnections.Contains(connection))
                {
                    connectionsToSelect.Add(connection);
                }
            }

            if (!connectionsToSelect.IsEmpty())
            {
                SelectConnections(connectionsToSelect.ToArray(), true);
            }

            // Fallback when nothing ended up selected: with no visible connections the first
            // visible row is selected, else the first matching account, else the root via
            // ExpandRoot. In the unfiltered branch firstConnectionFound stays null, so the root is
            // chosen.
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
        /// Scrolls so the first selected row sits a quarter of the way down the view; does nothing
        /// with an empty selection.
        /// </summary>
        public void ScrollToSelectedConnection()
        {
            var selections = Selection.GetSelectedRows();
            if (selections.Length == 0)
            {
                return;
            }
            ScrollToCell(selections[0], null, true, 0.25F, 0);
        }

        /// <summary>
        /// Not used
        /// </summary>
        /// <param name="checkOnline"></param>
        public void BeginRefreshView(bool checkOnline)
        {
        }

        /// <summary>
        /// Not used
        /// </summary>
        public void BeginRename()
        {
        }

        /// <summary>
        /// After everything collapses, the root is reopened and selected, so the first level stays
        /// in view.
        /// </summary>
        public void CollapseAll()
        {
            base.CollapseAll();

            ExpandRoot();
        }

        /// <summary>
        /// Not used
        /// </summary>
        /// <param name="checkOnline"></param>
        public void EndRefreshView(bool checkOnline)
        {
        }

        /// <summary>
        /// Resolves the group through the current engine and adds its row to the selection;
        /// ExpandToSelectedEntry matches non-account entries by PAM id, so a group without a
        /// visible matching row changes nothing.
        /// </summary>
        public void ExpandGroup(string groupName, ConnectionRootType connectionRootType)
        {
            var connection = FindConnectionGroup(groupName, false);
            ExpandToSelectedEntry(connection, true);
        }

        /// <summary>
        /// Searches each top-level row depth-first for a folder whose full path equals groupName;
        /// returns a filter iterator, or TreeIter.Zero when none matches.
        /// </summary>
        public TreeIter FindItem(string groupName)
        {
            if (!ConnectionModelFilter.GetIterFirst(out var nodeParam))
            {
                return TreeIter.Zero;
            }

            // Only the first top-level row's child count is checked; a childless first row ends
            // the search at once.
            if (ConnectionModelFilter.IterNChildren(nodeParam) == 0)
            {
                return TreeIter.Zero;
            }

            do
            {
                var findNode = FindNode(nodeParam, groupName);

                if (!findNode.Equals(TreeIter.Zero))
                {
                    return findNode;
                }
            } while (ConnectionModelFilter.IterNext(ref nodeParam));

            return TreeIter.Zero;
        }

        /// <summary>
        /// Not used
        /// </summary>
        public void NotifyCurrentConnectionListChanged()
        {
        }

        /// <summary>
        /// Finds the account row for a PAM view model and passes its connection together with the
        /// view model to PAMManager.AssignConnection.
        /// </summary>
        public void RefreshAccount(IPamAccountViewModel account)
        {
            Connection connection = null;
            ConnectionStore?.Foreach((model, path, iter) =>
            {
                var conn = model.GetValue(iter, 2) as Connection;
                // Returning true stops the walk at the first account whose PAM id equals the view
                // model's id. Nothing happens when no row matches.
                if (conn == null || conn.PAM.Id != account.Id) return false;

                connection = conn;
                return true;
            });

            if (connection == null)
            {
                return;
            }

            PAMManager.AssignConnection(connection, account);
        }

        /// <summary>
        /// Delegates to the main form's refresh; nothing happens before the main form exists.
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
        /// Not used
        /// </summary>
        /// <param name="checkOnline"></param>
        public void RefreshViewChangeRepository(bool checkOnline)
        {
        }

        /// <summary>
        /// Appends a visible top-level row with the root icon whose value is a StringTag of the
        /// text; LoadConnectionList replaces that value with a vault Connection when accounts
        /// exist.
        /// </summary>
        private TreeIter AddNode(string text)
        {
            return ConnectionStore.AppendValues(
                ImageResources.GetSvgSmallImage(SvgNames.Root, imagePaletteType: ImagePaletteType.Custom).ToPixbuf(),
                text,
                new StringTag(text),
                true
            );
        }

        /// <summary>
        /// Empties the store row by row and drops both caches, whose iterators would no longer be
        /// valid.
        /// </summary>
        private void ClearConnectionTree()
        {
            // The selection handler is detached so the removals don't raise OnSelectionChange or
            // SetControlStates once per row.
            Selection.Changed -= OnTreeSelectionChanged;

            List<TreePath> paths = new List<TreePath>();
            ConnectionStore.Foreach((model, path, iter) =>
            {
                // Copies are kept because the path passed to the callback is not guaranteed to
                // outlive it.
                paths.Add(path.Copy());
                return false;
            });
            // Foreach lists parents before children and earlier siblings first; reversing removes
            // from the end, so paths still waiting stay valid. Example: 0, 0:0, 0:1 becomes 0:1,
            // 0:0, 0.
            paths.Reverse();

            foreach (TreePath p in paths)
            {
                if (ConnectionStore.GetIter(out var iter, p))
                {
                    ConnectionStore.Remove(ref iter);
                }
            }

            groupNodes.Clear();
            groupConnections.Clear();

            Selection.Changed += OnTreeSelectionChanged;
        }

        /// <summary>
        /// Rebuilds the whole tree from connections and then restores view state; rootText labels
        /// the vault root.
        /// </summary>
        public void LoadConnectionList(Connection[] connections, string rootText)
        {
            // Reapplies the current engine through LoadEngine, which runs it through
            // EngineCurrencyManager.AssertNotNull before storing it.
            LoadEngine(Engine);

            // Captured before ClearConnectionTree empties the store.
            Connection[] selectedConnections = CurrentSelection;

            ClearConnectionTree();

            // A null or empty list leaves only a placeholder root showing a message. Its value
            // stays a StringTag, and state, selection and filter restore are skipped.
            if (connections.IsNullOrEmpty())
            {
                PamVaultRoot = AddNode(UIResources.lblNoPAMAccountsFound);
                this.rootText = UIResources.lblNoPAMAccountsFound;
                return;
            }

            // The root's value is a vault-type group connection, so ExpandToSelectedEntry matches
            // it by PAM id and CurrentConnectionsEx includes it when the root is selected.
            var root = new Connection
            {
                ConnectionType = ConnectionType.Group,
                PAM = { PamType = PamConnectionType.Vault }
            };
            this.rootText = rootText;

            PamVaultRoot = AddNode(rootText);
            ConnectionStore.SetValue(PamVaultRoot, CONN_TREE_COLUMN_VALUE, root);

            if (connections.Length == 0)
            {
                ExpandRoot();
                return;
            }

            // Group entries come first so groupConnections maps each group path to its group
            // connection; TryAdd keeps the first value, and accounts loaded afterwards would
            // otherwise claim the path.
            foreach (Connection connection in connections.Where(g => g.IsPamGroupType()))
            {
                CreateGroup(PamVaultRoot, connection.GroupMain, connection);
            }

            // Accounts go under the folder of their GroupMain path, creating any missing folders,
            // or directly under the root.
            foreach (Connection connection in connections.Where(c => !c.IsPamGroupType()))
            {
                LoadConnectionInTreeNode(PamVaultRoot, TreeIter.Zero, connection);
            }

            // When no saved expansion state is loaded, the root is expanded; the selection is
            // restored below.
            if (!PamConnectionTreeStateHelper.LoadState())
            {
                ExpandRoot(false);
            }

            // The earlier selection is restored one connection at a time, each extending the
            // selection; when there was none the root is expanded and selected.
            if (selectedConnections != null && selectedConnections.Length != 0)
            {
                SelectConnections(selectedConnections, true);
            }
            else
            {
                ExpandRoot();
            }

            // Rows were added visible or with Include's answer; this applies the last filter, or
            // recomputes with an empty one, across the new rows.
            ApplyFilter(IsFiltered ? FilterManager.LastAppliedFilter : string.Empty);

            if (!firstLoadDone)
            {
                firstLoadDone = true;
            }
        }

        public void LoadStates()
        {
            PamConnectionTreeStateHelper.LoadState();
        }

        public void SaveTreeState()
        {
            PamConnectionTreeStateHelper.SaveState();
        }

        /// <summary>
        /// Selects the matching row, optionally keeping the current selection, and scrolls to the
        /// first selected row.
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

        public void SelectConnections(Connection[] connections) => SelectConnections(connections, false);

        /// <summary>
        /// Each connection is added with extendSelection true, so earlier selected rows stay
        /// selected.
        /// </summary>
        public void SelectConnections(Connection[] connections, bool includeGroups = false)
        {
            foreach (var connection in connections)
            {
                SelectConnection(connection, true);
            }
        }

        /// <summary>
        /// Selects every group named in groupName, as split by
        /// GroupConnectionTypeManager.GetMultiGroups; an empty part stands for the root row, and
        /// names with no folder are skipped.
        /// </summary>
        public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
        {
            // NOTE: In Connection Engine, do not use ExpandRow in recursion or after a row is selected or group will be collapse.
            string[] split = GroupConnectionTypeManager.GetMultiGroups(groupName);

            Selection.UnselectAll();

            foreach (string item in split)
            {
                var target = string.IsNullOrEmpty(item) ? FirstVisibleItem : FindItem(item);

                if (!target.Equals(TreeIter.Zero))
                {
                    Selection.SelectIter(target);
                    ExpandToPath(ConnectionModelFilter.GetPath(target));
                }
            }
        }

        public string CurrentSelectedCustomFolder => string.Empty;

        /// <summary>
        /// Wraps each selected row in a TreeListNode that reads column 1 as text and column 2 as
        /// value; rows whose path no longer resolves are dropped.
        /// </summary>
        public ITreeListNode[] CurrentSelectedNodes
        {
            get
            {
                if (Selection.CountSelectedRows() != 0)
                {
                    var test = Selection.GetSelectedRows()
                        .Select(path =>
                        {
                            if (!Model.GetIter(out TreeIter iter, path))
                            {
                                return null;
                            }

                            return (ITreeListNode) new TreeListNode(Model, iter, 1, 2);
                        })
                        .FilterOutNull()
                        .ToArray();

                    return test;
                }

                return [];
            }
        }

        public bool IsCustomFolderSelected => false;
        public ITreeList TreeView { get; }

        public Connection[] GetGroupConnections(ITreeListNode nodeParam, bool includeConnectionGroup)
        {
            return [];
        }

        public void UpdateConnectedConnection(Guid id, string groupName, string remoteAppName)
        {
        }

        public void UpdateDisconnectedConnection(Guid id, string groupName, string remoteAppName)
        {
        }

        /// <summary>
        /// An empty group path creates nothing; otherwise the folder chain is built and the group
        /// connection registered for the full path.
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
        /// Toggles a row's expansion, taking a filtered-model path; rows without children are left
        /// alone.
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
        /// Expands the first top-level row if it has children. includeFolder also expands every
        /// folder row found in the store, and selectRoot then selects the first row.
        /// </summary>
        private void ExpandRoot(bool selectRoot = true, bool includeFolder = false)
        {
            var path = ConnectionModelFilter.GetPath(FirstVisibleItem);

            if (ConnectionModelFilter.IterHasChild(FirstVisibleItem))
            {
                ExpandRow(path, false);
            }

            if (includeFolder)
            {
                ConnectionStore?.Foreach((model, rowPath, iter) =>
                {
                    if (model.GetValue(iter, 2) is StringTag)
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
        /// Finds the first row in the filtered model that matches selectedEntry and selects it
        /// after expanding its ancestors. Accounts match by name, other entry types by PAM id; a
        /// null entry, PAM type None or no visible match changes nothing.
        /// </summary>
        private void ExpandToSelectedEntry(Connection selectedEntry, bool extendSelection = false)
        {
            if (selectedEntry?.PAM.PamType == PamConnectionType.None)
            {
                return;
            }

            TreePath path = new TreePath("0");
            bool pathFound = false;
            if (selectedEntry != null)
            {
                Model?.Foreach((model, treePath, iter) =>
                {
                    // Folder rows take part as temporary connections named after their full path.
                    Connection connection = model.GetValue(iter, CONN_TREE_COLUMN_VALUE) switch
                    {
                        Connection con => con,
                        StringTag stringTag => new Connection { Name = stringTag.Value },
                        _ => null,
                    };

                    if (selectedEntry.PAM.PamType == PamConnectionType.Account)
                    {
                        if (selectedEntry.Name != connection?.Name)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (connection?.PAM.Id != selectedEntry.PAM.Id)
                        {
                            return false;
                        }
                    }

                    path = treePath.Copy();
                    pathFound = true;
                    return true;
                });
            }

            if (!pathFound)
            {
                return;
            }

            // Without extendSelection the previous selection is cleared first.
            if (!extendSelection)
            {
                Selection.UnselectAll();
            }

            // Ancestors are expanded before selecting, so the selected row is shown in the tree.
            ExpandToPath(path);
            Selection.SelectPath(path);
        }

        /// <summary>
        /// Uses the private vault engine in private vault view mode and the data source engine
        /// otherwise.
        /// </summary>
        private Connection FindConnectionGroup(string currentGroup, bool allowNull = true)
        {
            if (Kernel.UIService.ViewMode == ViewMode.PrivateVault)
            {
                return EngineCurrencyManager.PrivateVaultEngine.FindConnectionGroup(currentGroup, allowNull);
            }

            return EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(currentGroup, allowNull);
        }

        /// <summary>
        /// Depth-first search below nodeParam for a folder whose StringTag value equals groupParam.
        /// Children are visited by index until a subtree returns a match or IterNthChild runs out.
        /// Example: seeking A\B from the root checks the root, then folder A (tag A), then A's
        /// child B (tag A\B), and returns B.
        /// </summary>
        private TreeIter FindNode(TreeIter nodeParam, string groupParam)
        {
            if (nodeParam.Equals(TreeIter.Zero))
            {
                return TreeIter.Zero;
            }

            var value = (ConnectionModelFilter.GetValue(nodeParam, 2) as StringTag)?.Value;

            if (value != null && value == groupParam)
            {
                return nodeParam;
            }

            var childPosition = 0;

            TreeIter child;

            TreeIter temp;

            do
            {
                if (!ConnectionModelFilter.IterNthChild(out child, nodeParam, childPosition++))
                {
                    return TreeIter.Zero;
                }

                temp = FindNode(child, groupParam);
            }
            while (temp.Equals(TreeIter.Zero));

            return temp;
        }

        /// <summary>
        /// Returns the folder row for a group path, creating missing levels. Empty paths become
        /// (Default) and trailing backslashes are trimmed, so A\B\ and A\B share one folder.
        /// </summary>
        private TreeIter FindTreeNodeGroup(TreeIter treeNode, string groupName, Connection connectionGroup)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                groupName = "(Default)";
            }

            groupName = groupName.TrimEnd('\\');

            // The full path may already be cached in this node's dictionary.
            var dictionary = GetGroupsDictionary(treeNode);

            if (dictionary.ContainsKey(groupName))
            {
                return dictionary[groupName];
            }

            var arr = groupName.Split('\\');

            string currentGroupName = string.Empty;

            // String.Split always returns at least one element, so every call reaches TryAdd; the
            // first connection seen for a path wins.
            if (arr.Length != 0)
            {
                groupConnections.TryAdd(groupName, connectionGroup);
            }

            // Builds the cumulative path level by level: A\B\C visits A, A\B, A\B\C, each looked
            // up or created under the previous level's row, with the last segment as display text.
            foreach (var group in arr)
            {
                if (!string.IsNullOrEmpty(currentGroupName))
                {
                    currentGroupName += "\\" + group;
                }
                else
                {
                    currentGroupName = group;
                }

                treeNode = FindTreeNodeSubGroup(treeNode, currentGroupName, group);
            }

            return treeNode;
        }

        /// <summary>
        /// Finds or appends one folder level under root: the cache is checked, then root's direct
        /// children by full-path tag, and only then is a new visible folder row appended.
        /// </summary>
        private TreeIter FindTreeNodeSubGroup(TreeIter root, string groupName, string text)
        {
            var key = groupName;
            var dictionary = GetGroupsDictionary(root);

            if (dictionary.ContainsKey(key))
            {
                return dictionary[key];
            }

            var store = ConnectionStore;

            if (store.IterChildren(out var iter, root))
            {
                do
                {
                    if (store.GetValue(iter, CONN_TREE_COLUMN_VALUE) is StringTag stringTag && stringTag.Value == groupName)
                    {
                        return iter;
                    }
                } while (store.IterNext(ref iter));
            }

            TreeIter toInsert = store.AppendValues(
                root,
                ImageResources.GetSvgSmallImage(SvgNames.Folder, imagePaletteType: ImagePaletteType.Custom).ToPixbuf(),
                text,
                new StringTag(groupName),
                true
            );

            // Only appended rows enter the cache here; rows found by the child scan are returned
            // without being cached.
            if (!dictionary.ContainsKey(groupName))
            {
                dictionary.Add(key, toInsert);
            }

            return toInsert;
        }

        /// <summary>
        /// Not used
        /// </summary>
        /// <param name="model"></param>
        /// <param name="nodeParam"></param>
        /// <param name="includeConnectionGroup"></param>
        /// <returns></returns>
        private Connection[] GetGroupConnections(ITreeModel model, TreeIter nodeParam, bool includeConnectionGroup)
        {
            return [];
        }

        /// <summary>
        /// Returns, creating it on first use, the cache dictionary of treeNode's parent, or of
        /// treeNode itself when it has no parent. The root and its direct children therefore share
        /// one dictionary.
        /// </summary>
        private Dictionary<string, TreeIter> GetGroupsDictionary(TreeIter treeNode)
        {
            var parentNode = treeNode;

            if (ConnectionStore.IterParent(out var parent, parentNode))
            {
                parentNode = parent;
            }

            if (!groupNodes.ContainsKey(parentNode))
            {
                groupNodes.Add(parentNode, new Dictionary<string, TreeIter>());
            }

            return groupNodes[parentNode];
        }

        /// <summary>
        /// Converts the filtered-model path to a string and back to an iterator; returns column 2's
        /// value, or null when the path doesn't resolve.
        /// </summary>
        private object GetTagFromPath(TreePath path)
        {
            if (ConnectionModelFilter.GetIterFromString(out TreeIter iter, path?.ToString()))
            {
                return ConnectionModelFilter.GetValue(iter, CONN_TREE_COLUMN_VALUE);
            }

            return null;
        }

        /// <summary>
        /// All visibility decisions go through FilterManager with the current Engine.
        /// </summary>
        private bool Include(Connection connection)
        {
            return FilterManager.Include(Engine, connection);
        }

        /// <summary>
        /// Adds one account row; vault-type entries are skipped. With no parent row the account
        /// goes under its GroupMain folder or the root, visible as Include says; with a parent it
        /// is appended there and always visible.
        /// </summary>
        private void LoadConnectionInTreeNode(TreeIter root, TreeIter parent, Connection connection)
        {
            var store = ConnectionStore;

            if (connection.PAM.PamType == PamConnectionType.Vault)
            {
                return;
            }

            Pixbuf image = GetEntryImage(Engine, connection);

            if (parent.Equals(TreeIter.Zero))
            {
                var insertNode = root;

                if (!string.IsNullOrEmpty(connection.GroupMain))
                {
                    insertNode = FindTreeNodeGroup(root, connection.GroupMain, connection);
                }

                // A Zero folder iterator leaves no place to insert, and the account is skipped.
                if (insertNode.Equals(TreeIter.Zero))
                {
                    return;
                }

                store.AppendValues(insertNode, image, connection.GetNameFormatted(Engine), connection, Include(connection));
            }
            else
            {
                store.AppendValues(parent, image, connection.GetNameFormatted(Engine), connection, true);
            }
        }

        /// <summary>
        /// Maps a filtered-model row to a Connection: account rows and the loaded root return their
        /// value, folder rows return the connection registered for their path or null.
        /// </summary>
        private Connection ToConnection(TreeIter node)
        {
            if (node.Equals(TreeIter.Zero))
            {
                return null;
            }

            var val = ConnectionModelFilter.GetValue(node, 2);

            if (val is not StringTag stringTag)
            {
                return val as Connection;
            }

            groupConnections.TryGetValue(stringTag.Value, out Connection value);
            return value;
        }

        /// <summary>
        /// Runs before the default handler, so setting RetVal true stops GTK's own handling of the
        /// press.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnButtonPressed(object sender, ButtonPressEventArgs arg)
        {
            // A right press with several rows selected is consumed so the multi-selection
            // survives; OnRightClick is invoked on release.
            if (arg.Event.Button == 3 && Selection.GetSelectedRows().Length > 1)
            {
                arg.RetVal = true;
                return;
            }

            // Double left click: if OnRowActivated already handled it, the press is swallowed and
            // the flag reset. Otherwise folders and session-root rows toggle, and double clicks on
            // other rows are consumed.
            if (arg.Event.Button == 1 && arg.Event.Type == EventType.TwoButtonPress)
            {
                if (reachActivateHandler)
                {
                    reachActivateHandler = false;
                    arg.RetVal = true;

                    return;
                }

                if (GetPathAtPos((int)arg.Event.X, (int)arg.Event.Y, out var path))
                {
                    var tag = GetTagFromPath(path);

                    if ((tag is StringTag) || (tag as IntTag)?.Value == SESSION_ROOT_TAG)
                    {
                        ExpandCollapse(path);
                    }
                    else
                    {
                        arg.RetVal = true;
                    }
                }
            }
            else if (!ShiftPressed
                     && arg.Event.Button == 1
                     && arg.Event.Type == EventType.ButtonPress
                     && Selection.GetSelectedRows().Length > 1)
            {
                // A plain press on a row already in a multi-selection blocks every selection
                // change until release; the release handler then decides what the click does.
                GetPathAtPos((int)arg.Event.X, (int)arg.Event.Y, out var path);

                if (path != null && Selection.PathIsSelected(path))
                {
                    Selection.SelectFunction = (selection, model, treePath, selected) => false;
                    isClickWaiting = true;
                }
            }
        }

        /// <summary>
        /// A right release invokes OnRightClick. A left release that ends a deferred click on a
        /// multi-selection applies that click now.
        /// </summary>
        private void OnButtonReleased(object sender, ButtonReleaseEventArgs arg)
        {
            if (arg.Event.Button == 3)
            {
                OnRightClick?.Invoke(this);
            }

            if (!ShiftPressed && isClickWaiting && arg.Event.Button == 1 && Selection.GetSelectedRows().Length > 1)
            {
                GetPathAtPos((int)arg.Event.X, (int)arg.Event.Y, out var path);
                // The normal selection function is restored before changing the selection.
                Selection.SelectFunction = (selection, model, treePath, selected) => true;
                isClickWaiting = false;

                if (path != null && Selection.PathIsSelected(path))
                {
                    // Ctrl removes the clicked row; otherwise only the clicked row stays selected.
                    if (Kernel.UIService.ControlPressed)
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

            // Covers releases where the deferred branch above didn't run, for example when Shift
            // is now held or fewer rows are selected.
            if (isClickWaiting && arg.Event.Button == 1)
            {
                Selection.SelectFunction = (selection, model, treePath, selected) => true;
                isClickWaiting = false;
            }
        }

        /// <summary>
        /// Any key release clears the activation flag, so a keyboard activation doesn't leave it
        /// set for a later double-click.
        /// </summary>
        private void OnKeyReleased(object sender, KeyReleaseEventArgs arg)
        {
            reachActivateHandler = false;
        }

        /// <summary>
        /// Windows-style navigation, active only when the option is set: Left on a collapsed row
        /// moves the cursor to its parent, and Right on an expanded row with children moves to the
        /// first child. Handled keys set RetVal so the default handler doesn't act too; other cases
        /// fall through.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnKeyPressed(object sender, KeyPressEventArgs args)
        {
            if (!OptionManager.Options.WindowsStyleTreeNavigation)
            {
                return;
            }

            TreePath[] paths = Selection.GetSelectedRows();

            if (paths == null || paths.Length == 0)
            {
                return;
            }

            if (!Model.GetIter(out var iter, paths[0]))
            {
                return;
            }

            switch (args.Event.Key)
            {
                // Keyboard Left key pressed
                case Gdk.Key.Left:

                    if (GetRowExpanded(paths[0]) == false)
                    {
                        if (Model.IterParent(out var parent, iter))
                        {
                            SetCursor(Model.GetPath(parent), Columns[0], false);
                            args.RetVal = true;
                        }
                    }

                    break;

                // Keyboard Right key pressed
                case Gdk.Key.Right:

                    if (Model.IterChildren(out var firstChild, iter) && GetRowExpanded(paths[0]))
                    {
                        SetCursor(Model.GetPath(firstChild), this.Columns[0], false);
                        args.RetVal = true;
                    }

                    break;
            }
        }

        /// <summary>
        /// Sets reachActivateHandler for OnButtonPressed, then toggles folders and session-root
        /// rows; activation of other rows sets RetVal.
        /// </summary>
        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            reachActivateHandler = true;
            var tag = GetTagFromPath(args.Path);

            if ((tag is StringTag) || (tag as IntTag)?.Value == SESSION_ROOT_TAG)
            {
                ExpandCollapse(args.Path);
            }
            else
            {
                args.RetVal = true;
            }
        }

        /// <summary>
        /// With several rows selected, only the main form's control states are refreshed;
        /// OnSelectionChange fires for zero or one selected row.
        /// </summary>
        private void OnTreeSelectionChanged(object sender, EventArgs args)
        {
            if (Selection.CountSelectedRows() > 1)
            {
                UIManager.FrmMain.SetControlStates();
                return;
            }

            OnSelectionChange?.Invoke(this);
        }

        public void ClearEngine(bool doOnEngineChanged = true)
        {
            Engine = ConnectionEngine.Dummy;
        }

        /// <summary>
        /// EngineCurrencyManager.AssertNotNull receives the engine by reference before it is
        /// stored.
        /// </summary>
        public void LoadEngine(ConnectionEngine engine)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);
            Engine = engine;
        }

        /// <summary>
        /// The first selected account row; folder rows are skipped, and with no account row selected
        /// both items are null.
        /// </summary>
        public (ConnectionEngine, Connection) CurrentConnectionEx => CurrentConnectionsEx.FirstOrDefault();

        /// <summary>
        /// Pairs each selected row whose value is a Connection with the engine found for the
        /// current data source and that connection's repository id. Folder rows are skipped, while
        /// the loaded root row holds a vault connection and is included.
        /// </summary>
        public ConnectionCollection CurrentConnectionsEx
        {
            get
            {
                var selections = Selection.GetSelectedRows();

                if (selections.IsEmpty())
                {
                    return new ConnectionCollection();
                }

                var connections = new ConnectionCollection();

                foreach (TreePath selection in selections)
                {
                    TreeIter iter;

                    if (Model.GetIter(out iter, selection))
                    {
                        var conn = Model.GetValue(iter, 2) as Connection;

                        if (conn != null) connections.Add(EngineCurrencyManager.Engine(Engine.DataSource, conn.RepositoryID.ToGuid()), conn);
                    }
                }

                return connections;
            }
        }

        /// <summary>
        /// Explicit interface member forwarding to TreeView.ExpandAll.
        /// </summary>
        void ITreeConnectionSource.ExpandAll()
        {
            ExpandAll();
        }
    }
}
