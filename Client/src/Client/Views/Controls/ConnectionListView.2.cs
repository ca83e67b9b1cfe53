/*
 * Shows connections as a flat GTK list whose rows live in a five-column ListStore, wrapped in a
 * TreeModelFilter that hides rows whose visibility column is false. LoadConnectionList filters the
 * input, remembers the current selection, empties the store, appends each connection (and
 * optionally its sorted children), then restores the selection through FindItem, FindNode and
 * ExpandToSelectedEntry. The selection properties read the object stored in the value column of
 * each selected row. Mouse, key and row-activation handlers turn GTK events into the
 * OnDoubleClick, OnRightClick and OnSelectionChange callbacks. They coordinate through the
 * isClickWaiting and reachActivateHandler flags.
 */
using Client.Managers;
using Client.Services;
using Client.Services.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Resources;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Services.Data;
using Daldevel.Utils;
using Gdk;
using GLib;
using Gtk;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Color = Gdk.Color;
using Key = Gdk.Key;
using Value = GLib.Value;

namespace Client.Views.Controls
{
    public class ConnectionListView : TreeView, IConnectionSource
    {
        /// <summary>
        /// The store under the filter, or null if Model is not a TreeModelFilter over a ListStore.
        /// Appends, removals and SetValue go here, while paths taken from the view belong to the
        /// filter.
        /// </summary>
        private ListStore ConnectionStore => (Model as TreeModelFilter)?.ChildModel as ListStore;

        private TreeModelFilter ConnectionModelFilter => Model as TreeModelFilter;

        #region Field

        /// <summary>
        /// These indexes must match the order of types given to the ListStore in the constructor:
        /// Pixbuf, string, GLib.Value, bool, string.
        /// </summary>
        private const int CONN_TREE_COLUMN_IMAGE = 0;
        private const int CONN_TREE_COLUMN_NAME = 1;
        private const int CONN_TREE_COLUMN_VALUE = 2;
        private const int CONN_TREE_COLUMN_VISIBLE = 3;
        private const int CONN_TREE_COLUMN_DESCRIPTION = 4;

        /// <summary>
        /// Same index as the private value column, so outside code reading column 2 gets the stored
        /// Connection or tag object.
        /// </summary>
        public const int CONN_TREE_COLUMN_TAG = 2;
        /// <summary>
        /// The double-click handlers ignore rows whose value is an IntTag holding 0.
        /// </summary>
        public const int SESSION_ROOT_TAG = 0;

        #endregion

        #region IConnectionSource Members

        public bool AllowFilter { get; set; }

        public ConnectionSourceContext ConnectionSourceContext { get; set; }

        /// <summary>
        /// The first selected Connection in GetSelectedRows order, or null when no selected row
        /// holds a Connection.
        /// </summary>
        public Connection CurrentConnection
        {
            get
            {
                Connection[] connections = CurrentConnections;

                if (connections.Length == 0)
                {
                    return null;
                }

                return connections[0];
            }
        }

        public Connection[] CurrentConnections
        {
            get
            {
                // Selected paths refer to Model, the filter, so iterators come from it. Rows
                // holding a StringTag or IntTag are skipped, so the result can be shorter than the
                // number of selected rows.
                TreePath[] paths = Selection.GetSelectedRows();

                if (paths.IsEmpty())
                    return new Connection[0];

                List<Connection> currentSelection = new List<Connection>();

                foreach (TreePath path in paths)
                {
                    if (Model.GetIter(out TreeIter treeIter, path))
                    {
                        if (Model.GetValue(treeIter, ConnectionListView.CONN_TREE_COLUMN_VALUE) is Connection connection)
                        {
                            currentSelection.Add(connection);
                        }
                    }
                }

                return currentSelection.ToArray();
            }
        }

        /// <summary>
        /// This list has no separate group nodes, so the with-groups variants return the plain
        /// selection.
        /// </summary>
        public Connection[] CurrentConnectionsWithGroups => CurrentConnections;

