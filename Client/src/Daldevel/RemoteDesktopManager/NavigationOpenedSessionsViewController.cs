/*
 * Lists remote desktop connections in a macOS panel and keeps the lists current. The chosen
 * OpenedConnectionSource decides which loader runs: open sessions go into a DataTableModel bound
 * to tvList, log entries go into ListModelGlobal and are copied into acListGlobal, and hidden
 * embedded sessions go into hiddenArrayController. The State source is handed to an embedded
 * NavigationEntryStateViewController. Each loader records the current selection, rebuilds its
 * list, and then reselects rows by connection ID. The loaders can be triggered by a timer, by a
 * menu action, or by the log menu manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using AppKit;
using Client;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;
using RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// View controller behind the opened-sessions navigation panel. AwakeFromNib must run before
    /// any loader, because it creates stateController and binds the columns that LoadSessions
    /// fills.
    /// </summary>
    [Register("NavigationOpenedSessionsViewController")]
    public class NavigationOpenedSessionsViewController : BaseViewController
    {
        #region Private Fields

        /// <summary>
        /// Log entries keyed by their ID string. LoadLogHistory fills it and keeps the first entry
        /// when IDs repeat. LoadLogHistory and LoadSessions both clear it.
        /// </summary>
        private readonly IDictionary<string, ConnectionLogEntity> cachedConnectionLog = new Dictionary<string, ConnectionLogEntity>();
        /// <summary>
        /// Backing list for the log table. Its change event rebuilds acListGlobal and the log
        /// menu's data source.
        /// </summary>
        private readonly ObservableList<ConnectionLogEntity> listModelGlobal = new ObservableList<ConnectionLogEntity>();
        /// <summary>
        /// Open sessions keyed by ConnectionID string, rebuilt by LoadSessions.
        /// GetSelectedConnection turns table rows back into connections through this map, so the
        /// map must match the table currently shown.
        /// </summary>
        private readonly IDictionary<string, OpenedConnection> cachedConnections = new Dictionary<string, OpenedConnection>();
        private readonly LogMenuManager logMenuManager = new LogMenuManager();
        /// <summary>
        /// Drives periodic reloads through OnAutoRefreshTimerEvent. It stays off until AutoRefresh
        /// is set.
        /// </summary>
        private readonly Timer autoRefreshTimer = new Timer();
        
        /// <summary>
        /// Lazily created list of choices offered in the source picker. LoadOpenedConnections
        /// replaces it depending on whether the data source supports a log.
        /// </summary>
        private NSArray availableOpenedConnectionSources;
        private bool hiddenTab;
        private DataTableModel listModel;
        private OpenedConnectionSource openedConnectionSource;
        private NavigationEntryStateViewController stateController;
        
        #endregion
        
        #region Constructor

        public NavigationOpenedSessionsViewController(nint handle) : base (handle)
        {
        }
        
        [Export("initWithCoder:")]
        public NavigationOpenedSessionsViewController(NSCoder coder) : base(coder)
        {
        }
        
        public NavigationOpenedSessionsViewController()
            : base("NavigationOpenedSessionsView", NSBundle.MainBundle)
        {
        }
        
        #endregion
        
        #region Outlets

        [Outlet]
        private NSArrayController acList { get; set; }

        [Outlet]
        private NSArrayController acListGlobal { get; set; }

        [Outlet]
        private NSMenu cmGlobal { get; set; }

        [Outlet]
        private NSMenu cmLocal { get; set; }

        [Outlet]
        private NSView entryStateView { get; set; }

        [Outlet]
        private NSArrayController hiddenArrayController { get; set; }

        [Outlet]
        private NSTabViewItem hiddenTabItem { get; set; }

        [Outlet]
        private NSTabView tabsView { get; set; }

        [Outlet]
        private NSTableView tvList { get; set; }

        [Outlet]
        private NSTableView tvListGlobal { get; set; }

        [Outlet]
        private NSTableView tvListHidden { get; set; }

        #endregion
        
        #region Public Properties
        
        /// <summary>
        /// Setting this property stops the timer, applies the new enabled state, and rereads the
        /// interval from options. A changed option therefore takes effect only on the next
        /// assignment.
        /// </summary>
        public bool AutoRefresh
        {
            get => this.autoRefreshTimer.Enabled;
            set
            {
                this.autoRefreshTimer.Stop();
                this.autoRefreshTimer.Enabled = value;
                this.autoRefreshTimer.Interval = OptionManager.Options.OpenedConnectionAutoRefreshInterval;
            }
        }
        
        /// <summary>
        /// Until LoadOpenedConnections has run with a data source, the list offers only Remote.
        /// </summary>
        [Export("availableOpenedConnectionSources")]
        public NSArray AvailableOpenedConnectionSources => this.availableOpenedConnectionSources ?? (this.availableOpenedConnectionSources = UIHelper.GetEnumValues(new[] { OpenedConnectionSource.Remote }, null));
        
        /// <summary>
        /// Observable flag raised by OnOpenedConnectionSourceChanged only while the Hidden tab is
        /// shown. The WillChange/DidChange pair lets bindings track it.
        /// </summary>
        [Export("hiddenTab")]
        public bool HiddenTab
        {
            get => this.hiddenTab;
            set
            {
                this.WillChangeValue("hiddenTab");
                this.hiddenTab = value;
                this.DidChangeValue("hiddenTab");
            }
        }
        
        /// <summary>
        /// The WillChange/DidChange pair lets bindings notice when LoadSessions swaps in a new
        /// table model.
        /// </summary>
        [Export("listModel")]
        public DataTableModel ListModel
        {
            get => this.listModel;
            set
            {
                this.WillChangeValue("listModel");
                this.listModel = value;
                this.DidChangeValue("listModel");
            }
        }
        
        public ObservableList<ConnectionLogEntity> ListModelGlobal => this.listModelGlobal;

        /// <summary>
        /// Assigning a value different from the current one triggers a full reload. Assigning the
        /// same value does nothing.
        /// </summary>
        public OpenedConnectionSource OpenedConnectionSource
        {
            get => this.openedConnectionSource;
            set
            {
                if (this.openedConnectionSource != value)
                {
                    this.openedConnectionSource = value;
                    this.LoadOpenedConnections();
                }
            }
        }
        
        /// <summary>
        /// Write-only binding target for the source picker. A null or undefined enum value falls
        /// back to Opened. The tab is switched after the change notification, even when the source
        /// did not change.
        /// </summary>
        [Export("openedConnectionSource")]
        public Scaffolds.EnumValueModel OpenedConnectionSourceValue
        {
            set
            {
                this.WillChangeValue("openedConnectionSource");
                if (null == value || !Enum.IsDefined(typeof(OpenedConnectionSource), value.Value))
                {
                    this.OpenedConnectionSource = OpenedConnectionSource.Opened;
                }
                else
                {
                    this.OpenedConnectionSource = (OpenedConnectionSource) value.Value;
                }
                this.DidChangeValue("openedConnectionSource");

                this.OnOpenedConnectionSourceChanged();
            }
        }
        
        /// <summary>
        /// True while a row of the hidden table is under the mouse click, which is the state during
        /// a context menu.
        /// </summary>
        [Export("selectedHiddenObject")]
        public bool SelectedHiddenObject => this.tvListHidden.ClickedRow >= 0;
        
        public new NavigationOpenedSessionsView View => (NavigationOpenedSessionsView)base.View;
        
        #endregion
        
        #region Private Properties
        
        /// <summary>
        /// Log entries the log menu actions apply to. When a row was clicked and at most one object
        /// is selected, the clicked row alone is returned. Otherwise the whole selection is
        /// returned. For example, right-clicking row 4 while rows 1–3 are selected yields the three
        /// selected entries. Missing outlets or no selection give an empty array.
        /// </summary>
        private ConnectionLogEntity[] SelectedGlobalObjects
        {
            get
            {
                if (null != this.tvListGlobal && null != this.acListGlobal && this.AnyObjectSelected(this.tvListGlobal, this.acListGlobal))
                {
                    // Return the Clicked row only if it's in the selection
                    if (this.tvListGlobal.ClickedRow > -1 && this.acListGlobal.SelectedObjects.Length < 2)
                    {
                        // The clicked row is looked up in the arranged order, so sorting in the
                        // table does not shift the match.
                        if (this.acListGlobal.ArrangedObjects()[(int)this.tvListGlobal.ClickedRow] is Scaffolds.ConnectionLogEntityModel dataRow)
                        {
                            return new [] { dataRow.ConnectionLogEntity };
                        }
                    }

                    // return the whole selection if the clicked row is not in it
                    var indexSet = this.acListGlobal.SelectionIndexes;
                    var groupsAndConnections = new List<ConnectionLogEntity>();
                    for (var i = 0; i < indexSet.Count; i++)
                    {
                        groupsAndConnections.Add(((Scaffolds.ConnectionLogEntityModel) this.acListGlobal.ArrangedObjects()[(int)indexSet.ElementAt(i)]).ConnectionLogEntity);
                    }

                    return groupsAndConnections.ToArray();
                }

                return new ConnectionLogEntity[0];
            }
        }
        
        /// <summary>
        /// Same clicked-row-versus-selection rule as SelectedGlobalObjects. Here rows come from
        /// ListModel instead of the array controller, so indexes refer to the model's row order.
        /// </summary>
        private DataRow[] SelectedRows
        {
            get
            {
                if (null != this.tvList && null != this.acList && this.AnyObjectSelected(this.tvList, this.acList))
                {
                    // Return the Clicked row only if it's in the selection
                    if (this.tvList.ClickedRow > -1 && this.acList.SelectedObjects.Length < 2)
                    {
                        if (this.ListModel.RowsReadOnly.ToArray()[(long)this.tvList.ClickedRow] is DataRow dataRow)
                        {
                            return new [] { dataRow };
                        }
                    }

                    // return the whole selection if the clicked row is not in it
                    var indexSet = this.ListModel.SelectionIndexes;
                    var groupsAndConnections = new List<DataRow>();
                    for (var i = 0; i < indexSet.Count; i++)
                    {
                        groupsAndConnections.Add(this.ListModel.RowsReadOnly.ElementAt((int)indexSet.ElementAt(i)));
                    }

                    return groupsAndConnections.ToArray();
                }

                return new DataRow[0];
            }
        }
        
        #endregion
        
        #region Events Members
        
        /// <summary>
        /// Wiring runs once, when the nib loads: timer handler, embedded state view, column
        /// bindings, context menus, and log menu hookup.
        /// </summary>
        public override void AwakeFromNib() 
        {
            base.AwakeFromNib();

            this.autoRefreshTimer.Elapsed += this.OnAutoRefreshTimerEvent;
            
            // embed controller inside embedded container view
            this.stateController = new NavigationEntryStateViewController();
            // The state controller's view is placed inside the entryStateView outlet.
            // LoadOpenedConnections calls into this controller for the State source.
            this.entryStateView.AddSubview(this.stateController.View);

            // Column names and data property names must match the DataTable columns built in
            // LoadSessions. The type column holds the connection ID, which FromConnectionID uses
            // to pick the image.
            new[]
            {
                new ImageColumnBinding 
                {
                    Name = "type",
                    HeaderText = UIResources.gbType,
                    DataPropertyName = "type",
                    Width = 32,
                    FromConnectionID = true
                },
                new ColumnBinding 
                {
                    Name = "title",
                    HeaderText = UIResources.gbTitle,
                    DataPropertyName = "title",
                    Width = 100
                },
                new ColumnBinding 
                {
                    Name = "startTimeDisplay",
                    HeaderText = UIResources.gbStartTime,
                    DataPropertyName = "startTimeDisplay",
                    Width = 100
                },
                new ColumnBinding 
                {
                    Name = "mode",
                    HeaderText = UIResources.gbMode,
                    DataPropertyName = "mode",
                    Width = 100
                }
            }.ForEach(c => ModelBinder.BindColumn(this.tvList, this.acList, c));

            this.tvList.Menu = this.cmLocal;
            this.tvListGlobal.Menu = this.cmGlobal;
                        
            // Subscribing before the first load ensures every later Clear/AddRange on the log list
            // reaches acListGlobal.
            this.listModelGlobal.OnListChanged += this.OnListModelGlobalChanged;
            
            // binding data source
            this.logMenuManager.Initialize(this.cmGlobal, ((List<ConnectionLogEntity>)this.ListModelGlobal).ToArray(), this.tvListGlobal, this.acListGlobal);
            // The menu manager raises OnRefreshData to ask for a reload, which runs
            // LoadOpenedConnections.
            this.logMenuManager.OnRefreshData += this.OnRefreshDataEvent;
            
        }

        /// <summary>
        /// Refreshes the available source choices and then reloads only the list for the current
        /// source. The switch has no case for Remote, so that source loads nothing here.
        /// </summary>
        public void LoadOpenedConnections()
        {
            if (ConnectionManager.DataSource is object)
            {
                // A log that is not supported hides the Log choice and one that is supported offers
                // it. Both lists always include Remote.
                if (!ConnectionManager.DataSource.Log.IsSupported)
                {
                    this.availableOpenedConnectionSources = UIHelper.GetEnumValues(new[] { OpenedConnectionSource.Remote }, null);
                }
                else
                {
                    this.availableOpenedConnectionSources = UIHelper.GetEnumValues(new[] { OpenedConnectionSource.Log, OpenedConnectionSource.Remote }, null);
                }
            }

            switch (this.OpenedConnectionSource)
            {
                case OpenedConnectionSource.Opened:
                    this.LoadSessions();
                    break;
                case OpenedConnectionSource.State:
                    this.stateController.LoadStateConnections();
                    break;
                case OpenedConnectionSource.Log:
                    this.LoadLogHistory();
                    break;
                case OpenedConnectionSource.Hidden:
                    this.LoadHidden();
                    break;
            }
        }
        
        #endregion
        
        #region Private Methods
        
        /// <summary>
        /// Maps each source to its tab: Opened is 0, Hidden is 1, Log is 2, State is 3. HiddenTab
        /// is cleared first, so Hidden is the only case that leaves it true.
        /// </summary>
        private void OnOpenedConnectionSourceChanged()
        {
            this.HiddenTab = false;

            switch (this.OpenedConnectionSource)
            {
                case OpenedConnectionSource.Opened:
                    this.tabsView.SelectAt(0);
                    break;
                case OpenedConnectionSource.State:
                    this.tabsView.SelectAt(3);
                    break;
                case OpenedConnectionSource.Log:
                    this.tabsView.SelectAt(2);
                    break;
                case OpenedConnectionSource.Hidden:
                    this.tabsView.SelectAt(1);
                    this.HiddenTab = true;
                    break;
            }
        }
        
        /// <summary>
        /// Linear search of the log list, comparing each ConnectionID's string form to logId.
        /// Returns -1 when nothing matches.
        /// </summary>
        private int GetIndexForHistoryEntryIndex(string logId)
        {
            for (var i = 0; i < this.listModelGlobal.Count; i++)
            {
                if (this.listModelGlobal[i].ConnectionID.ToString() == logId)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Walks as many arranged objects as the hidden table has rows. This assumes the table
        /// shows hiddenArrayController's arranged objects one per row.
        /// </summary>
        private int GetIndexHiddenOpenedConnection(Guid connectionId)
        {
            for (var i = 0; i < this.tvListHidden.RowCount; i++)
            {
                if (((Scaffolds.OpenedConnectionModel)this.hiddenArrayController.ArrangedObjects()[i]).OpenedConnection.ConnectionID == connectionId)
                {
                    return i;
                }
            }

            return -1;
        }        
        
        /// <summary>
        /// Column 0 (type) of the backing table holds the connection ID as a Guid, as stored by
        /// LoadSessions. Returns -1 when no row matches.
        /// </summary>
        private int GetIndexOpenedConnection(Guid connectionId)
        {
            for (var i = 0; i < this.tvList.RowCount; i++)
            {
                if ((Guid) this.listModel.BackingTable.Rows[i][0] == connectionId)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Maps the selected rows back to open sessions. The type column's value is the
        /// ConnectionID string used as the key in cachedConnections. Rows whose ID is not in the
        /// cache are skipped.
        /// </summary>
        private OpenedConnection[] GetSelectedConnection()
        {
            var selectedConnection = new List<OpenedConnection>();
            foreach (var dataRow in this.SelectedRows)
            {
                if (this.cachedConnections.TryGetValue(((Dictionary<string, object>)dataRow)["type"].ToString(), out var openedConnection))
                {
                    selectedConnection.Add(openedConnection);
                }
            }

            return selectedConnection.ToArray();
        }
        
        /// <summary>
        /// A right-clicked row counts as selected even when the array controller has no selection.
        /// </summary>
        private bool AnyObjectSelected(NSTableView tableView, NSArrayController arrayController)
        {
            return tableView.ClickedRow > -1 || arrayController.SelectedObjects.Any();
        }

        #endregion
        
        #region Private Methods - Data Loading
        
        /// <summary>
        /// Both caches are cleared before the readiness check, so they stay empty when the manager
        /// is not ready or is offline. The displayed log list is left unchanged in that case.
        /// </summary>
        private void LoadLogHistory()
        {
            this.cachedConnections.Clear();
            this.cachedConnectionLog.Clear();

            if (!ConnectionManager.IsReady || OfflineManager.IsOffline)
            {
                return;
            }

            // Selected entries are captured before the list is replaced, because the rebuild drops
            // the array controller's selection.
            var selectedLogIndexes = new List<Scaffolds.ConnectionLogEntityModel>();

            if (this.acListGlobal.SelectedObjects.Any())
            {
                var indexSet = this.acListGlobal.SelectionIndexes;
                for (var i = 0; i < indexSet.Count; i++)
                {
                    selectedLogIndexes.Add((Scaffolds.ConnectionLogEntityModel)this.acListGlobal.ArrangedObjects()[(int)indexSet.ElementAt(i)]);
                }
            }

            var openedConnections = ConnectionManager.DataSource.Log.GetOpenedConnections();

            foreach (var entry in openedConnections)
            {
                // Null entries are left out of the cache but still go into the list through
                // AddRange.
                if (null != entry)
                {
                    if (!this.cachedConnectionLog.ContainsKey(entry.ID.ToString()))
                    {
                        this.cachedConnectionLog.Add(entry.ID.ToString(), entry);
                    }
                }
            }
            
            // Clear and AddRange both pass through the observable list, whose change handler
            // rebuilds acListGlobal from scratch.
            this.ListModelGlobal.Clear();
            this.ListModelGlobal.AddRange(openedConnections);

            var firstObject = false;
            // Reselects by ConnectionID. The first match replaces the selection because the extend
            // flag is false, and every later match extends it. Entries that are no longer in the
            // log are skipped.
            for (var i = 0; i < selectedLogIndexes.Count; i++)
            {
                var log = selectedLogIndexes[i];
                var index = this.GetIndexForHistoryEntryIndex(log.ConnectionID);
                if (index >= 0)
                {
                    this.tvListGlobal.SelectRow(index, firstObject);
                    firstObject = true;
                }
            }
        }

        /// <summary>
        /// Lists only embedded sessions. An embedded session is left out only when its container is
        /// a BaseViewController with a visible tab, so a container of any other type is always
        /// listed. Nothing changes when the manager is not ready or is offline.
        /// </summary>
        private void LoadHidden()
        {
            if (!ConnectionManager.IsReady || OfflineManager.IsOffline)
            {
                return;
            }

            var selectedOpenedConnectionIndexes = new List<Scaffolds.OpenedConnectionModel>();
            if (this.hiddenArrayController.SelectedObjects.Any())
            {
                var indexSet = this.hiddenArrayController.SelectionIndexes;
                for (var i = 0; i < indexSet.Count; i++)
                {
                    selectedOpenedConnectionIndexes.Add((Scaffolds.OpenedConnectionModel)this.hiddenArrayController.ArrangedObjects()[(int)indexSet.ElementAt(i)]);
                }
            }

            // Prior selection was saved above, because clearing the controller discards it.
            this.hiddenArrayController.Clear();
            foreach (var openedConnection in OpenedConnectionManager.OpenedConnections)
            {
                if (openedConnection is OpenedConnectionEmbedded embedded)
                {
                    if (embedded.EmbeddedContainer is BaseViewController vc)
                    {
                        if (!vc.IsTabHidden)
                        {
                            continue;
                        }
                    }

                    this.hiddenArrayController.AddObject(new Scaffolds.OpenedConnectionModel(openedConnection));
                }
            }

            // The selection is cleared explicitly so the reselect loop below starts from nothing.
            this.hiddenArrayController.SelectionIndexes = new NSIndexSet();
            
            var firstObject = false;
            if (selectedOpenedConnectionIndexes.Count > 0)
            {
                for (var i = 0; i < selectedOpenedConnectionIndexes.Count; i++)
                {
                    var oc = selectedOpenedConnectionIndexes[i];
                    var index = this.GetIndexHiddenOpenedConnection(oc.OpenedConnection.ConnectionID);
                    if (index >= 0)
                    {
                        this.tvListHidden.SelectRow(index, firstObject);
                        firstObject = true;
                    }
                }
            }
        }        

        /// <summary>
        /// Rebuilds the open-sessions table from OpenedConnectionManager. The selection must be
        /// read before cachedConnections is cleared, because GetSelectedConnection resolves rows
        /// through that cache.
        /// </summary>
        private void LoadSessions()
        {
            var selectedOpenedConnection = this.GetSelectedConnection();

            this.cachedConnections.Clear();
            this.cachedConnectionLog.Clear();

            var openedConnections = OpenedConnectionManager.OpenedConnections;

            var table = new DataTable();
            table.Columns.Add(new DataColumn("type"));
            table.Columns.Add(new DataColumn("title"));
            table.Columns.Add(new DataColumn("startTimeDisplay"));
            table.Columns.Add(new DataColumn("mode"));
            
            foreach (var openedConnection in openedConnections)
            {
                // When a ConnectionID repeats, the first connection is kept in the cache. Each
                // occurrence still gets its own table row.
                if (!this.cachedConnections.ContainsKey(openedConnection.ConnectionID.ToString()))
                {
                    this.cachedConnections.Add(openedConnection.ConnectionID.ToString(), openedConnection);
                }

                // Values are added in column order. The ID goes into type, which lookups and
                // reselection rely on.
                table.Rows.Add(openedConnection.ConnectionID, openedConnection.Title, openedConnection.StartTime, openedConnection.OpenedMode);
            }

            // Assigning through the property raises the change notification that rebinds tvList.
            this.ListModel = new DataTableModel(table);

            var firstObject = false;
            // Same reselect pattern as the other loaders: the first match replaces the selection
            // and later matches extend it.
            if (selectedOpenedConnection.Length != 0)
            {
                for (var i = 0; i < selectedOpenedConnection.Length; i++)
                {
                    var oc = selectedOpenedConnection[i];
                    var index = this.GetIndexOpenedConnection(oc.ConnectionID);
                    if (index != -1)
                    {
                        this.tvList.SelectRow(index, firstObject);
                        firstObject = true;
                    }
                }
            }
        }
        
        #endregion
        
        #region Event Handlers
        
        /// <summary>
        /// Outside the normal view mode the tick is skipped and the timer keeps running.
        /// </summary>
        private void OnAutoRefreshTimerEvent(object sender, EventArgs e)
        {
            if (UIManager.ViewMode != ViewMode.Normal)
            {
                return;
            }

            // Since the timer is on a different thread, we disable it and re-enable it after the completion to avoid cases where threads collide in one another
            this.autoRefreshTimer.Enabled = false;
            // The reload is handed to ThreadManager because the timer fires off the UI thread and
            // the reload touches table views.
            ThreadManager.Invoke(() => { this.LoadOpenedConnections(); }, false, false);
            this.autoRefreshTimer.Enabled = true;
        }
        
        private void OnRefreshDataEvent(object sender, EventArgs eventArgs)
        {
            this.LoadOpenedConnections();
        }
        
        /// <summary>
        /// Fully rebuilds acListGlobal on every change. All arranged objects, from index 0 up to
        /// the current count, are removed. Then each entry is wrapped in a
        /// ConnectionLogEntityModel.
        /// </summary>
        private void OnListModelGlobalChanged(ObservableList<ConnectionLogEntity> sender)
        {
            // The menu manager gets a fresh array copy, because the one passed during AwakeFromNib
            // is not updated.
            this.logMenuManager.DataSource = ((List<ConnectionLogEntity>)this.ListModelGlobal).ToArray();
            var items = NSIndexSet.FromNSRange(new NSRange(0, this.acListGlobal.ArrangedObjects().Count()));
            this.acListGlobal.Remove(items);
            foreach (var entry in this.ListModelGlobal)
            {
                this.acListGlobal.AddObject(new Scaffolds.ConnectionLogEntityModel(entry));
            }
        }

        /// <summary>
        /// Reveals the tab of each selected hidden embedded session. Entries whose tab is already
        /// visible, or whose container is not a BaseViewController, are passed over. A reload
        /// follows, so revealed sessions drop out of the hidden list.
        /// </summary>
        private void OnShowConnectionMenuEvent(object sender, EventArgs e)
        {
            if (this.hiddenArrayController.SelectedObjects != null)
            {
                foreach (var selectedObject in this.hiddenArrayController.SelectedObjects)
                {
                    var openedEmbedded = ((Scaffolds.OpenedConnectionModel)selectedObject).OpenedConnection as OpenedConnectionEmbedded;
                    if (openedEmbedded is object)
                    {
                        if (openedEmbedded.EmbeddedContainer is BaseViewController view)
                        {
                            if (view.IsTabHidden)
                            {
                                view.ShowTab();
                                // The selection is emptied after a tab is shown. The reload that
                                // follows then does not reselect the row that is now gone.
                                this.hiddenArrayController.SelectionIndexes = new NSIndexSet();
                            }
                        }
                    }
                }
            }

            this.LoadOpenedConnections();
        }
        
        #endregion
        
        #region Actions
        
        /// <summary>
        /// Closing applies only to the open-sessions source. From the other tabs this action does
        /// nothing.
        /// </summary>
        [Action("mnuCloseSession_Click:")]
        private void CloseSession(NSObject sender)
        {
            if (this.openedConnectionSource == OpenedConnectionSource.Opened)
            {
                foreach (var openedConnection in this.GetSelectedConnection())
                {
                    openedConnection.Close();
                }
            }
        }

        /// <summary>
        /// Focuses the first selected connection on the Opened or Log tab. On any other source
        /// connectionId stays null, and that null is passed to FindConnection.
        /// </summary>
        [Action("mnuFocusSession_Click:")]
        private void FocusSession(NSObject sender)
        {
            Guid? connectionId = null;

            switch (OpenedConnectionSource)
            {
                case OpenedConnectionSource.Opened:
                    var selectedConnection = this.GetSelectedConnection();
                    if (selectedConnection != null && selectedConnection.Length > 0)
                    {
                        // Only the first selected session is focused, even when several are
                        // selected.
                        connectionId = selectedConnection.FirstOrDefault()?.ConnectionID;
                    }

                    break;
                case OpenedConnectionSource.Log:
                    var selectedObjects = this.SelectedGlobalObjects;

                    if (selectedObjects != null && selectedObjects.Length > 0)
                    {
                        connectionId = selectedObjects[0]?.ConnectionID;
                    }

                    break;
            }

            var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(connectionId);
            ConnectionManager.FocusConnection(connection);
        }
        
        /// <summary>
        /// Collects the embedded view contexts of the selected External sessions hosted in an
        /// EmbeddedContainerViewController. Other selected sessions are ignored. LogOff is called
        /// even when nothing qualifies, with an empty array.
        /// </summary>
        [Action("mnuLogOff_Click:")]
        private void LogOffSession(NSObject sender)
        {
            var controllers = new List<BaseEmbeddedViewController>();

            foreach (var selectedConnection in this.GetSelectedConnection())
            {
                if (selectedConnection.ConnectionType == ConnectionType.External)
                {
                    if (selectedConnection is OpenedConnectionEmbedded embeddedConnection)
                    {
                        if (embeddedConnection.EmbeddedContainer is EmbeddedContainerViewController viewController)
                        {
                            controllers.Add(viewController.EmbeddedViewContext);
                        }
                    }
                }
            }
            
            LogOffManager.LogOff(controllers.ToArray());
        }
        
        /// <summary>
        /// Manual reload of whatever source is currently selected.
        /// </summary>
        [Action("mnuRefresh_Click:")]
        private void RefreshData(NSObject sender)
        {
            this.LoadOpenedConnections();
        }
        
        /// <summary>
        /// Shares the unhide path with OnShowConnectionMenuEvent. That method does not read its
        /// arguments, so null event args are accepted.
        /// </summary>
        [Action("UnhideMenu:")]
        private void UnhideConnection(NSObject sender)
        {
            this.OnShowConnectionMenuEvent(sender, null);
        }
        
        #endregion
        
        /// <summary>
        /// Disposes each designer outlet that is still set and nulls its reference. Afterwards the
        /// selection properties see null outlets and return empty arrays.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (this.acList is object)
            {
                this.acList.Dispose();
                this.acList = null;
            }

            if (this.acListGlobal is object)
            {
                this.acListGlobal.Dispose();
                this.acListGlobal = null;
            }

            if (this.cmGlobal is object)
            {
                this.cmGlobal.Dispose();
                this.cmGlobal = null;
            }

            if (this.cmLocal is object)
            {
                this.cmLocal.Dispose();
                this.cmLocal = null;
            }

            if (this.entryStateView is object)
            {
                this.entryStateView.Dispose();
                this.entryStateView = null;
            }

            if (this.hiddenArrayController is object)
            {
                this.hiddenArrayController.Dispose();
                this.hiddenArrayController = null;
            }

            if (this.hiddenTabItem is object)
            {
                this.hiddenTabItem.Dispose();
                this.hiddenTabItem = null;
            }

            if (this.tabsView is object)
            {
                this.tabsView.Dispose();
                this.tabsView = null;
            }

            if (this.tvList is object)
            {
                this.tvList.Dispose();
                this.tvList = null;
            }

            if (this.tvListGlobal is object)
            {
                this.tvListGlobal.Dispose();
                this.tvListGlobal = null;
            }

            if (this.tvListHidden is object)
            {
                this.tvListHidden.Dispose();
                this.tvListHidden = null;
            }
        }
    }
}
