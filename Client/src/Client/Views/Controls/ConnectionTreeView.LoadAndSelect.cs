/*
 * Loads entries into the tree store, finds rows by entry ID, group or name, and handles selection,
 * rename, columns and refresh for the connection tree. Loading runs from LoadRepository to
 * LoadConnectionEngine and then to a LoadConnectionList overload. The array overload clears the
 * tree and may show a single placeholder row. Otherwise it creates the root rows, builds groups in
 * one pass and entries in a second, then restores saved state, selection and filter. Reads and
 * searches use the filtered ConnectionModelFilter, while writes go to ConnectionStore, so filter
 * iterators are converted with ConvertIterToChildIter before writing. The root iterators,
 * firstLoadDone, canDragDrop and the rename fields are shared across these methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Cloud.ApiWrapper.V2;
using Daldevel.IdentityModel.Authentication;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Macros;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Services.View;
using Daldevel.RemoteDesktopManager.Services.Views;
using Daldevel.RemoteDesktopManager.Utils;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager.Business.External;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Business.Tools.Inputs;
using Daldevel.RemoteDesktopManager.Clients;
using Client;
using Client.Views.Dialogs;

using Daldevel.RemoteDesktopManager.Support;
using Daldevel.RemoteDesktopManager.Utils.Drawing;
using Daldevel.Utils;
using Action = System.Action;
using Color = System.Drawing.Color;
using Key = Gdk.Key;
using Task = System.Threading.Tasks.Task;
using Window = Gtk.Window;

namespace Client.Views.Controls
{
    public partial class ConnectionTreeView : global::Gtk.TreeView, ITreeConnectionSource
    {
        /// <summary>
        /// Walks each top-level row of the filtered model and returns the first match FindNode
        /// reports beneath it, or TreeIter.Zero when no root yields one. The result is a filter
        /// iterator, so it must be converted before it is used against ConnectionStore.
        /// </summary>
        public Gtk.TreeIter FindItem(System.Guid connectionId, string groupName, bool includeGroups = false)
        {
            if(!ConnectionModelFilter.GetIterFirst(out var parentIter))
            {
                return TreeIter.Zero;
            }
            
            // A first root with no children is skipped; Zero is returned at once only when no
            // later root exists.
            if (ConnectionModelFilter.IterNChildren(parentIter) == 0 && !ConnectionModelFilter.IterNext(ref parentIter))
            {
                return TreeIter.Zero;
            }

            do
            {
                var findNode = FindNode(parentIter, connectionId, groupName, includeGroups);
                if (!findNode.Equals(TreeIter.Zero))
                {
                    return findNode;
                }
            } while (ConnectionModelFilter.IterNext(ref parentIter));

            return TreeIter.Zero;
        }

        /// <summary>
        /// Works like the ID-based FindItem but matches on group name alone, through the
        /// single-name FindNode overload, with the same root-skipping rule.
        /// </summary>
        public Gtk.TreeIter FindItem(string groupName)
        {
            if (!ConnectionModelFilter.GetIterFirst(out var parentIter))
            {
                return TreeIter.Zero;
            }

            if (ConnectionModelFilter.IterNChildren(parentIter) == 0 && !ConnectionModelFilter.IterNext(ref parentIter))
            {
                return TreeIter.Zero;
            }

            do
            {
                var findNode = FindNode(parentIter, groupName);
                if (!findNode.Equals(TreeIter.Zero))
                {
                    return findNode;
                }
            } while (ConnectionModelFilter.IterNext(ref parentIter));

            return TreeIter.Zero;
        }

        /// <summary>
        /// A null or empty collection does nothing, and entries not visible in the filtered view
        /// are skipped. Each iterator that is found is converted to a ConnectionStore iterator
        /// before CheckNode receives it.
        /// </summary>
        public void CheckConnections(ICollection<Connection> connections, bool includeGroups = false)
        {
            if (connections.IsNullOrEmpty())
            {
                return;
            }

            foreach (var connection in connections)
            {
                var treeIter = FindItem(connection.ID, connection.GroupMain, includeGroups);
                if (!treeIter.Equals(TreeIter.Zero))
                {
                    treeIter = ConnectionModelFilter.ConvertIterToChildIter(treeIter);
                    CheckNode(treeIter);
                }
            }
        }

        /// <summary>
        /// Collapses every row through the base TreeView, then calls ExpandRoot(true) so the top
        /// level is expanded again.
        /// </summary>
        public void CollapseAll()
        {
            base.CollapseAll();
            ExpandRoot(true);
        }

        /// <summary>
        /// Puts the selected row into in-place editing. A custom folder is looked up by the
        /// selected folder name. A regular entry must pass EnableEdit, which returns silently on
        /// failure, and CanEdit, which shows an access-denied message on failure. Only after these
        /// checks is the row marked editable and its text cell activated.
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
                    // First throws InvalidOperationException when no folder has the selected name,
                    // and that case is caught below. The as-cast gives null for a folder that is
                    // not a FavoriteFolder, and both cases leave rename unstarted.
                    favoriteFolderToRename = CustomFolderManager.Folders.First(folder => folder.Name.Equals(CurrentSelectedCustomFolder))
                            as FavoriteFolder;

                    if (favoriteFolderToRename == null)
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
                // With several rows selected, only the first selected entry is renamed.
                connectionToRename = CurrentSelection[0];
                if (connectionToRename == null)
                {
                    return;
                }

                if (!Engine.Security.EnableEdit(connectionToRename))
                {
                    return;
                }

                var canEdit = Engine.Security.CanEdit(connectionToRename);
                if (!canEdit.Result)
                {
                    Kernel.UIService.ShowAccessDenied(canEdit);
                    return;
                }
            }

            // The selected path belongs to the filtered model. The IsEditable flag lives in
            // ConnectionStore, so the iterator is converted before the write. Cell index 1 of
            // column 0 is then activated with the selected state, which starts the editor.
            var path = Selection.GetSelectedRows()[0];

            ConnectionModelFilter.GetIter(out var findItem, path);
            var treeViewColumn = GetColumn(0);
            ConnectionStore.SetValue(ConnectionModelFilter.ConvertIterToChildIter(findItem),
                (int)ConnectionTreeViewColumnID.IsEditable, true);
            treeViewColumn.Area.ActivateCell(this, treeViewColumn.Cells[1], null,
                GetCellArea(ConnectionModelFilter.GetPath(findItem), treeViewColumn), CellRendererState.Selected);
        }

        /// <summary>
        /// Reverse lookup: finds the key whose ColumnNameDictionary value equals the name, then
        /// returns the ColumnTitleDictionary entry under that key. When nothing matches,
        /// FirstOrDefault gives the key type's default, and that default is used as the index.
        /// </summary>
        public static string ColumnNameToColumnTitle(string columnName)
        {
            return ColumnTitleDictionary[ColumnNameDictionary.FirstOrDefault(x => x.Value == columnName).Key];
        }

        /// <summary>
        /// Mirror of ColumnNameToColumnTitle: finds the key for the title, then reads the column
        /// name stored under that key.
        /// </summary>
        public static string ColumnTitleToColumnName(string columnTitle)
        {
            return ColumnNameDictionary[ColumnTitleDictionary.FirstOrDefault(x => x.Value == columnTitle).Key];
        }

        /// <summary>
        /// Subscribes the drag handlers only once, because canDragDrop stays true after the first
        /// call. The drop handler is picked from IsCustomFolderMode at that moment. A later mode
        /// change keeps whichever handler was attached first.
        /// </summary>
        public void EnableDragDrop()
        {
            if (canDragDrop)
            {
                return;
            }

            canDragDrop = true;
            DragBegin += OnDragBegin;

            DragDrop += IsCustomFolderMode ? new DragDropHandler(OnDragDropCustomFolder) : new DragDropHandler(OnDragDrop);

            ConnectionTreeStateHelper.EnableDragDrop();
        }

        /// <summary>
        /// Forwards to the main form as an IConnectionSource. When FrmMain is null, the cast gives
        /// null and the null-conditional call does nothing.
        /// </summary>
        public void EndRefreshView(bool checkOnline)
        {
            ((IConnectionSource)UIManager.FrmMain)?.EndRefreshView(checkOnline);
        }

        /// <summary>
        /// connectionRootType is not used. The group's entry is found by name, then expanded to
        /// with extendSelection set to true.
        /// </summary>
        public void ExpandGroup(string groupName, ConnectionRootType connectionRootType)
        {
            var firstConn = FindConnectionGroup(groupName, false);
            ExpandToSelectedEntry(firstConn, true);
        }

        /// <summary>
        /// Asks the advanced search window, if one is open, to reload its data from the current
        /// Engine.
        /// </summary>
        public void NotifyCurrentConnectionListChanged()
        {
            UIManager.AdvancedSearchWindow?.RefreshData(Engine);
        }

        public void RefreshView(bool checkOnline)
        {
            ((IConnectionSource)UIManager.FrmMain)?.RefreshView(checkOnline);
        }

        public void RefreshViewChangeRepository(bool checkOnline)
        {
            ((IConnectionSource)UIManager.FrmMain)?.RefreshViewChangeRepository(checkOnline);
        }

        /// <summary>
        /// Scrolls the first selected row to about a quarter of the way down the view. The null
        /// column and zero column alignment limit the scroll to the vertical direction. Nothing
        /// happens when no row is selected.
        /// </summary>
        public void ScrollToSelectedConnection()
        {
            var selectedRows = Selection.GetSelectedRows();
            if (selectedRows.Length == 0)
            {
                return;
            }

            ScrollToCell(selectedRows[0], null, true, 0.25f, 0);
        }

        /// <summary>
        /// LoadEngine runs before SetRepository so that the repository is set on the newly loaded
        /// Engine. Only then is the list loaded in Default mode.
        /// </summary>
        public void LoadRepository(ConnectionEngine engine, Daldevel.RemoteDesktopManager.Business.Entities.RepositoryEntity repositoryEntity)
        {
            LoadEngine(engine);
            Engine.SetRepository(repositoryEntity);
            LoadConnectionEngine(engine, ConnectionViewMode.Default);
        }

        /// <summary>
        /// The engine's flags override the requested mode, and Global wins because it is checked
        /// second. For example, an engine that is both private and global loads as Global. The
        /// Engine property is replaced only in Default mode. Otherwise the current Engine is kept,
        /// and only the given engine's connections are listed.
        /// </summary>
        public void LoadConnectionEngine(ConnectionEngine engine, ConnectionViewMode viewMode = ConnectionViewMode.Default)
        {
            if (engine.IsPrivate)
            {
                viewMode = ConnectionViewMode.Private;
            }

            if (engine.IsGlobal)
            {
                viewMode = ConnectionViewMode.Global;   
            }

            if (viewMode == ConnectionViewMode.Default)
            {
                Engine = engine;
            }
            
            LoadConnectionList(Engine, engine.Connections, viewMode);
        }

        /// <summary>
        /// Loads the collection only in CustomFolder mode and only when a CustomFolderManager
        /// exists. In any other mode it only records the view mode.
        /// </summary>
        public void LoadConnectionList(ConnectionEngine engine, ConnectionCollection connections, ConnectionViewMode viewMode = default)
        {
            LoadEngine(engine);
            
            ViewMode = viewMode;
            if(CustomFolderManager != null)
            {
                if (viewMode == ConnectionViewMode.CustomFolder)
                {
                    LoadConnectionListInCustomFolders(connections);
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole tree from an array of entries. Tree state is saved first, then the
        /// tree is cleared, the roots are created, group rows are built, each entry is added under
        /// its parent, saved expansion and previous selection are restored, and the current filter
        /// is reapplied.
        /// </summary>
        public void LoadConnectionList(ConnectionEngine engine, Connection[] connections, ConnectionViewMode viewMode = default, bool saveState = true)
        {
            LoadEngine(engine);
            using var watch = DebugStopwatchManager.Create("TreeView.LoadConnectionList", true, ProfilerLevel.Normal, false, false, "");

            // The selection is captured before ClearConnectionTree so it can be selected again
            // once the rows are rebuilt.
            var oldSelection = CurrentSelection;
            LogManager.LogDebug($"Tree view is loading {connections.Length} connections", DebugLevel.TreeView);
            // Before the first load the tree has nothing to save, so saving is skipped until
            // firstLoadDone is set. Callers can also turn it off with saveState.
            if (firstLoadDone && saveState)
            {
                ConnectionTreeStateHelper.SaveState();
            }

            using (var beginUpdateWatch = DebugStopwatchManager.Create("BeginUpdate", true, ProfilerLevel.Normal, false, false, ""))
            {
                using (var preCreateGroups = DebugStopwatchManager.Create("PreCreateGroups", beginUpdateWatch, false, false, ProfilerLevel.Normal))
                using (var loadConnectionInTreeNode = DebugStopwatchManager.Create("LoadConnectionInTreeNode", beginUpdateWatch, false, false, ProfilerLevel.Normal))
                {
                    ClearConnectionTree();

                    // Custom folder mode returns here. ViewMode is not set, tree state and
                    // selection are not restored, no filter is applied and firstLoadDone stays
                    // unchanged.
                    if (IsCustomFolderMode)
                    {
                        var theConnections = new ConnectionCollection();
                        theConnections.AddRange(engine, connections);
                        LoadConnectionListInCustomFolders(theConnections);
                        return;
                    }
    
                    ViewMode = viewMode;
    
                    // When IsLoadedEmpty has added a placeholder row, loading stops with only that
                    // row in the tree.
                    if (IsLoadedEmpty())
                    {
                        return;
                    }
    
                    // Each root row stores an IntTag in the Connection column: 0 for sessions, 1
                    // for credentials, 2 for session tools and 3 for the system vault. A global
                    // engine gets the vault root instead of the sessions root.
                    if (Engine.IsGlobal)
                    {
                        GlobalRoot = AddNode(UIResources.lblSystemVault);
                        ConnectionStore.SetValue(GlobalRoot, (int)ConnectionTreeViewColumnID.Connection, new IntTag(3));
                        ConnectionStore.SetValue(GlobalRoot, (int)ConnectionTreeViewColumnID.IsResolving, false);
                    }
                    else if (CanLoadSessionRoot(connections))
                    {
                        SessionsRoot = AddNode(GetRootText());
                        ConnectionStore.SetValue(SessionsRoot, (int)ConnectionTreeViewColumnID.Connection, new IntTag(0));
                        ConnectionStore.SetValue(SessionsRoot, (int)ConnectionTreeViewColumnID.IsResolving, false);
                    }
                 
                    // A separate credentials root exists only in the credential-only view, and
                    // only when CanLoadCredentialRoot accepts the entries.
                    if (ShowCredentialGroupOnly)
                    {
                        if (CanLoadCredentialRoot(connections))
                        {
                            CredentialsRoot = AddNode(UIResources.lblCredentials);
                            ConnectionStore.SetValue(CredentialsRoot, (int)ConnectionTreeViewColumnID.Connection, new IntTag(1));
                            ConnectionStore.SetValue(CredentialsRoot, (int)ConnectionTreeViewColumnID.IsResolving, false);
                        }
                    }
    
                    // Session tools get their own root when they are not merged into sessions, or
                    // when the view shows session tools only.
                    if (!DataSourceManager.MergeSessionTools || ShowSessionToolGroupOnly)
                    {
                        if (CanLoadSessionToolRoot(connections))
                        {
                            SessionToolsRoot = AddNode(BusinessResources.ConnectionType_TypingMacros);
                            ConnectionStore.SetValue(SessionToolsRoot, (int)ConnectionTreeViewColumnID.Connection, new IntTag(2));
                            ConnectionStore.SetValue(SessionToolsRoot, (int)ConnectionTreeViewColumnID.IsResolving, false);
                        }
                    }

                    // With no entries, the empty roots are expanded and loading ends. No groups
                    // are built, no state or selection is restored and no filter is applied.
                    if (connections.Length == 0)
                    {
                        ExpandRoot(true);
                        return;
                    }
                    // Group rows are built in their own pass before any entry is added. The pass
                    // is skipped while a filter is active.
                    if (!IsFiltered)
                    {
                        preCreateGroups.Run(false);
                        foreach (var entry in GroupConnectionManager.GetConnectionGroupList(Engine, connections, ShowCredentialGroupOnly, LoadCredentialsInSessions))
                        {
                            switch (entry.ConnectionType)
                            {
                                case ConnectionType.Credential:
                                    // Credential groups go under SessionsRoot in this pass, unlike
                                    // LoadGroups, which puts them under CredentialsRoot.
                                    CreateGroup(SessionsRoot, entry.GroupMain, null);
                                    continue;
                                case ConnectionType.TypingMacro:
                                    CreateGroup(DataSourceManager.MergeSessionTools ? SessionsRoot : SessionToolsRoot, entry.GroupMain, null);
                                    continue;
                                case ConnectionType.Group:
                                    // Groups marked credential-only are skipped. Groups marked
                                    // session-tool-only are skipped only when tools are not
                                    // merged. Groups from the global repository go under the vault
                                    // root, which is created on first need with tag 3. That root
                                    // is created without the IsResolving value the root created
                                    // above gets.
                                    if (entry.GroupDetails.IsCredendialOnly || (entry.GroupDetails.IsSessionToolOnly && !DataSourceManager.MergeSessionTools))
                                    {
                                        continue;
                                    }

                                    if (entry.RepositoryID.ToGuid() == GlobalConnectionManager.GlobalRepositoryID)
                                    {
                                        if (GlobalRoot.Equals(TreeIter.Zero))
                                        {
                                            GlobalRoot = AddNode(UIResources.lblSystemVault);
                                            ConnectionStore.SetValue(GlobalRoot, (int)ConnectionTreeViewColumnID.Connection, new IntTag(3));
                                        }

                                        CreateGroup(GlobalRoot, entry.GroupMain, AsGroup(entry));
                                        continue;
                                    }
                                    // Any other group, and any type not listed, falls through to
                                    // be placed under the root GetGroupRoot returns for it.
                                    break;
                            }

                            var treeIter = GetGroupRoot(entry);
                            CreateGroup(treeIter, entry.GroupMain, AsGroup(entry));
                        }

                        preCreateGroups.Pause();
                    }

                    if (OptionManager.Options.ShowTreeViewGroupLast)
                    {
                        // Array.Reverse works in place, so the caller's array also ends up
                        // reversed.
                        Array.Reverse(connections);
                    }

                    loadConnectionInTreeNode.Run(false);
                    LogManager.LogDebug("*** WARNING [Load Connections Detailed] Enabled ***", DebugLevel.TreeView);
                    // OrderBy is a stable sort, so sub-connections move after all other entries
                    // and both sets keep their order. For example, [A(sub), B, C(sub), D] loads as
                    // B, D, A, C.
                    foreach (var connection in connections.OrderBy(c => c.IsSubConnection ? 1 : 0))
                    {
                        var parentTreeIter = TreeIter.Zero;
                        switch (connection.ConnectionType)
                        {
                            case ConnectionType.Credential:
                                // Credentials always load under SessionsRoot here, even when a
                                // CredentialsRoot was created.
                                LoadConnectionInTreeNode(SessionsRoot, TreeIter.Zero, connection);
                                break;
                            case ConnectionType.TypingMacro:
                                // Typing macros from the global repository go under the vault
                                // root, which is created if needed. Other macros go under the
                                // sessions root when tools are merged, and under the tools root
                                // otherwise.
                                if (ConnectionDefinitionManager.IsGlobalRepository(connection))
                                {
                                    if (GlobalRoot.Equals(TreeIter.Zero))
                                    {
                                        GlobalRoot = AddNode(UIResources.lblSystemVault);
                                        ConnectionStore.SetValue(GlobalRoot, (int)ConnectionTreeViewColumnID.Connection, new IntTag(3));
                                    }

                                    LoadConnectionInTreeNode(GlobalRoot, TreeIter.Zero, connection);
                                }
                                else
                                {
                                    LoadConnectionInTreeNode(DataSourceManager.MergeSessionTools ? SessionsRoot : SessionToolsRoot, TreeIter.Zero, connection);
                                }

                                break;
                            case ConnectionType.UrlLink:
                                // Links from the global repository go under the vault root. Other
                                // links go under their group root.
                                if (ConnectionDefinitionManager.IsGlobalRepository(connection))
                                {
                                    if (GlobalRoot.Equals(TreeIter.Zero))
                                    {
                                        GlobalRoot = AddNode(UIResources.lblSystemVault);
                                        ConnectionStore.SetValue(GlobalRoot, (int)ConnectionTreeViewColumnID.Connection, new IntTag(3));
                                    }

                                    LoadConnectionInTreeNode(GlobalRoot, TreeIter.Zero, connection);
                                }
                                else
                                {
                                    parentTreeIter = GetGroupRoot(connection);
                                    LoadConnectionInTreeNode(parentTreeIter, TreeIter.Zero, connection);
                                }
                                break;
                            case ConnectionType.FileTransfer:
                                // File transfer entries follow the same global-repository rule as
                                // links.
                                if (ConnectionDefinitionManager.IsGlobalRepository(connection))
                                {
                                    if (GlobalRoot.Equals(TreeIter.Zero))
                                    {
                                        GlobalRoot = AddNode(UIResources.lblSystemVault);
                                        ConnectionStore.SetValue(GlobalRoot, (int)ConnectionTreeViewColumnID.Connection, new IntTag(3));
                                    }

                                    LoadConnectionInTreeNode(GlobalRoot, TreeIter.Zero, connection);
                                }
                                else
                                {
                                    parentTreeIter = GetGroupRoot(connection);
                                    LoadConnectionInTreeNode(parentTreeIter, TreeIter.Zero, connection);
                                }
                                break;
                            default:
                                // Groups and ordinary entries go under the root that GetGroupRoot
                                // gives for them.
                                LogManager.LogDebug(connection.ConnectionType == ConnectionType.Group ? $"Loading Group {connection.Name} [{connection.ID}]" : $"Loading Connection {connection.Name} [{connection.ID}]"
                                    , DebugLevel.TreeView);
                                parentTreeIter = GetGroupRoot(connection);
                                LoadConnectionInTreeNode(parentTreeIter, TreeIter.Zero, connection);
                                break;
                        }
                    }
                    
                    loadConnectionInTreeNode.Pause();

                    if (ViewMode != ConnectionViewMode.CustomFolder)
                    {
                        // When no saved tree state can be loaded, the root is expanded instead.
                        if (!ConnectionTreeStateHelper.LoadState())
                        {
                            ExpandRoot(true);
                        }
                    }

                    // The previous selection is selected again with groups included. With no
                    // previous selection, the root is expanded.
                    if (oldSelection != null && oldSelection.Length > 0)
                    {
                        SelectConnections(oldSelection, true);
                    }
                    else
                    {
                        ExpandRoot(true);
                    }

                    // Reapplies the last filter. When no filter is active, an empty string is
                    // passed.
                    ApplyFilter(IsFiltered ? FilterManager.LastAppliedFilter : string.Empty);

                    // Once set, this flag makes later loads save tree state before clearing.
                    if (!firstLoadDone)
                    {
                        firstLoadDone = true;
                    }
                }
            }
        }

        /// <summary>
        /// Checks, in order, the conditions that leave nothing to show, and the first match adds
        /// its placeholder row and returns true. These are: not ready while online, a launcher
        /// without an enterprise data source, no enterprise license, a locked vault, or locked
        /// offline data. For the RDMSettings context, readiness is read from the user engine rather
        /// than ConnectionManager. An offline engine passes the first check even when not ready.
        /// </summary>
        private bool IsLoadedEmpty()
        {
            if (!(ConnectionSourceContext == ConnectionSourceContext.RDMSettings ? Engine.UserEngine.IsReady : ConnectionManager.IsReady)
                && !Engine.IsOffline)
            {
                LoadEmptyTree(UIResources.lblNotConnected);
                return true;
            }

            if (LauncherManager.IsLauncher && !DataSourceManager.IsEnterpriseDataSource(Engine))
            {
                LoadEmptyTree(UIResources.lblDataSourceNotFound);
                return true;
            }

            if (IsUnlicensed(Engine))
            {
                LoadEmptyTree(UIResources.lblNoEnterpriseLicenseFound);
                return true;
            }

            if (Engine.IsVaultLocked)
            {
                LoadEmptyTree(UIResources.lblLocked);
                return true;
            }

            // An offline engine shows the locked placeholder only when its offline data is
            // locked.
            if (Engine.IsOffline && Engine.DataSource.Offline.IsLocked)
            {
                LoadEmptyTree(UIResources.lblLocked);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns an iterator of the filtered model. With a null or empty group name this is the
        /// first top-level row. Otherwise it is the group FindTreeNodeGroup finds from that row.
        /// Zero is returned when the model is empty.
        /// </summary>
        public TreeIter LoadGroup(String groupName, Boolean selectGroupNode)
        {
            if(!ConnectionModelFilter.GetIterFirst(out var parentIter))
            {
                return TreeIter.Zero;
            }
            
            if (!string.IsNullOrEmpty(groupName))
            {
                parentIter = FindTreeNodeGroup(parentIter, groupName, null);
            }

            return parentIter;
        }

        /// <summary>
        /// Builds only group rows and then expands the whole tree. Credential groups go under
        /// CredentialsRoot and macro groups under SessionToolsRoot. Other groups go under the
        /// credentials root in the credential-only view, else the vault root if it exists, else the
        /// sessions root.
        /// </summary>
        public void LoadGroups(Connection[] connections)
        {
            foreach (var entry in GroupConnectionManager.GetConnectionGroupList(Engine, connections, ShowCredentialGroupOnly, LoadCredentialsInSessions))
            {
                switch (entry.ConnectionType)
                {
                    case ConnectionType.Credential:
                        CreateGroup(CredentialsRoot, entry.GroupMain, null);
                        break;
                    case ConnectionType.TypingMacro:
                        CreateGroup(SessionToolsRoot, entry.GroupMain, null);
                        break;
                    default:
                        var treeIter = TreeIter.Zero;
                        if (ShowCredentialGroupOnly)
                        {
                            treeIter = CredentialsRoot;
                        }
                        else if (!GlobalRoot.Equals(TreeIter.Zero))
                        {
                            treeIter = GlobalRoot;
                        }
                        else
                        {
                            treeIter = SessionsRoot;
                        }

                        CreateGroup(treeIter, entry.GroupMain, AsGroup(entry));
                        break;
                }
            }

            ExpandAll();
        }

        public void LoadTreeState()
        {
            ConnectionTreeStateHelper.LoadState();
        }

        public void LoadSelectionState()
        {
            ConnectionTreeStateHelper.LoadSelectionState();
        }

        /// <summary>
        /// Column layout is kept only in navigation tree mode. Each column is saved by name with
        /// its width and visibility. When the current width is zero or less, the column's fixed
        /// width is stored instead. SaveOptionExtension then persists the list.
        /// </summary>
        public void SaveColumns()
        {
            if (!isNavigationTreeMode)
            {
                return;
            }

            listInfo.Infos = Columns.Select(c => new GridColumnInfo(ColumnTitleToColumnName(c.Title), c.Width <= 0 ? c.FixedWidth : c.Width, c.Visible)).ToArray();
            OptionManager.SaveOptionExtension();
        }

        public void SaveTreeState()
        {
            ConnectionTreeStateHelper.SaveState();
        }

        /// <summary>
        /// Expands to the entry and selects it, adding it to the current selection when
        /// extendSelection is true. The first selected row is then scrolled into view.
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
        /// The entries under a node of this tree (see GetGroupConnections over the model); a node
        /// of another tree gives none.
        /// </summary>
        public Connection[] GetGroupConnections(ITreeListNode nodeParam, bool includeConnectionGroup)
        {
            return nodeParam is TreeListNode node ? GetGroupConnections(Model, node.Iter, includeConnectionGroup).ToArray() : [];
        }

        public void SelectConnections(Connection[] connections) => SelectConnections(connections, false);

        /// <summary>
        /// Entries that are not visible in the filtered view are skipped. The first entry found
        /// replaces the selection and each later one extends it. For example, [A, missing, B]
        /// selects A alone and then adds B. The entry selected is read back from the tree row, not
        /// taken from the input array.
        /// </summary>
        public void SelectConnections(Connection[] connections, bool includeGroups=false)
        {
            var firstRun = false;

            foreach (var treeIter in connections.Select(connection => FindItem(connection.ID, connection.GroupMain, includeGroups)))
            {
                if (treeIter.Equals(TreeIter.Zero))
                {
                    continue;
                }

                var treePath = ConnectionModelFilter.GetPath(treeIter);
                SelectConnection(GetConnection(treePath), firstRun);
                firstRun = true;
            }
        }

        /// <summary>
        /// connectionRootType is not used. The group entry is found by name and selected, replacing
        /// the current selection.
        /// </summary>
        public void SelectGroup(String groupName, ConnectionRootType connectionRootType)
        {
            var firstConn = FindConnectionGroup(groupName, false);
            SelectConnection(firstConn);
        }

        #region Interfaces
        #region ICustomFolderConnectionSource

        /// <summary>
        /// Returns an empty string when the root row is selected. It returns null when the tree is
        /// hidden, nothing is selected, the path gives no row, or the row does not hold an
        /// ICustomConnectionFolder. Otherwise it returns that folder's name.
        /// </summary>
        public string CurrentSelectedCustomFolder
        {
            get
            {
                if (IsConnectionRootSelected)
                {
                    return string.Empty;
                }

                if (!this.IsVisible || Selection.GetSelectedRows().Length < 1 ||
                    !Model.GetIter(out var iter, Selection.GetSelectedRows()[0]))
                {
                    return null;
                }

                return !(Model.GetValue(iter, (int)ConnectionTreeViewColumnID.Connection) is
                        ICustomConnectionFolder connection)
                    ? null
                    : connection.Name;
            }
        }
        #endregion

        #region ITreeConnectionSource

        /// <summary>
        /// Wraps each selected path in a TreeListNode over the Name and Value columns. Paths that
        /// no longer resolve to a row are dropped.
        /// </summary>
        public ITreeListNode[] CurrentSelectedNodes
        {
            get
            {
                if (Selection.CountSelectedRows() == 0)
                {
                    return Array.Empty<ITreeListNode>();
                }

                var nodes = Selection.GetSelectedRows()
                    .Select(path =>
                    {
                        if (!Model.GetIter(out var iter, path))
                        {
                            return null;
                        }

                        return new TreeListNode(Model, iter, (int)ConnectionTreeViewColumnID.Name, (int)ConnectionTreeViewColumnID.Value);
                    })
                    .FilterOutNull()
                    .ToArray();

                return nodes;
            }
        }

        /// <summary>
        /// Because the root row gives an empty string rather than null, a selected root counts as a
        /// selected custom folder.
        /// </summary>
        public bool IsCustomFolderSelected => CurrentSelectedCustomFolder != null;

        public ITreeList TreeView { get; }


        /// <summary>
        /// A null list changes nothing. Otherwise header button release handlers are detached from
        /// the existing buttons before InitializeTreeViewColumns rebuilds the columns, and the new
        /// layout is then saved.
        /// </summary>
        public void UpdateTreeViewColumns(GridColumnInfo[] chosenColumns)
        {
            if(chosenColumns == null)
            {
                return;
            }

            AllChildren.OfType<Button>().ForEach(button => { button.ButtonReleaseEvent -= OnButtonReleasedHeader; });
            InitializeTreeViewColumns(chosenColumns, showSelectCheckBox);
            SaveColumns();
        }

        /// <summary>
        /// Sets the focus image on the matching row. The image is changed only when the row's entry
        /// matches the ID, remote app name and group, and belongs to the current Engine's data
        /// source.
        /// </summary>
        public void UpdateConnectedConnection(Guid id, String groupName, String remoteAppName)
        {
            if (!GetConnectionIter(id, groupName, remoteAppName, out var foundIter))
            {
                return;
            }

            // Double Check that iter actually reference the right node.
            if (ConnectionStore.GetValue(foundIter, (int)ConnectionTreeViewColumnID.Connection) is not Connection
                {
                    ID: var sameId
                } connection)
            {
                return;
            }

            if (sameId != id
                || !connection.IsRemoteApp(remoteAppName)
                || groupName != connection.GroupMain
                || connection.DataSourceID != Engine.DataSource.ID)
            {
                return;
            }

            ConnectionStore.SetValue(foundIter,
                (int)ConnectionTreeViewColumnID.Image,
                ImageResources.GetSvgSmallImage(SvgNames.Focus, ImagePaletteType.DefaultDark).ToPixbuf());
        }

        /// <summary>
        /// Puts back the entry's normal image from GetEntryImage. Here the only check is that the
        /// row holds a Connection.
        /// </summary>
        public void UpdateDisconnectedConnection(Guid id, String groupName, String remoteAppName)
        {
            if (!GetConnectionIter(id, groupName, remoteAppName, out var foundIter))
            {
                return;
            }

            // Double Check that iter actually reference the right node.
            if (ConnectionStore.GetValue(foundIter,
                    (int)ConnectionTreeViewColumnID.Connection) is not Connection connection)
            {
                return;
            }

            ConnectionStore.SetValue(foundIter,
                (int)ConnectionTreeViewColumnID.Image,
                GetEntryImage(Engine, connection));
        }

        /// <summary>
        /// OnTreeSelectionChanged is detached while the selection is cleared, so that clearing does
        /// not raise it, and is attached again afterwards.
        /// </summary>
        public void UnSelectAll()
        {
            Selection.Changed -= OnTreeSelectionChanged;
            Selection.UnselectAll();
            Selection.Changed += OnTreeSelectionChanged;
        }
        #endregion

        #endregion
        /// <summary>
        /// Adds a single top-level row showing the message, optionally after clearing the tree.
        /// IsLoadedEmpty uses it without clearing, because the tree was already cleared by the
        /// loader.
        /// </summary>
        public void LoadEmptyTree(string message, bool clearTree = false)
        {
            if (clearTree)
            {
                ClearConnectionTree();
            }  

            ConnectionStore.AppendValues(null, message, null, true, false,
                GetForegroundColor(null), showSelectCheckBox);
        }

        /// <summary>
        /// Returns false for a null or empty collection, and otherwise true if any entry has the
        /// given type.
        /// </summary>
        protected static bool HasConnectionType(ICollection<Connection> connections, ConnectionType connectionType)
        {
            if (connections.IsNullOrEmpty())
            {
                return false;
            }

            return connections.Any(connection => connection.ConnectionType == connectionType);
        }
    }
}