        public Connection CurrentConnectionWithGroup
        {
            get
            {
                if (CurrentConnectionsWithGroups.Length == 0)
                    return null;
                return CurrentConnectionsWithGroups[0];
            }
        }

        public Connection CurrentFocusedConnection => CurrentConnection;

        /// <summary>
        /// The GroupMain of the first selected connection, falling back to LoadedGroup when nothing
        /// is selected.
        /// </summary>
        public string CurrentGroup
        {
            get
            {
                if (CurrentConnection != null)
                    return CurrentConnection.GroupMain;

                return LoadedGroup;
            }
        }

        public Connection CurrentGroupConnection => null;

        public Connection[] CurrentSelection => CurrentConnections;

        public bool IsConnectionRootSelected => false;

        [DefaultValue(false)]
        public bool IgnoreGroups { get; set; }

        [DefaultValue(false)]
        public bool IsGroupConnectionDashboard { get; set; }

        public bool IsFavorites
        {
            get
            {
                // Favorites-only filtering applies only while the global option filter is in use.
                if (!UseOptionFilter)
                    return false;

                return OptionManager.Options.IncludeOnlyFavoriteOnlyInFilter;
            }
        }

        /// <summary>
        /// With a custom filter, any non-empty CustomFilterString counts. Otherwise, either the
        /// favorites-only option or a non-empty global filter string counts. LoadConnectionList
        /// checks this together with AllowFilter before pre-filtering.
        /// </summary>
        public bool IsFiltered
        {
            get
            {
                if (!UseOptionFilter)
                    return !string.IsNullOrEmpty(CustomFilterString);

                if (IsFavorites)
                    return true;

                return !string.IsNullOrEmpty(FilterManager.Filter);
            }
        }

        public bool IsGroupSelected
        {
            get
            {
                // True only in this context, and only when a group is current and at least one
                // selected connection is itself a group.
                if (ConnectionSourceContext == ConnectionSourceContext.PRIVATE_EXTERNAL_QUATALOG)
                {
                    if (string.IsNullOrEmpty(CurrentGroup))
                        return false;

                    foreach (Connection connection in CurrentConnectionsWithGroups)
                    {
                        if (connection.ConnectionType == ConnectionType.Group)
                            return true;
                    }

                    return false;
                }

                return false;
            }
        }

        public string LoadedGroup { get; set; }

        public ConnectionRootType RootType => ConnectionRootType.SessionTreeNode;

        public bool ShowCredentialGroupOnly { get; set; }

        public bool ShowSessionGroupOnly { get; set; }

        public bool ShowSessionToolGroupOnly { get; set; }

        /// <summary>
        /// Read by Include only when UseOptionFilter is false.
        /// </summary>
        public string CustomFilterString { get; set; } = string.Empty;

        public bool UseOptionFilter { get; set; } = true;

        public Action<IConnectionSource> OnDoubleClick { get; set; }

        public Action<IConnectionSource> OnRightClick { get; set; }

        public Action<IConnectionSource> OnSelectionChange { get; set; }

        #endregion

        #region Customs Properties

