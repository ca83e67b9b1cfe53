/*
 * Backs a GTK connection tree view: it fills the tree store from a connection array, answers
 * selection queries, and drives renaming, checking, expansion, scrolling and column persistence.
 * LoadConnectionList is the central path. It clears the store, may show a single message row, adds
 * root nodes by connection kind, pre-creates group nodes, places each connection under a root
 * chosen by its type, then restores expansion and selection state and reapplies the filter.
 * Lookups walk ConnectionModelFilter; BeginRename and CheckConnections convert the filter iter to
 * a ConnectionStore iter before writing to the store. The root iters, firstLoadDone, the rename
 * targets and canDragDrop are state shared across these methods.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gdk;
using Gtk;
using Daldevel.RemoteDesktopManager.Business.Entities;
using ConnectionType = Daldevel.RemoteDesktopManager.ConnectionType;

namespace Client.Views.Controls;

public partial class ConnectionTreeView : TreeView, ITreeConnectionSource, IConnectionSource
{
    /// <summary>
    /// Returns an empty string when the connection root is selected, and null when the view is
    /// hidden, nothing is selected or the first selected path no longer resolves. Otherwise it
    /// returns the name of the first selected row's value if that value is an
    /// ICustomConnectionFolder, and null if it is not.
    /// </summary>
    public string CurrentSelectedCustomFolder
    {
        get
        {
            if (this.IsConnectionRootSelected)
            {
                return string.Empty;
            }

            if (!IsVisible || this.Selection.CountSelectedRows() == 0 || !Model.GetIter(out var iter, this.Selection.GetSelectedRows()[0]))
            {
                return null;
            }

            var customFolder = Model.GetValue(iter, (int)ConnectionTreeColumn.Value) as ICustomConnectionFolder;

            return customFolder?.Name;
        }
    }

    /// <summary>
    /// Wraps every selected path in a TreeListNode. Paths that no longer resolve become null and
    /// are removed by FilterOutNull, so the result can be shorter than the selected row count.
    /// </summary>
    public ITreeListNode[] CurrentSelectedNodes
    {
        get
        {
            if (this.Selection.CountSelectedRows() == 0)
            {
                return Array.Empty<ITreeListNode>();
            }

            var treeNodes = this.Selection.GetSelectedRows().Select(path =>
            {
                if (!Model.GetIter(out var iter, path))
                {
                    return null;
                }

                return new TreeListNode(Model, iter, 1, 2);
            }).FilterOutNull().ToArray();

            return treeNodes;
        }
    }

    /// <summary>
    /// Also true when the connection root is selected, because the getter then returns an empty
    /// string rather than null.
    /// </summary>
    public bool IsCustomFolderSelected
    {
        get
        {
            return CurrentSelectedCustomFolder != null;
        }
    }

    public ITreeList TreeView { get; }

    /// <summary>
    /// A null column set is ignored. The header release handler is removed from every child button
    /// before the columns are rebuilt, and the new layout is then saved through SaveColumns, which
    /// only writes in navigation-tree mode.
    /// </summary>
    public void UpdateTreeViewColumns(GridColumnInfo[] chosenColumns)
    {
        if (chosenColumns == null)
        {
            return;
        }

        AllChildren.OfType<Gtk.Button>().ForEach(button => { button.ButtonReleaseEvent -= OnButtonReleasedHeader; });

        InitializeTreeViewColumns(chosenColumns, showSelectCheckBox);

        SaveColumns();
    }

    /// <summary>
    /// Switches the row to the connected icon only when the stored value is a Connection whose ID,
    /// remote app, main group and data source all match the current engine. If any check fails, the
    /// row is left unchanged.
    /// </summary>
    public void UpdateConnectedConnection(Guid id, string groupName, string remoteAppName)
    {
        if (!GetConnectionIter(id, groupName, remoteAppName, out var iter))
        {
            return;
        }

        var connection = ConnectionStore.GetValue(iter, (int)ConnectionTreeColumn.Value) as Connection;

        if (connection != null && connection.ID == id && connection.IsRemoteApp(remoteAppName) &&
            groupName == connection.GroupMain && connection.DataSourceID == Engine.DataSource.ID)
        {
            ConnectionStore.SetValue(iter, (int)ConnectionTreeColumn.Icon,
                ImageResources.StatusConnectedSmall.ToPixbuf());
        }
    }

    /// <summary>
    /// Restores the icon that GetEntryImage computes for the stored connection, with no identity
    /// checks beyond the row lookup.
    /// </summary>
    public void UpdateDisconnectedConnection(Guid id, string groupName, string remoteAppName)
    {
        if (!GetConnectionIter(id, groupName, remoteAppName, out var iter))
        {
            return;
        }

        var connection = ConnectionStore.GetValue(iter, (int)ConnectionTreeColumn.Value) as Connection;

        if (connection == null)
        {
            return;
        }

        ConnectionStore.SetValue(iter, (int)ConnectionTreeColumn.Icon, GetEntryImage(connection));
    }

    /// <summary>
    /// The selection-changed handler is detached before clearing so the clear does not fire
    /// OnTreeSelectionChanged, then re-attached. Both steps are needed to keep later selection
    /// changes handled.
    /// </summary>
    public void UnSelectAll()
    {
        Selection.Changed -= OnTreeSelectionChanged;
        Selection.UnselectAll();
        Selection.Changed += OnTreeSelectionChanged;
    }

    /// <summary>
    /// Appends one top-level row carrying the message text. Without clearTree, the row is added
    /// after whatever rows the store already holds.
    /// </summary>
    public void LoadEmptyTree(string message, bool clearTree = false)
    {
        if (clearTree)
        {
            ClearConnectionTree();
        }

        ConnectionStore.AppendValues(null, message, null, true, false, GetForegroundColor(null), showSelectCheckBox);
    }

    /// <summary>
    /// A rename already in progress is left alone. For a custom folder, First throws
    /// InvalidOperationException when no folder has the selected name, and that case aborts. A
    /// match that is not a FavoriteFolder gives null and also aborts. With the connection root
    /// selected, the name is empty, so only a folder with an empty name would match.
    /// </summary>
    public void BeginRename()
    {
        if (isRenaming)
        {
            return;
        }

        if (IsCustomFolderSelected)
        {
            try
            {
                this.favoriteFolderToRename = CustomFolderManager.Folders.First(folder => folder.Name.Equals(this.CurrentSelectedCustomFolder)) as FavoriteFolder;
                if (this.favoriteFolderToRename == null)
                {
                    return;
                }
            }
            catch (InvalidOperationException)
            {
                return;
            }
        }
        else
        {
            // For connections, only the first selected connection is renamed. It must pass
            // EnableEdit and then CanEdit, and a CanEdit refusal shows the access-denied message.
            this.connectionToRename = this.CurrentSelection.FirstOrDefault();
            if (this.connectionToRename == null)
            {
                return;
            }

            if (!this.Engine.Security.EnableEdit(this.connectionToRename))
            {
                return;
            }

            var result = this.Engine.Security.CanEdit(this.connectionToRename);
            if (!result.Result)
            {
                UIService.ShowAccessDenied(result);
                return;
            }
        }

        // Takes the first selected path in the filter model. It converts that iter to a store
        // iter, because the Edit flag is written to ConnectionStore. It then activates cell 1 of
        // column 0 to start in-place editing.
        TreePath[] paths = Selection.GetSelectedRows();
        ConnectionModelFilter.GetIter(out var iter, paths[0]);

        var column = this.GetColumn(0);
        ConnectionStore.SetValue(ConnectionModelFilter.ConvertIterToChildIter(iter), (int)ConnectionTreeColumn.Edit, true);
        column.Area.ActivateCell(this, column.Cells[1], null, this.GetCellArea(ConnectionModelFilter.GetPath(iter), column), CellRendererState.Selected);
    }

    /// <summary>
    /// Null or empty input does nothing. Each connection is located by ID and main group in the
    /// filter model, converted to a store iter and passed to CheckNode. Connections that are not
    /// found are skipped.
    /// </summary>
    public void CheckConnections(Connection[] connections, bool includeGroups = false)
    {
        if (ArrayUtils.IsNullOrEmpty(connections))
        {
            return;
        }

        foreach (Connection connection in connections)
        {
            var iter = FindItem(connection.ID, connection.GroupMain, includeGroups);
            if (!iter.Equals(TreeIter.Zero))
            {
                iter = ConnectionModelFilter.ConvertIterToChildIter(iter);
                CheckNode(iter);
            }
        }
    }

    /// <summary>
    /// Hides the base method and re-expands the root so the top level stays open. A call made
    /// through a TreeView-typed reference runs only the base collapse, without ExpandRoot.
    /// </summary>
    public new void CollapseAll()
    {
        base.CollapseAll();
        ExpandRoot();
    }

    /// <summary>
    /// Reverse lookup: finds the key whose value in ColumnNameDictionary equals the name, then
    /// reads the title stored under that key. An unmatched name yields the default key, which is
    /// then used as the index.
    /// </summary>
    public static string ColumnNameToColumnTitle(string columnName)
    {
        return ColumnTitleDictionary[ColumnNameDictionary.FirstOrDefault(x => x.Value == columnName).Key];
    }

    /// <summary>
    /// Inverse of ColumnNameToColumnTitle: finds the key by title, then returns the column name
    /// stored under that key.
    /// </summary>
    public static string ColumnTitleToColumnName(string columnTitle)
    {
        return ColumnNameDictionary[ColumnTitleDictionary.FirstOrDefault(x => x.Value == columnTitle).Key];
    }

    /// <summary>
    /// Runs once; later calls return early because of canDragDrop. The drop handler is chosen by
    /// IsCustomFolderMode at the moment this runs, so changing the mode afterwards does not swap
    /// the handler.
    /// </summary>
    public void EnableDragDrop()
    {
        if (this.canDragDrop)
            return;

        this.canDragDrop = true;

        this.DragBegin += OnDragBegin;
        this.DragDrop += this.IsCustomFolderMode ? OnDragDropCustomFolder : OnDragDrop;

        this.ConnectionTreeStateHelper.EnableDragDrop();
    }

    /// <summary>
    /// Finds the group's connection by name and expands the tree down to it through
    /// ExpandToSelectedEntry.
    /// </summary>
    public void ExpandGroup(string groupName, ConnectionRootType connectionRootType)
    {
        var groupConnection = FindConnectionGroup(groupName, false);
        this.ExpandToSelectedEntry(groupConnection, true);
    }

    /// <summary>
    /// Searches each top-level subtree of the filter model with FindNode and returns the first
    /// match, or TreeIter.Zero. The returned iter belongs to the filter model, so writes to the
    /// store need ConvertIterToChildIter first, as CheckConnections does.
    /// </summary>
    public TreeIter FindItem(Guid connectionId, string groupName, bool includeGroups = false)
    {
        TreeIter iter = new TreeIter();

        if (!this.ConnectionModelFilter.GetIterFirst(out iter))
        {
            return Gtk.TreeIter.Zero;
        }

        // A first top-level row with no children is skipped; Zero is returned at once only when
        // no later root exists.
        if (this.ConnectionModelFilter.IterNChildren(iter) == 0 && !this.ConnectionModelFilter.IterNext(ref iter))
        {
            return Gtk.TreeIter.Zero;
        }

        do
        {
            var foundIter = FindNode(iter, connectionId, groupName, includeGroups);
            if (!foundIter.Equals(TreeIter.Zero))
            {
                return foundIter;
            }
        }
        while (this.ConnectionModelFilter.IterNext(ref iter));
        return TreeIter.Zero;
    }

    /// <summary>
    /// Same top-level walk as the connection overload, but FindNode matches only on the group name.
    /// </summary>
    public TreeIter FindItem(string groupName)
    {
        TreeIter iter = new TreeIter();

        if (!this.ConnectionModelFilter.GetIterFirst(out iter))
        {
            return Gtk.TreeIter.Zero;
        }

        if (this.ConnectionModelFilter.IterNChildren(iter) == 0 && !this.ConnectionModelFilter.IterNext(ref iter))
        {
            return Gtk.TreeIter.Zero;
        }

        do
        {
            var foundIter = FindNode(iter, groupName);
            if (!foundIter.Equals(TreeIter.Zero))
            {
                return foundIter;
            }
        }
        while (this.ConnectionModelFilter.IterNext(ref iter));

        return TreeIter.Zero;
    }

    /// <summary>
    /// Refreshes the advanced search window only if it is currently open.
    /// </summary>
    public void NotifyCurrentConnectionListChanged()
    {
        UIManager.AdvancedSearchWindow?.RefreshData(null);
    }

    /// <summary>
    /// Rebuilds the whole tree through LoadConnections.
    /// </summary>
    public void RefreshView(bool checkOnline)
    {
        LoadConnections();
    }

    /// <summary>
    /// Aligns the first selected row about a quarter of the way down the view. Passing a null
    /// column means no horizontal scrolling takes place.
    /// </summary>
    public void ScrollToSelectedConnection()
    {
        var selectedRows = this.Selection.GetSelectedRows();
        if (selectedRows.Length == 0)
        {
            return;
        }

        this.ScrollToCell(selectedRows[0], null, true, .25f, 0f);
    }

    /// <summary>
    /// The repository is set on the engine before LoadConnectionEngine reads the engine's
    /// connections.
    /// </summary>
    public void LoadRepository(ConnectionEngine engine, RepositoryEntity repositoryEntity)
    {
        this.CustomEngine = engine;
        this.CustomEngine.SetRepository(repositoryEntity);
        this.LoadConnectionEngine(engine, ConnectionViewMode.Raw);
    }

    /// <summary>
    /// A private engine forces Private mode, and a global engine forces Global mode. Global is
    /// checked second, so an engine that is both ends up in Global. Only Raw mode stores the engine
    /// in customEngine.
    /// </summary>
    public void LoadConnectionEngine(ConnectionEngine engine, ConnectionViewMode viewMode = ConnectionViewMode.Raw)
    {
        if (engine.IsPrivate)
        {
            viewMode = ConnectionViewMode.Private;
        }

        if (engine.IsGlobal)
        {
            viewMode = ConnectionViewMode.Global;
        }

        if (viewMode == ConnectionViewMode.Raw)
        {
            this.customEngine = engine;
        }

        this.LoadConnectionList(engine.Connections, viewMode);
    }

    /// <summary>
    /// The current selection is captured before the store is cleared so it can be restored at the
    /// end. Tree state is saved only after a first load has completed and only when saveState is
    /// true.
    /// </summary>
    public void LoadConnectionList(Connection[] connections, ConnectionViewMode viewMode = ConnectionViewMode.Normal, bool saveState = true)
    {
        using var timer = DebugStopwatchManager.Create("TreeView.LoadConnectionList");

        Connection[] selection = this.CurrentSelection;

        LogManager.LogDebug($"Tree view is loading {connections.Length} connections", DebugLevel.Context);

        if (this.firstLoadDone && saveState)
        {
            this.ConnectionTreeStateHelper.SaveState();
        }

        using var beginUpdateTimer = DebugStopwatchManager.Create("BeginUpdate");
        using var preCreateGroupTimer = DebugStopwatchManager.Create("PreCreateGroups", beginUpdateTimer, false);
        using var loadConnectionTimer = DebugStopwatchManager.Create("LoadConnectionInTreeNode", beginUpdateTimer, false);

        // The store is cleared before any mode checks, so custom folder mode and the empty-tree
        // messages both start from an empty tree.
        this.ClearConnectionTree();

        // Custom folder mode returns here. That skips setting ViewMode, creating roots, restoring
        // state and reapplying the filter.
        if (this.IsCustomFolderMode)
        {
            this.LoadConnectionListInCustomFolders(connections);
            return;
        }

        this.ViewMode = viewMode;

        // When the source is not usable, IsLoadedEmpty has already appended a message row, and
        // nothing else is added.
        if (this.IsLoadedEmpty())
        {
            return;
        }

        if (this.Engine.IsGlobal)
        {
            this.GlobalRoot = AddNode(UIResources.gbSystemVault);
            ConnectionStore.SetValue(GlobalRoot, (int)ConnectionTreeColumn.ConnectionValue, new IntTag((int)ConnectionRootType.SessionsGlobal));
            ConnectionStore.SetValue(GlobalRoot, 6, false);
        }
        else
        {
            if (this.CanLoadSessionRoot(connections))
            {
                this.SessionsRoot = AddNode(this.GetRootText());
                ConnectionStore.SetValue(SessionsRoot, (int)ConnectionTreeColumn.ConnectionValue, new IntTag((int)ConnectionRootType.Sessions));
                ConnectionStore.SetValue(SessionsRoot, 6, false);
            }
        }

        // A separate credentials root is created only when credentials are shown on their own and
        // CanLoadCredentialRoot agrees.
        if (this.ShowCredentialGroupOnly && this.CanLoadCredentialRoot(connections))
        {
            this.CredentialsRoot = AddNode(UIResources.lblCredentials);
            ConnectionStore.SetValue(CredentialsRoot, (int)ConnectionTreeColumn.ConnectionValue, new IntTag((int)ConnectionRootType.Credentials));
            ConnectionStore.SetValue(CredentialsRoot, 6, false);
        }

        // A separate session-tools root is used unless session tools are merged, or when the view
        // shows session tools only.
        if (!DataSourceManager.MergeSessionTools || this.ShowSessionToolGroupOnly)
        {
            if (this.CanLoadSessionToolRoot(connections))
            {
                this.SessionToolsRoot = AddNode(BusinessResources.ConnectionType_TypingMacros);
                ConnectionStore.SetValue(SessionToolsRoot, (int)ConnectionTreeColumn.ConnectionValue, new IntTag((int)ConnectionRootType.SessionTools));
                ConnectionStore.SetValue(SessionToolsRoot, 6, false);
            }
        }

        // With no connections, the roots that were created stay, the root is expanded, and state
        // restore and filtering are skipped.
        if (connections.Length == 0)
        {
            ExpandRoot();
            return;
        }

        // Groups are pre-created only for unfiltered loads, so their nodes exist before the
        // connections are placed under them.
        if (!this.IsFiltered)
        {
            preCreateGroupTimer.Run();

            foreach (Connection group in GroupConnectionManager.GetConnectionGroupList(Engine, connections, ShowCredentialGroupOnly, this.LoadCredentialsInSessions))
            {
                switch (group.ConnectionType)
                {
                    case ConnectionType.CredentialConnection:
                        CreateGroup(SessionsRoot, group.GroupMain);
                        break;
                    case ConnectionType.TypingMacros:
                        CreateGroup(DataSourceManager.MergeSessionTools ? SessionsRoot : SessionToolsRoot, group.GroupMain);
                        break;
                    case ConnectionType.ConnectionGroup:
                        // Credential-only groups are skipped here. Session-tool-only groups are
                        // skipped too, unless session tools are merged.
                        if (group.GroupDetails.IsCredendialOnly || (group.GroupDetails.IsSessionToolOnly && !DataSourceManager.MergeSessionTools)) continue;

                        // Groups from the global repository go under GlobalRoot, which is created
                        // on first need if no global root exists yet.
                        if (ExtensionUtils.ToGuid(group.RepositoryID) == GlobalConnectionManager.GlobalRepositoryID)
                        {
                            if (GlobalRoot.Equals(TreeIter.Zero))
                            {
                                GlobalRoot = AddNode(UIResources.gbSystemVault);
                                ConnectionStore.SetValue(GlobalRoot, (int)ConnectionTreeColumn.ConnectionValue, new IntTag((int)ConnectionRootType.SessionsGlobal));
                            }
                            CreateGroup(GlobalRoot, group.GroupMain, AsGroup(group));
                        }
                        else
                        {
                            var allLocalGroup = GetGroupRoot(group);
                            CreateGroup(allLocalGroup, group.GroupMain, AsGroup(group));
                        }

                        break;
                    default:
                        CreateGroup(GetGroupRoot(group), group.GroupMain, AsGroup(group));
                        break;
                }
            }

            preCreateGroupTimer.Pause();
        }

        // Array.Reverse changes the caller's array in place, so the order change is visible to
        // whoever passed it in.
        if (OptionManager.Options.ShowTreeViewGroupLast)
        {
            System.Array.Reverse(connections);
        }

        loadConnectionTimer.Run();

        ProfileManager.LogDebug("*** WARNING [Load Connections Detailed] Enabled ***", DebugLevel.Context);

        // OrderBy is a stable sort, so sub-connections move to the end while each part keeps its
        // relative order. For example, [A(sub), B, C(sub), D] loads as B, D, A, C.
        foreach (var connection in connections.OrderBy(c => c.IsSubConnection ? 1 : 0).ToArray())
        {
            Gtk.TreeIter parentIter;

            switch (connection.ConnectionType)
            {
                case ConnectionType.CredentialConnection:
                    // Credential connections are placed directly under SessionsRoot rather than
                    // under a group root.
                    LoadConnectionInTreeNode(SessionsRoot, TreeIter.Zero, connection);
                    break;

                // Typing macros from the global repository go under GlobalRoot, which is created
                // on demand. The others go under SessionsRoot when session tools are merged, and
                // under SessionToolsRoot when they are not.
                case ConnectionType.TypingMacros:
                    if (ConnectionDefinitionManager.IsGlobalRepository(connection))
                    {
                        if (GlobalRoot.Equals(TreeIter.Zero))
                        {
                            GlobalRoot = AddNode(UIResources.gbSystemVault);
                            ConnectionStore.SetValue(GlobalRoot, (int)ConnectionTreeColumn.ConnectionValue, new IntTag((int)ConnectionRootType.SessionsGlobal));
                        }

                        LoadConnectionInTreeNode(GlobalRoot, TreeIter.Zero, connection);
                    }
                    else if (DataSourceManager.MergeSessionTools)
                    {
                        LoadConnectionInTreeNode(SessionsRoot, TreeIter.Zero, connection);
                    }
                    else
                    {
                        LoadConnectionInTreeNode(SessionToolsRoot, TreeIter.Zero, connection);
                    }
                    break;

                // Notes and credentials follow the same rule: global-repository entries go under
                // GlobalRoot, and the rest go under their group root.
                case ConnectionType.Notes:
                    if (ConnectionDefinitionManager.IsGlobalRepository(connection))
                    {
                        if (GlobalRoot.Equals(TreeIter.Zero))
                        {
                            GlobalRoot = AddNode(UIResources.gbSystemVault);
                            ConnectionStore.SetValue(GlobalRoot, (int)ConnectionTreeColumn.ConnectionValue, new IntTag((int)ConnectionRootType.SessionsGlobal));
                        }
                        LoadConnectionInTreeNode(GlobalRoot, TreeIter.Zero, connection);
                    }
                    else
                    {
                        parentIter = GetGroupRoot(connection);
                        LoadConnectionInTreeNode(parentIter, TreeIter.Zero, connection);
                    }

                    break;

                case ConnectionType.Credential:
                    if (ConnectionDefinitionManager.IsGlobalRepository(connection))
                    {
                        if (GlobalRoot.Equals(TreeIter.Zero))
                        {
                            GlobalRoot = AddNode(UIResources.gbSystemVault);
                            ConnectionStore.SetValue(GlobalRoot, (int)ConnectionTreeColumn.ConnectionValue, new IntTag((int)ConnectionRootType.SessionsGlobal));
                        }

                        LoadConnectionInTreeNode(GlobalRoot, TreeIter.Zero, connection);
                    }
                    else
                    {
                        parentIter = GetGroupRoot(connection);
                        LoadConnectionInTreeNode(parentIter, TreeIter.Zero, connection);
                    }

                    break;

                // All other types, including groups themselves, go under the root that
                // GetGroupRoot returns.
                default:
                    LogManager.LogDebug(connection.ConnectionType == ConnectionType.ConnectionGroup
                        ? $"Loading Group {connection.Name} [{connection.ID}]"
                        : $"Loading Connection {connection.Name} [{connection.ID}]", DebugLevel.Context);

                    parentIter = GetGroupRoot(connection);
                    LoadConnectionInTreeNode(parentIter, TreeIter.Zero, connection);
                    break;
            }
        }

        loadConnectionTimer.Pause();

        // Search mode does not restore saved expansion. If there is no saved state to load, the
        // root is expanded instead.
        if (this.ViewMode != ConnectionViewMode.Search && !this.ConnectionTreeStateHelper.LoadState())
        {
            ExpandRoot();
        }

        // The earlier selection is reselected with groups included. With nothing previously
        // selected, only the root is expanded.
        if (selection is { Length: > 0 })
        {
            SelectConnections(selection, true);
        }
        else
        {
            ExpandRoot();
        }

        // Reapplies the last filter when the view is filtered, and an empty filter otherwise.
        ApplyFilter(this.IsFiltered ? FilterManager.LastAppliedFilter : string.Empty);

        // The flag is only set by a load that reaches this point. Earlier returns (custom folder
        // mode, empty tree, no connections) leave it unset, so the next load skips SaveState.
        if (!this.firstLoadDone)
        {
            this.firstLoadDone = true;
        }
    }

    /// <summary>
    /// The checks run in order and the first match decides the message. For example, a source that
    /// is not ready while online, in an unlicensed install, shows only the not-connected message.
    /// </summary>
    private bool IsLoadedEmpty()
    {
        if (!(this.ConnectionSourceContext == ConnectionSourceContext.Private ? PrivateConnectionManager.IsReady : ConnectionManager.IsReady) && !OfflineManager.IsOffline)
        {
            LoadEmptyTree(UIResources.lblNotConnected);
            return true;
        }

        if (LauncherManager.IsLauncher && !DataSourceManager.IsEnterpriseDataSource())
        {
            LoadEmptyTree(UIResources.lblDataSourceNotFound);
            return true;
        }

        if (IsUnlicensed)
        {
            LoadEmptyTree(UIResources.lblNoEnterpriseLicenseFound);
            return true;
        }

        if (RepositoryManager.IsLocked || (OfflineManager.IsOffline && this.Engine.DataSource.Offline.IsLocked))
        {
            LoadEmptyTree(UIResources.lblLocked);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the first top-level filter iter when groupName is null or empty. Otherwise it
    /// returns whatever FindTreeNodeGroup finds, starting from that iter.
    /// </summary>
    public TreeIter LoadGroup(string groupName, bool selectGroupNode)
    {
        TreeIter iter = new TreeIter();

        if (!this.ConnectionModelFilter.GetIterFirst(out iter))
        {
            return Gtk.TreeIter.Zero;
        }

        if (!String.IsNullOrEmpty(groupName))
        {
            iter = FindTreeNodeGroup(iter, groupName);
        }

        return iter;
    }

    /// <summary>
    /// Routes groups differently from LoadConnectionList. Credential groups go under
    /// CredentialsRoot and typing macros under SessionToolsRoot. Other groups go under
    /// CredentialsRoot in credential-only view, under GlobalRoot if one exists, and under
    /// SessionsRoot otherwise. The whole tree is expanded afterwards.
    /// </summary>
    public void LoadGroups(Connection[] connections)
    {
        foreach (Connection group in GroupConnectionManager.GetConnectionGroupList(Engine, connections, this.ShowCredentialGroupOnly, this.LoadCredentialsInSessions))
        {
            switch (group.ConnectionType)
            {
                case ConnectionType.CredentialConnection:
                    CreateGroup(CredentialsRoot, group.GroupMain);
                    break;
                case ConnectionType.TypingMacros:
                    CreateGroup(SessionToolsRoot, group.GroupMain);
                    break;
                default:
                    TreeIter topRootNode = TreeIter.Zero;
                    if (this.ShowCredentialGroupOnly)
                    {
                        topRootNode = CredentialsRoot;
                    }
                    else if (!GlobalRoot.Equals(TreeIter.Zero))
                    {
                        topRootNode = GlobalRoot;
                    }
                    else
                    {
                        topRootNode = SessionsRoot;
                    }
                    CreateGroup(topRootNode, group.GroupMain, AsGroup(group));
                    break;
            }
        }

        this.ExpandAll();
    }

    public void LoadTreeState()
    {
        this.ConnectionTreeStateHelper.LoadState();
    }

    public void LoadSelectionState()
    {
        this.ConnectionTreeStateHelper.LoadSelectionState();
    }

    /// <summary>
    /// Only navigation-tree mode persists columns. Each column is saved by name, visibility and
    /// width. A column whose current Width is 0 falls back to FixedWidth, so Width 0 with
    /// FixedWidth 120 is stored as 120.
    /// </summary>
    public void SaveColumns()
    {
        if (!this.isNavigationTreeMode)
        {
            return;
        }

        this.listInfo.Infos = this.Columns.Select(c => new GridColumnInfo(ColumnTitleToColumnName(c.Title), c.Width > 0 ? c.Width : c.FixedWidth, c.Visible)).ToArray();
        OptionManager.SaveOptionExtension();
    }

    public void SaveTreeState()
    {
        this.ConnectionTreeStateHelper.SaveState();
    }

    /// <summary>
    /// Expands to the connection and selects it, then scrolls so the first selected row is in view.
    /// </summary>
    public void SelectConnection(Connection connection, bool extendSelection)
    {
        this.ExpandToSelectedEntry(connection, extendSelection);
        ScrollToSelectedConnection();
    }

    public void SelectConnection(Connection connection)
    {
        this.SelectConnection(connection, false);
    }

    /// <summary>
    /// Connections that cannot be found are skipped. The first one found replaces the selection and
    /// each later one extends it. For [A missing, B, C], B is selected without extending and C is
    /// added to it.
    /// </summary>
    public void SelectConnections(Connection[] connections, bool includeGroups = false)
    {
        bool extendSelect = false;
        foreach (var iter in from c in connections select this.FindItem(c.ID, c.GroupMain, includeGroups) into it where !it.Equals(TreeIter.Zero) select it)
        {
            TreePath foundIter = this.ConnectionModelFilter.GetPath(iter);
            this.SelectConnection(this.GetConnection(foundIter), extendSelect);
            extendSelect = true;
        }
    }

    /// <summary>
    /// Finds the group's connection by name and selects it without extending the current selection.
    /// </summary>
    public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
    {
        var groupConnection = FindConnectionGroup(groupName, false);
        this.SelectConnection(groupConnection);
    }

    // ReSharper disable once InconsistentNaming
    protected static bool HasConnectionType(Connection[] connections, ConnectionType connectionType)
    {
        if (ArrayUtils.IsNullOrEmpty(connections))
        {
            return false;
        }

        foreach (Connection connection in connections)
        {
            if (connection.ConnectionType == connectionType)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True at the first group whose details mark it as credential-only. Null or empty input gives
    /// false.
    /// </summary>
    protected static bool HasCredentialGroup(Connection[] connections)
    {
        if (ArrayUtils.IsNullOrEmpty(connections))
        {
            return false;
        }

        foreach (Connection connection in connections)
        {
            if (connection.ConnectionType == ConnectionType.ConnectionGroup && connection.GroupDetails.IsCredendialOnly)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// LoadCredentialsInSessions is checked first, so it overrides the credential-only view.
    /// Otherwise the credentials root needs a credential connection or a credential-only group,
    /// plus either IncludeCredentialsInFilter or no option filter in use. For example, a credential
    /// group with the option filter on and IncludeCredentialsInFilter off gives false.
    /// </summary>
    protected virtual bool CanLoadCredentialRoot(Connection[] connections)
    {
        if (this.LoadCredentialsInSessions)
        {
            return false;
        }

        if (this.ShowCredentialGroupOnly)
        {
            return true;
        }

        if (this.ShowSessionGroupOnly)
        {
            return false;
        }

        if (this.ShowSessionToolGroupOnly)
        {
            return false;
        }

        return (HasConnectionType(connections, ConnectionType.CredentialConnection) || HasCredentialGroup(connections)) && (OptionManager.Options.IncludeCredentialsInFilter || !this.UseOptionFilter);
    }
}
