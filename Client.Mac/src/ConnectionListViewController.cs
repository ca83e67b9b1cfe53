/*
 * Shows connections in an outline view whose rows come from a tree controller bound to the view
 * model's list, as groups with child items or as a flat list, and turns the selected or
 * right-clicked rows into Connection objects for menus, renaming and opening. Columns are built
 * from the saved ListViewInfo or the view model's defaults, switched on and off from
 * ColumnToggleMenu, rebuilt, and written back to the options through SaveColumns; _suspendLayout
 * keeps SaveColumns quiet while columns are being built. Initialize creates the session menu
 * manager that AwakeFromNib passes to the context menu delegate, so if AwakeFromNib ran first that
 * delegate would hold null. A rename made in a cell comes back through the view model's
 * ListItemRenamed event and is saved to the data source.
 */
#region	Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using AppKit;

using CoreGraphics;

using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;

using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.Utils;

using ThirdParty;

using LogManager = Daldevel.RemoteDesktopManager.Managers.LogManager;

#endregion
namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under this name so the NIB can create it, and it implements the connection source
    /// interface that the session menu manager reads selection through.
    /// </summary>
    [Register("ConnectionListViewController")]
    public class ConnectionListViewController : Client.BaseViewController, Daldevel.RemoteDesktopManager.Forms.IConnectionSourceMac
    {
        #region Fields

        private const string ImageColumnIdentifier = "ImageColumn";
        private const string OutlineColumnIdentifier = "OutlineColumn";

        /// <summary>
        /// Saved column layout: InitializeColumns and the column rebuild read its Infos, and
        /// SaveColumns replaces them before it saves the options.
        /// </summary>
        private readonly ListViewInfo _listViewInfo;
        private NSBorderType _borderType;
        /// <summary>
        /// The array from the last LoadConnections call, loaded again after the columns are rebuilt
        /// so the rows get cells for the new columns.
        /// </summary>
        private Connection[] _sortedConnectionsCache;
        /// <summary>
        /// Built in Initialize with this controller as its Source; it fills the context menu each
        /// time the menu needs an update.
        /// </summary>
        private SessionMenuManager _delegatePopulateMenu;
        /// <summary>
        /// True while the NIB loads or while columns are being added, so column move or resize
        /// callbacks that arrive during those steps do not save a half-built layout.
        /// </summary>
        private bool _suspendLayout;
        private readonly ConnectionListViewModel ViewModel = new ConnectionListViewModel();
        /// <summary>
        /// Column name and width pairs chosen when the columns are first set up;
        /// SetupColumnListMenu uses them to decide which menu items start checked.
        /// </summary>
        private (string, int)[] _connectionColumns = new (string, int)[0];

        #endregion

        #region Constructors
        public ConnectionListViewController(IntPtr handle) : base(handle)
        {
            // Each constructor subscribes to ListItemRenamed, so a rename made in a cell is saved
            // no matter how the controller was created.
            ViewModel.ListItemRenamed += onListItemRenamed;
        }

        [Export("initWithCoder:")]
        public ConnectionListViewController(NSCoder coder) : base(coder)
        {
            ViewModel.ListItemRenamed += onListItemRenamed;
        }

        /// <summary>
        /// Instances created in code turn the option filter off and use the given layout, which
        /// InitializeColumns reads later.
        /// </summary>
        public ConnectionListViewController(ListViewInfo listViewInfo) : base("ConnectionListViewController", NSBundle.MainBundle)
        {	
            UseOptionFilter = false;
            ViewModel.ListItemRenamed += onListItemRenamed;
            _listViewInfo = listViewInfo;
        }

        public ConnectionListViewController() : base("ConnectionListViewController", NSBundle.MainBundle)
        {	
            // A new ListViewInfo has no saved Infos, so InitializeColumns falls back to the view
            // model's default columns.
            UseOptionFilter = false;
            ViewModel.ListItemRenamed += onListItemRenamed;
            _listViewInfo = new ListViewInfo();
        }
        #endregion

        #region Outlets

        [Outlet]
        private NSMenu ColumnToggleMenu { get; set; }

        [Outlet]
        private NSMenu connectionContextMenu { get; set; }

        [Outlet]
        private ConnectionListOutlineView ovItems { get; set; }

        [Outlet]
        private NSTreeController tcItems { get; set; }

        /// <summary>
        /// Disposes each outlet and sets it to null; the null checks make a second call do nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (ColumnToggleMenu != null)
            {
                ColumnToggleMenu.Dispose();
                ColumnToggleMenu = null;
            }

            if (connectionContextMenu != null)
            {
                connectionContextMenu.Dispose();
                connectionContextMenu = null;
            }

            if (ovItems != null)
            {
                ovItems.Dispose();
                ovItems = null;
            }

            if (tcItems != null)
            {
                tcItems.Dispose();
                tcItems = null;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised at the end of each LoadConnections, after the list is rebuilt, the earlier
        /// selection restored and all rows expanded.
        /// </summary>
        public event EventHandler OnAfterLoadConnections;

        #endregion

        #region Properties

        public bool AllowCredentials
        {
            get { return ViewModel.AllowCredentials; }
            set { ViewModel.AllowCredentials = value; }
        }

        public bool AllowGroups
        {
            get { return ViewModel.AllowGroups; }
            set { ViewModel.AllowGroups = value; }
        }

        public bool AlternatingRow
        {
            get { return ovItems.UsesAlternatingRowBackgroundColors; }
            set { ovItems.UsesAlternatingRowBackgroundColors = value; }
        }

        /// <summary>
        /// Exported as the KVC key that the tree controller binding in AwakeFromNib starts its key
        /// path from.
        /// </summary>
        [Export("arrangedObjects")]
        public new Client.List ArrangedObjects => (Client.List)ViewModel.List;

        /// <summary>
        /// The new value is stored, but it only reaches the enclosing scroll view when the outline
        /// view outlet is already connected.
        /// </summary>
        public NSBorderType BorderType
        {
            get { return _borderType; }
            set 
            {
                if (_borderType != value)
                {
                    _borderType = value;
                    if (ovItems != null)
                    {
                        ovItems.EnclosingScrollView.BorderType = _borderType;
                    }
                }
            }
        }

        /// <summary>
        /// The first entry of CurrentConnections, or null when nothing is selected or
        /// right-clicked.
        /// </summary>
        public Connection CurrentConnection
        {
            get
            {
                var connections = CurrentConnections;
                return connections.Length == 0 ? null : connections[0];
            }
        }

        public ConnectionModel CurrentConnectionModel
        {
            // Builds a new ConnectionModel on each read, so two reads do not return the same
            // object.
            get => CurrentConnection == null ? null : new ConnectionModel(CurrentConnection);
        }

        /// <summary>
        /// Maps each selected node to the Connection in its tag; a node that is not an ITagNode is
        /// skipped, and a tag that is not a Connection gives a null entry.
        /// </summary>
        public Connection[] CurrentConnections
        {
            get
            {
                if (!SelectionIsValid)
                    return new Connection[0];

                var results = new List<Connection>();
                var selectedNodes = SelectedNodes;
                foreach (NSObject selectedNode in selectedNodes)
                {
                    if (selectedNode is ITagNode)
                    {
                        var connection = ((ITagNode)selectedNode).Tag as Connection;
                        results.Add(connection);
                    }
                }
                return results.ToArray();
            }
        }

        public Connection[] CurrentConnectionsWithGroups
        {
            get { return CurrentConnections; }
        }

        public Connection CurrentConnectionWithGroup
        {
            get { return CurrentConnectionsWithGroups.Length == 0 ? null : CurrentConnectionsWithGroups[0]; }
        }

        public Connection CurrentFocusedConnection
        {
            get { return CurrentConnection; }
        }

        /// <summary>
        /// The main group of the current connection; with no current connection it falls back to
        /// the group the view model has loaded.
        /// </summary>
        public string CurrentGroup
        {
            get
            {
                if (CurrentConnection != null)
                {
                    return CurrentConnection.GroupMain;
                }
                return LoadedGroup;
            }
        }

        public Connection CurrentGroupConnection => null;

        public ITreeListNode[] CurrentSelectedNodes => null;

        private BaseConnectionDataSource _dataSource;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BaseConnectionDataSource DataSource
        {
            // With no source set here, the data source service's current source is returned.
            get { return _dataSource == null ? Kernel.DataSourceService.DataSource : _dataSource; }
            set { _dataSource = value; }
        }

        public bool IgnoreSubConnection
        {
            get
            {
                return ViewModel.IgnoreSubConnection;
            }
            set
            {
                ViewModel.IgnoreSubConnection = value;
            }
        }

		public bool IsConnectionRootSelected => false;

		public bool IsGroupSelected => false;

		public string LoadedGroup
        {
            get { return ViewModel.LoadedGroup; }
            set { ViewModel.LoadedGroup = value; }
        }

        public new bool Loading => false;

        public ConnectionRootType RootType => ConnectionRootType.Mixed;

        public TreeListNode SelectedNode
        {
            get
            {
                Managers.LogManager.LogSilentError(new NotImplementedException(), true);
                return null;
            }
        }

        public string SelectedNodeKey
        {
            get
            {
                Managers.LogManager.LogSilentError(new NotImplementedException(), true);
                return null;
            }
        }

        /// <summary>
        /// A right-clicked row takes over from the selection only when at most one object is
        /// selected; with several selected and a right click inside them, the whole selection is
        /// returned. Tree controller changes are announced for this key in tcItems_ObserveValue.
        /// </summary>
        [Export("selectedNodes")]
        public NSObject[] SelectedNodes
        {
            get
            {
                if (!SelectionIsValid)
                    return new NSObject[0];

                if (ovItems.ClickedRow > -1)
                {
                    // Example: three rows selected and a right click on one of them returns all
                    // three; one row selected and a right click on another returns only the
                    // clicked one.
                    if (tcItems.SelectedObjects.Length <= 1)
                    {
                        // Select the row that was right clicked on (if available)
                        NSTreeNode node = (NSTreeNode)ovItems.ItemAtRow(ovItems.ClickedRow);
                        if (node == null)
                        {
                            return new NSObject[0];
                        }
                        var representedObject = node.RepresentedObject;

                        // If any of the selected objects are connection groups, we want to exclude them from the final list
                        if (representedObject != null && !(representedObject is ListGroup))
                            return new [] { representedObject };

                        return new NSObject[0];
                    }
                }

                return tcItems.SelectedObjects;
            }
        }

        public bool ShowGroups
        {
            get { return ViewModel.Group; }

            set { ViewModel.Group = value; }
        }

        public bool ShowSubConnectionParentName
        {
            get { return ViewModel.ShowSubConnectionParentName; }
            set { ViewModel.ShowSubConnectionParentName = value; }
        }

        public bool UseOptionFilter
        {
            get { return ViewModel.UseOptionFilter; }
            set { ViewModel.UseOptionFilter = value; }
        }

        public new ConnectionListView View
        {
            get
            {
                return (ConnectionListView)base.View;
            }
        }

        /// <summary>
        /// True when both outlets are loaded and either a row was clicked (ClickedRow is -1 when
        /// none was) or the tree controller has at least one selected object.
        /// </summary>
        private bool SelectionIsValid
        {
            get => ovItems != null && tcItems != null && (ovItems.ClickedRow > -1 || tcItems.SelectedObjects.Any());
        }
        #endregion

        #region Methods

        public override void AwakeFromNib()
        {
            // Set so column callbacks that fire while the NIB finishes loading are not saved as a
            // new layout.
            _suspendLayout = true;

            var columnHeaderVisible = true;

            // The data model has already been synchronized with the UI
            // Once we're at this point, UI change -> change the data model
            connectionContextMenu.Delegate = new ConnectionContextMenuDelegate(_delegatePopulateMenu);
            ovItems.Delegate = new NSOutlineViewDelegate(this);
            ovItems.DoubleClick += outlItems_DoubleClick;
            ovItems.Menu = connectionContextMenu;

            // With groups shown the tree holds the list's groups (each with its items as children),
            // otherwise the list's items.
            var connectionListText = string.Format("arrangedObjects.{0}", ShowGroups ? "listGroupCollection.groups" : "listItemCollection.items");
            tcItems.Bind("content".ToNSString(), this, connectionListText, ObjectHelper.NSDictionaryEmpty);

            if (!columnHeaderVisible)
            {
                ovItems.HeaderView = null;
            }

            // Columns are built first because SetupColumnListMenu checks its items against the
            // _connectionColumns that InitializeColumns fills.
            InitializeColumns();
            SetupColumnListMenu();

            // Initial makes the handler run once at once, and then again on each selection change,
            // so selectedNodes observers are brought up to date.
            ObservingHandler.StartObserving(tcItems, "selectionIndexPaths", NSKeyValueObservingOptions.Initial, tcItems_ObserveValue);

            base.AwakeFromNib();

            // Resuming the layout after the NIB has finished loading
            _suspendLayout = false;
        }

        public void BeginRefreshView(bool checkOnline)
        {
            Managers.LogManager.LogSilentError(new NotImplementedException(), true);
        }

        public void BeginRename()
        {
            // We want to allow in place renaming if we're right clicking a node and the selection count is 1
            // This code path is executed because the NSMenu decides to BeginRename when the data source says to
            if (!SelectionIsValid) return;
            
            // Try to use the right click row before anything else, but fall back on selected nodes
            NSTreeNode selectedNode = null;
            // Stays -1 unless a clicked row or a selected node is found; the method returns before
            // using it if no node was found.
            nint selectedRow = -1;
            if (ovItems.ClickedRow > -1)
            {
                selectedNode = (NSTreeNode)ovItems.ItemAtRow(ovItems.ClickedRow);
                selectedRow = ovItems.ClickedRow;
            }
            else
            {
                // With no right click, the first selected node is used and its row is looked up in
                // the outline view.
                NSTreeNode[] nodes = tcItems.SelectedNodes;
                if (!ArrayUtils.IsNullOrEmpty(nodes))
                {
                    selectedNode = nodes[0];
                    selectedRow = ovItems.RowForItem(selectedNode);
                }
            }
            if (selectedNode == null) return;
            
            ListItem selectedItem = (ListItem)selectedNode.RepresentedObject;
            // IsRenameable also checks edit rights and can show a message, so it runs after the
            // node is known but before any editing starts.
            if (!IsRenameable(selectedItem)) return;

            const int nameColumnIndex = 2;

            // Important - We must be naming the row we clicked on, not the one that is highlighted by the selection! (if any)
            CGRect rect = ovItems.GetCellFrame(nameColumnIndex, selectedRow);
            // A synthetic right-mouse-up event placed at the cell's origin is handed to EditColumn
            // together with select set to true, so the clicked row is selected and its cell goes
            // into edit mode.
            var evt = NSEvent.MouseEvent(NSEventType.RightMouseUp, rect.Location, NSEventModifierMask.AlphaShiftKeyMask, 0, 0, null, 0, 0, 0);
            ovItems.EditColumn(nameColumnIndex, selectedRow, evt, true);
        }

        public void EndRefreshView(bool checkOnline)
        {
            Managers.LogManager.LogSilentError(new NotImplementedException(), true);
        }

        public void ExpandGroup(string groupName, ConnectionRootType connectionRootType)
        {
            Managers.LogManager.LogSilentError(new NotImplementedException(), true);
        }

        /// <summary>
        /// The current connection is read before the view model reloads, because reloading replaces
        /// the tree nodes that the selection points to; it is then found again by ID in
        /// SelectConnectionNode.
        /// </summary>
        public void LoadConnections(Connection[] connections)
        {
            // Kept so the column rebuild can load the same connections again.
            _sortedConnectionsCache = connections;

            var currentConnection = CurrentConnection;

            ViewModel.LoadConnectionList(connections);

            SelectConnectionNode(currentConnection);
            // Expanding every row means every group's connections are visible after each load.
            ovItems.ExpandAll();

            OnAfterLoadConnections?.Invoke(this, EventArgs.Empty);
        }

        public void NotifyCurrentConnectionListChanged()
        {
        }

        public new void RefreshView(bool checkOnline)
        {
            MainController.Instance.RefreshView(checkOnline);
        }

        public void RefreshViewChangeRepository(bool checkOnline)
        {
            MainController.Instance.RefreshViewChangeRepository(checkOnline);
        }

        /// <summary>
        /// Records every column now in the outline view, in its current order, with identifier,
        /// width and visibility. Each width is also copied back to the matching available column
        /// binding, matched on DataPropertyName, so the next rebuild uses the width the user set.
        /// Does nothing while _suspendLayout is true.
        /// </summary>
        public void SaveColumns()
        {
            if (_suspendLayout) return;
            
            var columnPropertiesInfo = new List<GridColumnInfo>();
            foreach (NSTableColumn tableColumn in ovItems.TableColumns())
            {
                GridColumnInfo info = new GridColumnInfo(tableColumn.Identifier, (int)tableColumn.Width, !tableColumn.Hidden);
                columnPropertiesInfo.Add(info);

                var column = ViewModel.AvailableColumnList.FirstOrDefault(p => p.Binding.DataPropertyName == info.Name);
                if (column?.Binding != null)
                {
                    column.Binding.Width = info.Width;
                }
                
            }
            // Replacing Infos changes what InitializeColumns and the column rebuild treat as the
            // saved layout.
            _listViewInfo.Infos = columnPropertiesInfo.ToArray();
            OptionManager.SaveOptionExtension();
        }

        public void SelectClickedRow()
        {
            var clickedRow = ovItems.ClickedRow;
            if (clickedRow != -1)
            {
                // Passing false replaces the current selection with the clicked row rather than
                // adding to it.
                ovItems.SelectRow(clickedRow, false);
            }
        }

        public void SelectConnection(Connection connection, bool extendSelection)
        {
        }

        public void SelectConnection(Connection connection)
        {
            SelectConnection(connection, false);
        }

        public void SelectConnections(Connection[] connections) => SelectConnections(connections, false);

        /// <summary>
        /// The first connection is passed with extend false to replace the selection, and each
        /// later one with extend true so it is added to it.
        /// </summary>
        public void SelectConnections(Connection[] connections, bool includeGroups = false)
        {
            var extendSel = false;

            foreach (var con in connections)
            {
                SelectConnection(con, extendSel);
                extendSel = true;
            }
        }

        public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
        {
        }

        public override bool Release()
        {
            // Handlers are only detached when the base release succeeds; otherwise the method
            // returns false and changes nothing.
            if (!base.Release())
                return false;

            foreach (var item in ColumnToggleMenu.Items)
            {
                item.Activated -= menuItemColumn_Clicked;
            }
            
            return true;
        }

        protected override void Initialize()
        {
            // Created before base.Initialize runs, with this controller as Source, so the menu
            // manager reads the selection from this list.
            _delegatePopulateMenu = new SessionMenuManager(SessionMenuMode.Connection);
            _delegatePopulateMenu.Source = this;

            base.Initialize();
        }

        protected void OpenConnection(Connection[] currentConnections, OpenConnectionMode openConnectionMode)
        {
            // && binds more tightly than ||, so this returns when there is no MainController, or
            // when the list is read-only and opening in read-only mode is not allowed.
            if (MainController.Instance == null || ViewModel.ReadOnly && !ViewModel.AllowOpenConnectionInReadOnly)
            {
                return;
            }
            
            ConnectionResult result = ActionManager.OpenConnections(currentConnections, openConnectionMode, this);
        }

        #region Private Methods

        /// <summary>
        /// Checks run in this order: a null item, a hidden outline view, an item with no tag, then
        /// edit rights. The rights are checked on the current connection with group rather than on
        /// the item. A refused CanEdit shows its message and returns false. After that, a
        /// Connection tag can be renamed, a non-empty string tag (a group name) can be renamed, and
        /// any other tag cannot.
        /// </summary>
        private bool IsRenameable(ListItem item)
        {
            if (item == null) return false;

            if (ovItems.Hidden) return false;
            if (item.Tag == null) return false;
            if (!SecurityManager.EnableEdit(CurrentConnectionWithGroup)) return false;

            CanSaveResult canEdit = SecurityManager.CanEdit(CurrentConnectionWithGroup);
            if (!canEdit.Result)
            {
                MainController.ShowMessage(canEdit);
                return false;
            }
            //If we are renaming a connection
            Connection con = item.Tag as Connection;
            String connectionGroup = item.Tag as String;
            if (con == null)
            {
                return !string.IsNullOrEmpty(connectionGroup);
            }

            // if item is a connection
            return true;
        }

        

        /// <summary>
        /// Makes one outline view column for each entry, in array order, and sets the view model's
        /// DisplayedColumns to match. Only the Name column can be edited, and a binding with no
        /// width gets 100. _suspendLayout is cleared in finally, even if adding a column throws.
        /// </summary>
        private void SetupBoundColumns(ConnectionListViewModel.ColumnData[] columnList)
        {
            _suspendLayout = true;
            try
            {
                // Update Data model
                ViewModel.DisplayedColumns = columnList;
                
                // Add the columns in our order to the data and the ColumnList
                var columns = new List<GridColumnInfo>();
                
                // Update UI
                foreach (var column in columnList)
                {
                    var tableColumn = new NSTableColumn
                    {
                        Identifier = column.Binding.DataPropertyName, 
                        Editable = column.Binding.DataPropertyName == "Name",
                        Width = (nfloat)(column.Binding.Width ?? 100),
                        ResizingMask = NSTableColumnResizing.UserResizingMask
                    };

                    // GetView binds a cell's text to the header cell identifier, so this key must
                    // be one the represented object answers. Example: DataPropertyName "Host"
                    // gives "ImageColumn-Host", while "Name" gives "OutlineColumn".
                    var headerTitle = column.Binding.DataPropertyName == "Name"
                        ? "OutlineColumn"
                        : String.Format("ImageColumn-{0}", column.Binding.DataPropertyName);

                    tableColumn.HeaderCell.Identifier = headerTitle;
                    
                    ovItems.AddColumn(tableColumn);
                    // The title is set after the column is added; the column identifier stays the
                    // DataPropertyName, which SaveColumns records.
                    columns.Add(new GridColumnInfo(column.Binding.DataPropertyName, (int)tableColumn.Width, true));

                    tableColumn.Title = column.Binding.HeaderText;
                }
            }
            finally
            {
                _suspendLayout = false;
            }
        }

        /// <summary>
        /// The saved Infos take precedence over the view model's defaults, and their widths are
        /// copied onto the matching bindings. The column order follows _connectionColumns, names
        /// are matched on Binding.Name, and a name with no matching available column is dropped.
        /// Example: Infos [("Name", 200)] gives one Name column 200 wide.
        /// </summary>
        private void InitializeColumns()
        {
            var columnList = new List<ConnectionListViewModel.ColumnData>();

            if (!ArrayUtils.IsNullOrEmpty(_listViewInfo.Infos))
            {
                _connectionColumns = _listViewInfo.Infos.Select(info => (info.Name, info.Width)).ToArray();
            }
            else
            {
                _connectionColumns = ViewModel.ConnectionColumns;
            }

            foreach (var (name, width) in _connectionColumns)
            {
                foreach (var column in ViewModel.AvailableColumnList)
                {
                    if (column.Binding.Name == name)
                    {
                        column.Binding.Width = width;
                        columnList.Add(column);
                    }
                }
            }

            SetupBoundColumns(columnList.ToArray());
        }
        
        /// <summary>
        /// Adds one menu item for each available column, identified by DataPropertyName, and checks
        /// it if that name is among _connectionColumns.
        /// </summary>
        private void SetupColumnListMenu()
        {
            foreach (var availableColumn in ViewModel.AvailableColumnList)
            {
                var menuItem = new NSMenuItem {Title = availableColumn.Binding.HeaderText, Identifier = availableColumn.Binding.DataPropertyName};
                ColumnToggleMenu.AddItem(menuItem);

                menuItem.Enabled = true;
                menuItem.State = _connectionColumns.Any(c => c.Item1 == menuItem.Identifier) ? NSCellStateValue.On : NSCellStateValue.Off;

                menuItem.Activated += menuItemColumn_Clicked;
            }
        }

        /// <summary>
        /// The check state is toggled before the rebuild because the rebuild reads the visible set
        /// from the menu states; saving comes last so the new layout is what gets stored.
        /// </summary>
        private void menuItemColumn_Clicked(object sender, EventArgs e)
        {
            var menuItem = sender as NSMenuItem;
            if (menuItem == null)
                return;

            // Toggle visibility for the selected column
            menuItem.State = menuItem.State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
            
            // Rebuild all columns
            SetupBoundColumns();
            
            // Persist changes
            SaveColumns();
        }

        /// <summary>
        /// Removes every column but keeps the "ImageColumn" instance aside to put back first, then
        /// takes the visible set from the checked menu items. With saved Infos, the saved order is
        /// kept for visible columns, and columns that were not shown before this rebuild are added
        /// at the end with width 100. Without Infos, the menu order is used. At the end the cached
        /// connections are loaded again so rows get cells for the new columns.
        /// </summary>
        private void SetupBoundColumns()
        {
            // Empty out UI and keep the image column aside
            var tableColumns = ovItems.TableColumns();
            // Read before the loop below removes the columns, so it still holds the outline view's
            // old columns; the check further down uses them to tell which visible names are new.
            var nameColumn = tableColumns.FirstOrDefault(c => c.Identifier == "ImageColumn");
            
            foreach (var tableColumn in tableColumns)
            {
                ovItems.RemoveColumn(tableColumn);
            }
            

            // Create new columns based on those that are visible
            var visibleColumns = new List<string>();
            foreach (var item in ColumnToggleMenu.Items)
            {
                if (item.State == NSCellStateValue.On)
                {
                    visibleColumns.Add(item.Identifier);
                }
            }

            // Convert from Data to Grid Columns
            var visibleOptions = new string[0];
            var newColumns = new List<GridColumnInfo>();

            if (!ArrayUtils.IsNullOrEmpty(_listViewInfo.Infos))
            {
                // Trim down visible columns if we have options
                newColumns = _listViewInfo.Infos
                    .Where(c => visibleColumns.Contains(c.Name))
                    .ToList();

                // Example: Infos [Name, Host] with Name and Group checked gives newColumns [Name],
                // and Group was not shown before, so it is added with width 100, giving [Name,
                // Group].
                visibleOptions = visibleColumns
                    .Where(name => !tableColumns.Any(c => c.Identifier == name))
                    .ToArray();
            }
            else
            {
                // Create Grid Column Infos for all the visible ones
                visibleOptions = visibleColumns.ToArray();
            }
            
            foreach (var col in visibleOptions)
            {
                newColumns.Add(new GridColumnInfo(col, 100, true));
            }

            var finalList = new List<ConnectionListViewModel.ColumnData>();
            // The widths come from the bindings in AvailableColumnList, not from the saved infos,
            // so widths set on those bindings beforehand take effect here.
            foreach (var col in newColumns)
            {
                finalList.Add(ViewModel.AvailableColumnList.FirstOrDefault(c => c.Binding.Name == col.Name));
            }

            ovItems.AddColumn(nameColumn);
            SetupBoundColumns(finalList.ToArray());

            LoadConnections(_sortedConnectionsCache);
        }
        
        /// <summary>
        /// Walks the rows from the top. The row of the group named after the connection's group is
        /// expanded without expanding its children, and because RowCount is read again on each
        /// pass, the newly visible child rows are checked too. The first row whose tagged
        /// connection has the same ID is selected and scrolled into view.
        /// </summary>
        private void SelectConnectionNode(Connection connection)
        {
            if (connection == null)
            {
                return;
            }
            
            var groupName = connection.Group;
            for (int i = 0; i < ovItems.RowCount; ++i)
            {
                NSTreeNode item = ovItems.ItemAtRow(i) as NSTreeNode;
                if (item == null) continue;

                ITagNode tag = item.RepresentedObject as ITagNode;
                if (tag == null)
                {
                    continue;
                }

                if (tag is ListGroup listGroup && listGroup.Name == groupName)
                {
                    ovItems.ExpandItem(item, false);
                    continue;
                }

                var tagConnection = tag.Tag as Connection;
                if (tagConnection != null && tagConnection.ID == connection.ID)
                {
                    ovItems.SelectRow(i, false);
                    ovItems.ScrollRowToVisible(i);
                    return;
                }
            }
        }

        #endregion

        #region ConnectionListOutlineView

        /// <summary>
        /// Outline view that shows no context menu when the right click lands on a group row or on
        /// a node with no object.
        /// </summary>
        [Register("ConnectionListOutlineView")]
        private class ConnectionListOutlineView : NoAnimationOutlineView
        {
            public ConnectionListOutlineView(IntPtr handle) : base(handle)
            {
            }

            public override NSMenu MenuForEvent(NSEvent theEvent)
            {
                // No context menu for groups
                CGPoint point = ConvertPointFromView(theEvent.LocationInWindow, null);
                nint row = GetRow(point);
                NSTreeNode node = (NSTreeNode)ItemAtRow(row);
                if (node != null)
                {
                    var representedObject = node.RepresentedObject;
                    if (representedObject == null || representedObject is ListGroup)
                        return null;
                }

                return base.MenuForEvent(theEvent);
            }
        }

        #endregion

        #region NSMenuDelegate

        /// <summary>
        /// Builds the context menu from the session menu manager: MenuWillOpen refreshes its tools,
        /// and NeedsUpdate rebuilds the items each time.
        /// </summary>
        class ConnectionContextMenuDelegate : NSMenuDelegate
        {
            private readonly SessionMenuManager _sessionMenu;
            public ConnectionContextMenuDelegate(SessionMenuManager sessionMenu)
            {
                _sessionMenu = sessionMenu;
            }
            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
                
            }

            public override void MenuWillOpen(NSMenu menu)
            {
                if (_sessionMenu != null)
                {
                    // Do nothing when menu is invalid
                    bool result = _sessionMenu.RefreshSessionTools();
                }
            }

            public override void NeedsUpdate(NSMenu menu)
            {
                // The old items are removed first so the menu holds only what the manager now
                // offers. Each item goes through an explicit cast to ToolStripMenuItem, then to
                // NSMenuItem, before it is added.
                menu.RemoveAllItems();
                
                _sessionMenu.SetControlStates();
                _sessionMenu.Menus.ForEach(item =>
                    menu.AddItem((NSMenuItem) (ToolStripMenuItem) item));
            }
        }
        #endregion
        #region NSOutlineViewDelegate

        /// <summary>
        /// Outline view delegate: moving or resizing a column saves the layout (SaveColumns does
        /// nothing while _suspendLayout is set), it builds a cell for each column, and it allows
        /// only list items to be selected.
        /// </summary>
        class NSOutlineViewDelegate : AppKit.NSOutlineViewDelegate
        {
            private readonly ConnectionListViewController _viewModel;

            /// <summary>
            /// Turns the icon index of a row's object into an image from the small image list for
            /// the image column.
            /// </summary>
            private readonly ImageListIndexToImageTransformer _toolBarTemplateIndexToImageTransformer =
                new ImageListIndexToImageTransformer(Kernel.ImageService.SmallImageList);

            public NSOutlineViewDelegate(ConnectionListViewController viewModel)
            {
                _viewModel = viewModel;
            }

            public override void ColumnDidMove(NSNotification notification)
            {
                _viewModel.SaveColumns();
            }

            public override void ColumnDidResize(NSNotification notification)
            {
                _viewModel.SaveColumns();
            }

            /// <summary>
            /// The kept "ImageColumn" gets an image cell bound to the object's icon.
            /// "ImageColumn-ButtonsWithFallback" gets an empty cell. Every other column gets a text
            /// cell whose value is bound to the header cell identifier set in SetupBoundColumns and
            /// whose tooltip is bound to the object's tooltip.
            /// </summary>
            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                var treeNode = item as NSTreeNode;
                if (treeNode == null) { return null; }

                NSTableCellView cellView;
                switch (tableColumn.Identifier)
                {
                    // The brand icon
                    case "ImageColumn":
                        // Couldn't find a way to do this with IB, so doing it in code instead
                        cellView = (NSTableCellView)outlineView.MakeView("ImageCellView", this);
                        cellView.ImageView.Bind("value", treeNode.RepresentedObject, "icon", new NSObjectExtensions.BindingOptions { ValueTransformer = _toolBarTemplateIndexToImageTransformer });
                        break;
                    case "ImageColumn-ButtonsWithFallback":
                        cellView = new NSTableCellView();
                        break;
                    default:
                        cellView = (NSTableCellView)outlineView.MakeView("TextCellView", this);
                        cellView.TextField.Bind("value", treeNode.RepresentedObject, tableColumn.HeaderCell.Identifier, null);
                        cellView.TextField.Bind("tooltip", treeNode.RepresentedObject, "tooltip", null);
                        break;
                }

                return cellView;
            }

            /// <summary>
            /// Rows whose object is not a ListItem, such as group rows, cannot be selected, which
            /// keeps groups out of the tree controller's selection.
            /// </summary>
            public override bool ShouldSelectItem(NSOutlineView outlineView, NSObject item)
            {
                // Disallow selection of group objects
                var connection = (item as NSTreeNode).RepresentedObject;
                return connection != null && connection is ListItem;
            }

            public override bool ShouldShowOutlineCell(NSOutlineView outlineView, NSObject item)
            {
                return true;
            }
        }

        #endregion
        #endregion

        #region Actions

        /// <summary>
        /// Checks the menu items that match the view model's default columns and resets every
        /// binding's width. A column missing from the defaults gets the empty tuple (null, 0) from
        /// FirstOrDefault, so its name is empty and it gets width 100. The columns are then rebuilt
        /// and the layout saved.
        /// </summary>
        [Action("mnuReturnToDefault_Click:")]
        private void ResetColumnsToDefault(NSObject s)
        {
            foreach (var menuItem in ColumnToggleMenu.Items)
            {
                menuItem.State = ViewModel.ConnectionColumns.Any(c => c.Item1 == menuItem.Identifier) ? NSCellStateValue.On : NSCellStateValue.Off;
            }
            
            foreach (var column in ViewModel.AvailableColumnList)
            {
                var (name, width) = ViewModel.ConnectionColumns.FirstOrDefault(c => c.Item1 == column.Binding.DataPropertyName);
                column.Binding.Width = string.IsNullOrEmpty(name) ? 100 : width;
            }

            SetupBoundColumns();
            SaveColumns();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Opens the selected connections in the default open mode from the options, then selects
        /// the first one's row again.
        /// </summary>
        private void outlItems_DoubleClick(object sender, EventArgs e)
        {
            OpenConnection(CurrentConnections, OptionManager.Options.NavBarDefaultOpenConnectionMode);
            SelectConnectionNode(CurrentConnection);
        }
        
        /// <summary>
        /// The selection change is announced under the exported selectedNodes key so observers of
        /// that property read it again.
        /// </summary>
        private void tcItems_ObserveValue(string keypath, NSObject ofObject, NSDictionary change)
        {
            // This is only to force update the toolbar
            WillChangeValue("selectedNodes");
            DidChangeValue("selectedNodes");
        }

        /// <summary>
        /// A cancelled rename reloads the outline view so the cell shows the old text again. Blank
        /// names, tags that are not connections, and names that did not change are ignored. A child
        /// connection is saved through its parent, and the connection list is refreshed after the
        /// save.
        /// </summary>
        private void onListItemRenamed(object sender, RenameListItemEventArgs e)
        {
            if (e.Cancel)
            {
                ovItems.ReloadData();
                return;
            }

            ListItem listItem = e.ListItem as ListItem;
            if (listItem == null)
                return;

            if (listItem == null || listItem.Tag == null || listItem.Text == null
                || String.IsNullOrWhiteSpace(listItem.Text))
                return;

            if (listItem.Tag is Connection)
            {
                var con = listItem.Tag as Connection;
                if (con.Name == listItem.Text)
                    return;

                con.Name = listItem.Text;
                // The parent is saved rather than the child itself, so the new name reaches the
                // data source as part of the parent.
                if (con.IsChild)
                {
                    Kernel.ConnectionService.SaveConnection(Kernel.ConnectionService.DataSource, con.Parent, null, ConnectionDataSourceDestination.DataSource);
                }
                else
                {
                    Kernel.ConnectionService.SaveConnection(Kernel.ConnectionService.DataSource, con, null, ConnectionDataSourceDestination.DataSource);
                }

                ActionManager.RefreshConnections(false, false, true);
            }           
        }

        #endregion
    }
}