        /// <summary>
        /// When true, AddConnections adds only the given connections, not their children.
        /// </summary>
        public bool IgnoreSubConnection { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Starts from the given image or the connection's small image. When an overlay applies, it
        /// draws onto a copy so the pixbuf from GetSmallImage is not painted over. A null
        /// connection returns the image argument unchanged, which is null by default.
        /// </summary>
        private static Pixbuf GetEntryImage(Connection connection, Pixbuf image = null)
        {
            if (connection == null)
                return image;


            if (image == null)
                image = (Pixbuf)connection.GetSmallImage();

            Pixbuf overlay = GetEntryOverlay(connection);

            if (overlay != null)
            {
                image = image.Copy();
                // Offsets 0, scale 1 and alpha 255 draw the overlay unscaled and fully opaque from
                // the top-left corner over the whole image area.
                overlay.Composite(image, 0, 0, image.Width, image.Height, 0, 0, 1, 1, InterpType.Nearest, 255);
            }

            return image;
        }

        /// <summary>
        /// Checks run in priority order: check-out (green if by the current user, red otherwise),
        /// edit lock elsewhere, running elsewhere, shortcut, jump, then favorite. The first match
        /// wins, so a checked-out favorite shows only the check-out overlay. Returns null when
        /// nothing applies.
        /// </summary>
        private static Pixbuf GetEntryOverlay(Connection connection)
        {
            if (ConnectionStateManager.IsCheckedOut(connection))
            {
                return (Pixbuf)(ConnectionStateManager.IsCheckOutFromCurrentUser(connection)
                    ? ImageResources.CheckOutGreenOverlaySmall
                    : ImageResources.CheckOutRedOverlaySmall);
            }
            else if (ConnectionStateManager.IsLockEditElsewhere(connection))
            {
                return (Pixbuf)ImageResources.LockEditOverlaySmall;
            }
            else if (ConnectionStateManager.IsRunningElsewhere(connection))
            {
                return (Pixbuf)ImageResources.RunningOverlaySmall;
            }

            // Permanent marks every shortcut, while ShowInSubDisplacementOnly skips shortcut
            // roots. When no shortcut overlay results, control falls through to the jump and
            // favorite checks.
            switch (OptionManager.Options.ShortcutOverlayMode)
            {
                case ShortcutOverlayMode.Permanent:
                    {
                        if (connection.IsShortcut)
                            return (Pixbuf)ImageResources.ShortcutOverlaySmall;
                        break;
                    }
                case ShortcutOverlayMode.ShowInSubDisplacementOnly:
                    {
                        if (connection.IsShortcut && !connection.IsShortcutRoot)
                            return (Pixbuf)ImageResources.ShortcutOverlaySmall;
                        break;
                    }
            }

            // The favorite image is considered only when the jump overlay does not apply.
            if ((OptionManager.Options.JumpDisplayClue == JumpDisplayClue.All
                 || OptionManager.Options.JumpDisplayClue == JumpDisplayClue.Permanent)
                && connection.IsJump)
            {
                return (Pixbuf)ImageResources.JumpOverlaySmall;
            }
            else
            {
                if (OptionManager.Options.ShowFavoriteInConnectionList && connection.FavoriteStatus != FavoriteStatus.None)
                    return (Pixbuf)connection.FavoriteImage;
            }

            return null;
        }

        public void ScrollToSelectedConnection()
        {
            TreePath[] rows = Selection.GetSelectedRows();

            if (rows.Length == 0)
            {
                return;
            }

            // A null column means no horizontal scrolling. The first selected row is placed a
            // quarter of the way down the visible area.
            ScrollToCell(rows[0], null, true, 0.25f, 0.0f);
        }

        public void BeginRefreshView(bool checkOnline)
        {
            throw new System.NotSupportedException();
        }

        public void BeginRename()
        {
        }

        public void EndRefreshView(bool checkOnline)
        {
            throw new System.NotSupportedException();
        }

        public void ExpandGroup(string groupName, ConnectionRootType connectionRootType)
        {
        }

        /// <summary>
        /// Walks the filter's top-level rows and runs a depth-first FindNode from each. Only
        /// visible rows are searched, and the iterator returned belongs to the filter.
        /// TreeIter.Zero means not found.
        /// </summary>
        public TreeIter FindItem(Guid connectionId, string groupName, bool includeGroups = false)
        {
            if (!ConnectionModelFilter.GetIterFirst(out TreeIter parentNode))
            {
                return TreeIter.Zero;
            }

            // Without an argument this counts top-level rows.
            if (ConnectionModelFilter.IterNChildren() == 0)
                return TreeIter.Zero;

            do
            {
                TreeIter node = FindNode(parentNode, connectionId, groupName, includeGroups);

                if (!node.Equals(TreeIter.Zero))
                    return node;

            } while (ConnectionModelFilter.IterNext(ref parentNode));

            return TreeIter.Zero;
        }

        public void NotifyCurrentConnectionListChanged()
        {
        }

        /// <summary>
        /// Refresh ConnectionListView using current Filter and current RootType
        /// </summary>
        public void RefreshView(bool checkOnline)
        {
            ((IConnectionSource)UIManager.FrmMain).RefreshView(checkOnline);
        }


        public void RefreshViewChangeRepository(bool checkOnline)
        {
            throw new System.NotSupportedException();
        }

        #endregion

        #region IConnectionSource Method

        /// <summary>
        /// Skips null entries and, when IgnoreGroups is set, groups, together with their children.
        /// Children are appended right after their parent as flat rows. With
        /// IncludeSubConnectionsOnlyInFilter a child is added only if Include accepts it; otherwise
        /// every child is added and only hidden through the visibility column.
        /// </summary>
        private void AddConnections(IEnumerable<Connection> connections)
        {
            foreach (Connection connection in connections)
            {
                if (connection == null)
                    continue;

                if (connection.ConnectionType == ConnectionType.Group && IgnoreGroups)
                    continue;

                AddConnection(connection);

                if (!IgnoreSubConnection)
                {
                    foreach (var subConnection in connection.GetChildrenSorted())
                    {
                        if (OptionManager.Options.IncludeSubConnectionsOnlyInFilter)
                        {
                            if (Include(subConnection))
                            {
                                AddConnection(subConnection);
                            }
                        }
                        else
                        {
                            AddConnection(subConnection);
                        }
                    }
                }
            }
        }

        private void AddConnection(Connection connection)
        {
            var store = ConnectionStore;
            var image = GetEntryImage(connection);
            // Values follow the column order. The visibility column stores the Include result, so
            // rows failing the filter stay in the store but are hidden by the TreeModelFilter.
            var node = store.AppendValues(image, connection.Name, connection, Include(connection), connection.Description);

            // An embedded open session replaces the composed image with the connected status icon,
            // dropping any overlay.
            if (OpenedConnectionManager.IsOpenedEmbedded(connection))
            {
                SetNodeConnected(node);
            }
        }

        public void LoadConnectionList(Connection[] connections,
            ConnectionViewMode viewMode = ConnectionViewMode.Group)
        {
            ViewMode = viewMode;


            // A null list is treated as empty, so the method can still clear the view.
            if (connections == null)
                connections = new Connection[0];

            // When filtering is allowed and active, excluded connections are dropped entirely
            // instead of being stored as hidden rows.
            if (AllowFilter && IsFiltered)
            {
                connections = connections.Where(Include).ToArray();
            }

            // The filter's GetIterFirst reports whether any visible row exists. When none exists
            // and the input is empty, the method returns before clearing.
            bool hasConnections = ConnectionModelFilter.GetIterFirst(out _);

            if (!hasConnections && connections.Length == 0)
                return;

            // The selection is captured before clearing, because removing the rows discards it. It
            // is restored afterwards by ID and GroupMain, with group lookup enabled.
            var selectedConnections = CurrentConnections;

            ClearConnectionTree();

            AddConnections(connections);

            if (selectedConnections != null && selectedConnections.Length > 0)
            {
                SelectConnections(selectedConnections, true);
            }
        }

        #endregion

        #region Selection

        public void SelectConnection(Connection connection, bool extendSelection)
        {
            // Selects the first visible row with the connection's ID. It then scrolls to the first
            // selected row, which is not necessarily the one just selected when extending.
            ExpandToSelectedEntry(connection, extendSelection);
            ScrollToSelectedConnection();
        }

        public void SelectConnection(Connection connection)
        {
            SelectConnection(connection, false);
        }

        public void SelectConnections(Connection[] connections, bool includeGroups = false)
        {
            bool isFirst = false;
            // All iterators are resolved before any selection changes. Connections with no visible
            // row are skipped. The first match replaces the selection, because isFirst starts
            // false and is passed as extendSelection; every later match extends it. For example,
            // with A and B both found, A ends up selected alone, then B is added.
            foreach (TreeIter treeIter in connections.Select(connection => FindItem(connection.ID, connection.GroupMain, includeGroups)).ToArray())
            {
                if (!treeIter.Equals(TreeIter.Zero))
                {
                    TreePath path = ConnectionModelFilter.GetPath(treeIter);
                    SelectConnection(GetConnection(path), isFirst);

                    isFirst = true;
                }
            }
        }

        public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
        {
        }

        #endregion

        protected static bool HasConnectionType(Connection[] connections, ConnectionType connectionType)
        {
            // False for a null or empty array; otherwise true as soon as one element has the
            // requested type.
            if (ArrayUtils.IsNullOrEmpty(connections))
                return false;

            foreach (Connection connection in connections)
            {
                if (connection.ConnectionType == connectionType)
                    return true;
            }

            return false;
        }

        protected static bool HasCredentialGroup(Connection[] connections)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
                return false;

            foreach (Connection connection in connections)
            {
                // Matches only groups whose details mark them as credential-only.
                if (connection.ConnectionType == ConnectionType.Group && connection.GroupDetails.IsCredendialOnly)
                    return true;
            }

            return false;
        }

        private void ClearConnectionTree()
        {
            //Remove the event handler before changing nodes list
            Selection.Changed -= OnTreeSelectionChanged;

            // Paths are copied because the path passed to the Foreach callback is only valid
            // during that call.
            List<TreePath> paths = new List<TreePath>();
            ConnectionStore.Foreach(
                delegate (ITreeModel model, TreePath path, TreeIter iter)
                {
                    paths.Add(path.Copy());
                    return false;
                });

            // Removing from the end keeps the remaining stored paths valid. In forward order,
            // removing row 0 would shift old row 1 to index 0, and the stored path "1" would then
            // remove old row 2.
            paths.Reverse();

            foreach (var path in paths)
            {
                if (ConnectionStore.GetIter(out var iter, path))
                    ConnectionStore.Remove(ref iter);
            }

            // The iterators kept here referred to the removed rows, so they are dropped. The
            // handler is reattached only after the store is empty.
            groupNodes.Clear();
            Selection.Changed += OnTreeSelectionChanged;
        }


        private void ExpandToSelectedEntry(Connection selectedEntry, bool extendSelection = false)
        {
            TreePath path = new TreePath("0");
            bool pathFound = false;

            if (selectedEntry != null)
            {
                // Walks visible rows in order and stops at the first one whose Connection, or
                // group resolved from a StringTag, has the selected ID. GroupMain is not compared,
                // so the first row with that ID wins.
                Model?.Foreach(delegate (ITreeModel model, TreePath treePath, TreeIter iter)
                {
                    object currentItem = model.GetValue(iter, CONN_TREE_COLUMN_VALUE);
                    var connection = currentItem as Connection ?? (currentItem is StringTag stringTag
                        ? FindConnectionGroup(stringTag.Value, false)
                        : null);
                    if ((connection?.ID ?? Guid.Empty) != selectedEntry.ID)
                        return false;

                    path = treePath.Copy();
                    pathFound = true;

                    return true;
                });
            }


            // With no match the current selection is left untouched. The initial "0" path is never
            // used.
            if (!pathFound)
                return;


            // Without extendSelection, the found row replaces the whole selection.
            if (!extendSelection)
            {
                Selection.UnselectAll();
            }

            ExpandToPath(path);
            Selection.SelectPath(path);
        }

        private Connection FindConnectionGroup(string currentGroup, bool allowNull = true)
        {
            // Group lookup uses the private vault engine in Password view mode and the data source
            // engine otherwise.
            if (UIService.ViewMode == Daldevel.RemoteDesktopManager.ViewMode.Password)
                return EngineCurrencyManager.PrivateVaultEngine.FindConnectionGroup(currentGroup, allowNull);
            return EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(currentGroup, allowNull);
        }

        /// <summary>
        /// Depth-first search over filter iterators. A node matches only when its Connection has
        /// both the given ID and the given GroupMain. An empty ID or a Zero iterator returns Zero
        /// at once.
        /// </summary>
        private TreeIter FindNode(TreeIter nodeParam, Guid connectionID, string groupName, bool includeGroups = false)
        {
            if (connectionID == Guid.Empty || nodeParam.Equals(TreeIter.Zero))
            {
                return TreeIter.Zero;
            }

            var tag = ConnectionModelFilter.GetValue(nodeParam, CONN_TREE_COLUMN_VALUE);
            Connection connection = tag as Connection;
            // Group rows are resolved only when includeGroups is set. This lookup always uses the
            // data source engine, unlike FindConnectionGroup.
            if (includeGroups && connection == null && tag is StringTag stringTag)
                connection = EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(stringTag.Value);

            if (connection != null && connection.ID == connectionID && connection.GroupMain == groupName)
            {
                return nodeParam;
            }
            else
            {
                // ListStore rows have no children, so in this list the loop body does not run and
                // only top-level rows can match.
                for (int i = 0; i < ConnectionModelFilter.IterNChildren(nodeParam); i++)
                {
                    if (!ConnectionModelFilter.IterNthChild(out TreeIter childNode, nodeParam, i))
                        break;
                    
                    TreeIter node = FindNode(childNode, connectionID, groupName, includeGroups);
                    
                    if (!node.Equals(TreeIter.Zero))
                        return node;
                }
            }

            return TreeIter.Zero;
        }

        /// <summary>
        /// A Connection value is returned directly, and a StringTag is resolved to its group. An
        /// IntTag, any other value, an invalid path or a non-filter model gives null.
        /// </summary>
        private Connection GetConnection(TreePath path)
        {
            if (!(Model is TreeModelFilter filterModel))
                return null;

            if (!filterModel.GetIter(out TreeIter iter, path))
                return null;

            if (filterModel.GetValue(iter, ConnectionListView.CONN_TREE_COLUMN_VALUE) is Connection)
            {
                return filterModel.GetValue(iter, ConnectionListView.CONN_TREE_COLUMN_VALUE) as Connection;
            }

            if (!(filterModel.GetValue(iter, ConnectionListView.CONN_TREE_COLUMN_VALUE) is StringTag)) return null;
            var groupIdentifier = (StringTag)filterModel.GetValue(iter, CONN_TREE_COLUMN_VALUE);
            return FindConnectionGroup(groupIdentifier.Value, false);

        }

        /// <summary>
        /// Searches the store itself, so hidden rows are included and the iterator belongs to the
        /// store, not the filter. A match needs the same ID and GroupMain, and IsRemoteApp must
        /// accept remoteAppName. The Foreach stops at the first match, and false with Zero means no
        /// row matched.
        /// </summary>
        private bool GetConnectionIter(Guid id, string groupName, string remoteAppName, out TreeIter iter)
        {
            TreeIter connectionIter = TreeIter.Zero;
            ConnectionStore.Foreach((treeModel, path, treeIter) =>
            {
                Connection connection = treeModel.GetValue(treeIter, CONN_TREE_COLUMN_VALUE) as Connection;

                if (connection == null)
                    return false;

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

        private object GetTagFromPath(TreePath path)
        {
            // Converts the path to its string form to get a filter iterator, then returns whatever
            // the value column holds.
            if (ConnectionModelFilter.GetIterFromString(out TreeIter iter, path?.ToString()))
                return ConnectionModelFilter.GetValue(iter, CONN_TREE_COLUMN_VALUE);
            return null;
        }

        private bool Include(Connection connection)
        {
            // The custom filter passes both the filter and the name through
            // ToCaseInsensitiveFilter, then does a substring test. An empty custom filter accepts
            // every connection. A null connection, or the option filter, defers to
            // FilterManager.Include.
            if (!UseOptionFilter && connection != null)
            {
                if (!string.IsNullOrEmpty(CustomFilterString))
                {
                    var filter = FilterManager.ToCaseInsensitiveFilter(CustomFilterString);
                    var name = FilterManager.ToCaseInsensitiveFilter(connection.Name);
                    if (name.Contains(filter))
                        return true;
                    return false;
                }
                else
                {
                    return true;
                }
            }

            return FilterManager.Include(connection);
        }

        /// <summary>
        /// ConnectBefore runs this ahead of the TreeView's own press handling, so setting RetVal to
        /// true stops the default selection change.
        /// </summary>
        [ConnectBefore]
        private void OnButtonPressed(object sender, ButtonPressEventArgs arg)
        {
            // Consuming the right press keeps a multi-row selection intact. The release handler
            // then raises OnRightClick for all selected rows.
            if (arg.Event.Button == 3)
            {
                // Workaround: When the right click button happen only 1 connection is selected.
                TreePath[] selectedPaths = Selection.GetSelectedRows();
                if (selectedPaths.Length > 1)
                {
                    arg.RetVal = true;
                    return;
                }
            }

            if (arg.Event.Button == 1 && arg.Event.Type == EventType.TwoButtonPress)
            {
                //In Gtk 3.0.0, unlike what is documented, the TreeView datasource change just after the double click
                if (reachActivateHandler)
                {
                    reachActivateHandler = false;
                    arg.RetVal = true;
                    return;
                }

                if (GetPathAtPos((int)arg.Event.X, (int)arg.Event.Y, out TreePath selectedPath))
                {
                    // Rows holding a StringTag or an IntTag of 0 return without setting RetVal, so
                    // default handling continues and no callback is raised.
                    if (GetTagFromPath(selectedPath) is StringTag || (GetTagFromPath(selectedPath) as IntTag)?.Value == 0)
                    {
                        return;
                    }

                    this.OnDoubleClick?.Invoke(this);
                    arg.RetVal = true;
                }
            }
            else if (!ShiftPressed && arg.Event.Button == 1 && arg.Event.Type == EventType.ButtonPress && Selection.GetSelectedRows().Length > 1)
            {
                // A plain left press on an already-selected row of a multi-selection would
                // collapse it. The select function refuses all changes for now, and isClickWaiting
                // tells the release handler to apply the click instead.
                GetPathAtPos((int)arg.Event.X, (int)arg.Event.Y, out TreePath clickPath);

                if (clickPath != null && Selection.PathIsSelected(clickPath))
                {
                    //Prevent Multi-Selection from changing on click
                    Selection.SelectFunction = (TreeSelection selection, ITreeModel model, TreePath treePath, bool selected) => false;
                    isClickWaiting = true;
                }
            }
        }

        private void OnButtonReleased(object sender, ButtonReleaseEventArgs arg)
        {

            if (arg.Event.Button == 3)
            {
                // Mouse right-clicks raise the context callback on release, after the press
                // handler has left the selection as it was.
                this.OnRightClick?.Invoke(this);
            }

            // Only a left release resolves a pending click. The select function is restored first,
            // because the changes below would otherwise be refused.
            bool wasClickWaiting = isClickWaiting && arg.Event.Button == 1;
            if (wasClickWaiting)
            {
                Selection.SelectFunction = (TreeSelection selection, ITreeModel model, TreePath treePath, bool selected) => true;
                isClickWaiting = false;
            }

            // Example: rows 1, 2 and 3 are selected and row 2 is clicked. With Ctrl held only row
            // 2 is unselected. Without Ctrl only row 2 remains selected.
            if (!ShiftPressed && wasClickWaiting && Selection.GetSelectedRows().Length > 1)
            {
                GetPathAtPos((int)arg.Event.X, (int)arg.Event.Y, out TreePath clickPath);

                if (clickPath != null && Selection.PathIsSelected(clickPath))
                {
                    if (UIService.ControlPressed)
                    {
                        Selection.UnselectPath(clickPath);
                    }
                    else
                    {
                        Selection.UnselectAll();
                        Selection.SelectPath(clickPath);
                    }
                }
            }
        }

        private void OnKeyReleased(object sender, KeyReleaseEventArgs arg)
        {
            // Keyboard activation also sets the flag, so clearing it here stops a later mouse
            // double click from being swallowed.
            reachActivateHandler = false;
        }

        /// <summary>
        /// Set on a left press inside a multi-selection; cleared on the next left release.
        /// </summary>
        private bool isClickWaiting = false;
        /// <summary>
        /// Set by OnRowActivated; consumed by the next double-click press or cleared on key
        /// release.
        /// </summary>
        private bool reachActivateHandler = false;

        //Systems Events/Handlers
        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            //Prevent the TreeView from trying to find into a modified list (in Gtk 3.0.0)
            reachActivateHandler = true;

            // Uses the same tag rule as the double-click press path, so both routes ignore the
            // same rows.
            if (GetTagFromPath(args.Path) is StringTag || (GetTagFromPath(args.Path) as IntTag)?.Value == 0)
            {
                return;
            }

            this.OnDoubleClick?.Invoke(this);
            args.RetVal = true;
        }

        private void OnTreeSelectionChanged(object sender, System.EventArgs args)
        {
            OnSelectionChange?.Invoke(this);
        }

        public ConnectionListView(IntPtr raw) : base(raw)
        {
            // The value column is typed GLib.Value so it can hold Connection, StringTag or IntTag
            // objects.
            ListStore entryStore = new ListStore(
                typeof(Pixbuf),
                typeof(string),
                typeof(GLib.Value),
                typeof(bool),
                typeof(string)
            );

            // A null virtual root makes the filter expose the whole store.
            TreeModelFilter storeFilter = new TreeModelFilter(entryStore, null);
            Model = storeFilter;

            ButtonPressEvent += OnButtonPressed;
            ButtonReleaseEvent += OnButtonReleased;
            KeyReleaseEvent += OnKeyReleased;
            RowActivated += OnRowActivated;
            Selection.Changed += OnTreeSelectionChanged;

            // Keyboard-invoked context menus raise the same callback as a mouse right release.
            PopupMenu += delegate
            {
                this.OnRightClick?.Invoke(this);
            };

            if (Model is TreeModelFilter tmf)
            {
                // Binds visibility to the boolean column that AddConnection fills from Include.
                tmf.VisibleColumn = CONN_TREE_COLUMN_VISIBLE;
            }
        }

        /// <summary>
        /// Expects a store iterator, such as the one returned by AppendValues, not a filter
        /// iterator.
        /// </summary>
        private void SetNodeConnected( TreeIter node)
        {
            ConnectionStore?.SetValue(node, CONN_TREE_COLUMN_IMAGE, ImageResources.StatusConnectedSmall.ToPixbuf());
        }

        public ConnectionViewMode ViewMode { get; set; }

        /// <summary>
        /// Read from the shared keyboard state rather than from the event's modifier mask.
        /// </summary>
        private bool ShiftPressed => KeyboardManager.ShiftPressed;
        /// <summary>
        /// Keyed by store iterators. It is cleared whenever the store is emptied, since its
        /// iterators would no longer refer to rows.
        /// </summary>
        private readonly Dictionary<TreeIter, Dictionary<string, TreeIter>> groupNodes = new Dictionary<TreeIter, Dictionary<string, TreeIter>>();
    }
}
