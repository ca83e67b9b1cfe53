/*
 * Shows the sessions that are open in a macOS navigation panel and lets the user focus, close, log
 * off or unhide them from context menus. The selected source decides which tab is shown and how it
 * is filled. The All tab gets a freshly built DataTable, the Hidden tab gets embedded connections
 * whose tabs are hidden, and the Log tab gets the data source's opened-connection log. The State
 * tab is handed to a child controller. Before each reload the current selection is captured by
 * connection ID and restored afterwards. A timer can repeat the reload, but only in popup view
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using AppKit;
using Client;
using Client.Scaffolds;
using Core;
using Core.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;
using Newtonsoft.Json;
using RemoteDesktopManager;
using DataTable = Core.DataTable;

namespace Daldevel.RemoteDesktopManager
{
    [Register("NavigationOpenedSessionsViewController")]
    public class NavigationOpenedSessionsViewController : BaseViewController
    {
        /// <summary>
        /// Log entries from the last Log load, keyed by ID string; a duplicate ID keeps the first
        /// entry.
        /// </summary>
        private readonly Dictionary<string, ConnectionLogEntity> _dictConnectionLogs = new Dictionary<string, ConnectionLogEntity>();
        private readonly ObservableList<ConnectionLogEntity> _listModelGlobal = new ObservableList<ConnectionLogEntity>();
        /// <summary>
        /// Maps the ConnectionID string of each row in the All tab back to its OpenedConnection.
        /// GetCheckedDataRow depends on it, so it must be filled in step with ListModel.
        /// </summary>
        private readonly Dictionary<string, OpenedConnection> _dictOpenedConn = new Dictionary<string, OpenedConnection>();
        private readonly LogMenuManager _logMenuManager = new LogMenuManager();
        private readonly Timer _refreshTimer = new Timer();
        private OpenedConnectionSource _source;
        private NavigationEntryStateViewController _stateViewController;

        public NavigationOpenedSessionsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public NavigationOpenedSessionsViewController(NSCoder coder) : base(coder)
        {
        }

        public NavigationOpenedSessionsViewController() : base("", NSBundle.MainBundle)
        {
        }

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
        
        /// <summary>
        /// Setting this property always stops the timer first, then re-reads the interval from the
        /// options, so a changed option takes effect on the next toggle.
        /// </summary>
        public bool AutoRefresh
        {
            get => _refreshTimer.Enabled;
            set
            {
                _refreshTimer.Stop();
                _refreshTimer.Enabled = value;
                _refreshTimer.Interval = OptionManager.Options.OpenedConnectionAutoRefreshInterval;
            }
        }

        /// <summary>
        /// Bound through KVO to the source picker. It lists Local, plus Log when the data source
        /// supports a log.
        /// </summary>
        [Export("availableOpenedConnectionSources")]
        public NSArray AvailableOpenedConnectionSources
        {
            get
            {
                // Until the first load this defaults to a Local-only list.
                if (_availableOpenedConnectionSources == null)
                {
                    _availableOpenedConnectionSources =
                        Client.UIHelper.GetEnumValues(new[] { OpenedConnectionSource.Local });
                }

                return _availableOpenedConnectionSources;
            }
            set
            {
                WillChangeValue("availableOpenedConnectionSources");

                _availableOpenedConnectionSources = value;

                // Keeps the current source if it is still offered. Otherwise it falls back to the
                // entry with Value 0. If there is no such entry, the null result makes the
                // OpenedConnectionSourceValue setter choose All.
                var list = _availableOpenedConnectionSources.ToManagedArray<EnumValueModel>();
                var currentSourceValue = list.FirstOrDefault(CompareModelAcceptConnectionType);

                if (currentSourceValue == null)
                    OpenedConnectionSourceValue = list.FirstOrDefault(p => p.Value == 0);
                else
                    OpenedConnectionSourceValue = currentSourceValue;

                DidChangeValue("availableOpenedConnectionSources");
            }
        }


        NSArray _availableOpenedConnectionSources;

        [Export("hiddenTab")]
        public bool HiddenTab
        {
            get => _hiddenTab;
            set
            {
                this.WillChangeValue("hiddenTab");
                _hiddenTab = value;
                this.DidChangeValue("hiddenTab");
            }
        }

        bool _hiddenTab;

        [Export("listModel")]
        public DataTableModel ListModel
        {
            get => _listModel;
            set
            {
                WillChangeValue("listModel");
                _listModel = value;
                DidChangeValue("listModel");
            }
        }

        private DataTableModel _listModel;

        public ObservableList<ConnectionLogEntity> ListModelGlobal => _listModelGlobal;

        /// <summary>
        /// The backing enum for the picker. A reload happens only when the value actually changes.
        /// This stops the chain LoadOpenedConnections → AvailableOpenedConnectionSources →
        /// OpenedConnectionSourceValue → here from recursing: a second pass with the same list sets
        /// the same source.
        /// </summary>
        public OpenedConnectionSource OpenedConnectionSource
        {
            get => _source;
            set
            {
                if (_source != value)
                {
                    _source = value;
                    LoadOpenedConnections();
                }
            }
        }

        /// <summary>
        /// The item returned is looked up in the available list, so it is null when the current
        /// source is not offered there.
        /// </summary>
        [Export("openedConnectionSource")]
        public EnumValueModel OpenedConnectionSourceValue
        {
            get
            {
                var sources = AvailableOpenedConnectionSources.ToManagedArray<EnumValueModel>();
                var source = sources.FirstOrDefault(x => x.Value == (int) OpenedConnectionSource);
                return source;         
            }
            set
            {
                WillChangeValue("openedConnectionSource");

                // A null or undefined value maps to All. After the KVO notification, the tab
                // selection is synced to the new source.
                if (value == null || !Enum.IsDefined(typeof(OpenedConnectionSource), value.Value))
                    OpenedConnectionSource = OpenedConnectionSource.All;
                else
                    OpenedConnectionSource = value.Value.ToEnum<OpenedConnectionSource>();

                DidChangeValue("openedConnectionSource");

                HandleDisplayModeChanged();
            }
        }

        /// <summary>
        /// This reflects only a right-clicked row in the Hidden table, not the array controller's
        /// selection. It raises no KVO notification of its own.
        /// </summary>
        [Export("selectedHiddenObject")]
        public bool SelectedHiddenObject
        {
            get => tvListHidden.ClickedRow >= 0;
        }

        public NavigationOpenedSessionsView View => (NavigationOpenedSessionsView) base.View;

        /// <summary>
        /// Returns the log entities a Log-tab command should act on. A right-clicked row wins when
        /// at most one row is selected. Otherwise all selected rows are used. It returns an empty
        /// array when the outlets are gone or nothing is clicked or selected.
        /// </summary>
        private ConnectionLogEntity[] GetSelectedLogEntities()
        {
            if (tvListGlobal != null)
            {
                if (acListGlobal != null)
                {
                    if (CanDisplaySelection(tvListGlobal, acListGlobal))
                    {
                        if (tvListGlobal.ClickedRow > -1 && acListGlobal.SelectedObjects.Length < 2)
                        {
                            // ClickedRow is used as an index into ArrangedObjects, so it relies on
                            // the table rows following the controller's arranged order.
                            var logModel = (ConnectionLogEntityModel)acListGlobal.ArrangedObjects()[(int)tvListGlobal.ClickedRow];
                            if (logModel != null)
                                return new[] { logModel.ConnectionLogEntity };
                        }

                        var sel = acListGlobal.SelectionIndexes;
                        var list = new List<ConnectionLogEntity>();
                        for (var i = 0; i < (int)sel.Count; i++)
                        {
                            list.Add(((ConnectionLogEntityModel)acListGlobal.ArrangedObjects()[(int)sel.ElementAt(i)]).ConnectionLogEntity);
                        }

                        return list.ToArray();
                    }
                }
            }

            return new ConnectionLogEntity[] { };
        }

        /// <summary>
        /// Works the same way for the All tab, but it reads rows from ListModel instead of the
        /// array controller. It uses ListModel's own SelectionIndexes.
        /// </summary>
        private DataRow[] GetSelectedDataRows()
        {
            if (tvList != null)
            {
                if (acList != null)
                {
                    if (CanDisplaySelection(tvList, acList))
                    {
                        if (tvList.ClickedRow > -1 && acList.SelectedObjects.Length < 2)
                        {
                            var row = ListModel.RowsReadOnly.ToArray()[(int)tvList.ClickedRow];
                            if (row != null)
                                return new[] { row };
                        }

                        var sel = ListModel.SelectionIndexes;
                        var list = new List<DataRow>();
                        for (var i = 0; i < (int)sel.Count; i++)
                        {
                            list.Add(ListModel.RowsReadOnly.ElementAt((int)sel.ElementAt(i)));
                        }

                        return list.ToArray();
                    }
                }
            }

            return new DataRow[] { };
        }

        /// <summary>
        /// Hooks up the timer, embeds the state child view, binds the four All-tab columns to the
        /// DataTable column names and attaches the context menus.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            _refreshTimer.Elapsed += _refreshTimer_Elapsed;
            _stateViewController = new NavigationEntryStateViewController();
            entryStateView.AddSubview(_stateViewController.View);

            var binding = new ColumnBinding[]
            {
                new ImageColumnBinding
                {
                    // FromConnectionID marks the type column as derived from a connection ID.
                    // LoadOpenedConnectionSourceAll puts the ConnectionID into the
                    // colConnectionType column.
                    Name = "mode",
                    HeaderText = UIResources.gbType,
                    DataPropertyName = "colConnectionType",
                    Width = 32,
                    FromConnectionID = true
                },
                new ColumnBinding
                {
                    Name = "title",
                    HeaderText = UIResources.gbTitle,
                    DataPropertyName = "colTitle",
                    Width = 100
                },
                new ColumnBinding
                {
                    Name = "startdate",
                    HeaderText = UIResources.gbStartTime,
                    DataPropertyName = "colStartTime",
                    Width = 100
                },
                new ColumnBinding
                {
                    Name = "openedmode",
                    HeaderText = UIResources.gbMode,
                    DataPropertyName = "colOpenedMode",
                    Width = 100
                }
            }.ForEach(delegate(ColumnBinding obj)
            {
                ModelBinder.BindColumn(tvList, acList, obj);
            });


            tvList.Menu = cmLocal;
            tvListGlobal.Menu = cmGlobal;

            // Each change to ListModelGlobal rebuilds the Log tab's array controller from scratch.
            // It also refreshes the log menu's data source, keeping both in step with the list.
            _listModelGlobal.OnListChanged += delegate
            {
                _logMenuManager.DataSource = ListModelGlobal.ToArray();

                var allIndexes = NSIndexSet.FromNSRange(new NSRange(0, acListGlobal.ArrangedObjects().Length));
                acListGlobal.Remove(allIndexes);

                foreach (var entity in ListModelGlobal)
                {
                    acListGlobal.AddObject(new ConnectionLogEntityModel(entity));
                }
            };

            _logMenuManager.Initialize(cmGlobal, ListModelGlobal.ToArray(), tvListGlobal, acListGlobal);
            // The log menu can ask for a reload, which goes through the normal source switch.
            _logMenuManager.OnRefreshData += delegate { LoadOpenedConnections(); };
        }

        [Export("mnuCloseSession_Click:")]
        void MnuCloseSession_Click(NSObject sender)
        {
            // Closing works only in the All tab. In other sources this command does nothing.
            if (OpenedConnectionSource == OpenedConnectionSource.All)
            {
                foreach (var item in GetCheckedDataRow())
                {
                    item.Close();
                }
            }
        }

        [Export("mnuFocusSession_Click:")]
        void MnuFocusSession_Click(NSObject sender)
        {
            Guid? focusedId = null;

            // Only the first target is focused. For sources other than All and Log, focusedId
            // stays null, and that null is passed on to FindConnection.
            switch (OpenedConnectionSource)
            {
                case OpenedConnectionSource.All:
                    var conn = GetCheckedDataRow(); if (conn != null && conn.Length != 0) focusedId = conn[0]?.ConnectionID;
                    break;
                case OpenedConnectionSource.Log:
                        var itemSel = GetSelectedLogEntities();
                        if (itemSel != null && itemSel.Length != 0) focusedId = itemSel[0]?.ConnectionID;
                        break;
            }

            ConnectionManager.FocusConnection(EngineCurrencyManager.DataSourceEngine.FindConnection(focusedId));
        }

        [Export("mnuLogOff_Click:")]
        void MnuLogOff_Click(NSObject sender)
        {
            // Matches the targets against ConnectionManager.Connections by ID. If several
            // connections share an ID, each one is added.
            var openedConnections = GetCheckedDataRow();
            var connections = ConnectionManager.Connections;
            var connectionsToLogOff = new List<Connection>();

            foreach (var opened in openedConnections)
            {
                foreach (var connection in connections)
                {
                    if (opened.ConnectionID == connection.ID)
                        connectionsToLogOff.Add(connection);
                }
            }
            
            LogOffManager.LogOff(connectionsToLogOff.ToArray());
        }

        [Export("mnuRefresh_Click:")]
        void MnuRefresh_Click(NSObject sender)
        {
            LoadOpenedConnections();
        }

        [Export("UnhideMenu:")]
        void UnhideMenu(NSObject sender)
        {
            UnhideTabs();
        }

        /// <summary>
        /// Releases every outlet and sets it to null. The null checks in the selection helpers keep
        /// them working after this has run.
        /// </summary>
        private void DisposeOutlets()
        {
            if (acList != null)
            {
                acList.Dispose();
                acList = null;
            }

            if (acListGlobal != null)
            {
                acListGlobal.Dispose();
                acListGlobal = null;
            }

            if (cmGlobal != null)
            {
                cmGlobal.Dispose();
                cmGlobal = null;
            }

            if (cmLocal != null)
            {
                cmLocal.Dispose();
                cmLocal = null;
            }

            if (entryStateView != null)
            {
                entryStateView.Dispose();
                entryStateView = null;
            }

            if (hiddenArrayController != null)
            {
                hiddenArrayController.Dispose();
                hiddenArrayController = null;
            }

            if (hiddenTabItem != null)
            {
                hiddenTabItem.Dispose();
                hiddenTabItem = null;
            }

            if (tabsView != null)
            {
                tabsView.Dispose();
                tabsView = null;
            }

            if (tvList != null)
            {
                tvList.Dispose();
                tvList = null;
            }

            if (tvListGlobal != null)
            {
                tvListGlobal.Dispose();
                tvListGlobal = null;
            }

            if (tvListHidden != null)
            {
                tvListHidden.Dispose();
                tvListHidden = null;
            }
        }

        /// <summary>
        /// Tab order is fixed: All 0, Hidden 1, Log 2, State 3. HiddenTab is reset first, so it is
        /// true only while the Hidden tab is shown.
        /// </summary>
        void HandleDisplayModeChanged()
        {
            HiddenTab = false;

            switch (OpenedConnectionSource)
            {
                case OpenedConnectionSource.All:
                    tabsView.SelectAt(0);
                    break;
                case OpenedConnectionSource.Hidden:
                    tabsView.SelectAt(1);
                    HiddenTab = true;
                    break;
                case OpenedConnectionSource.Log:
                    tabsView.SelectAt(2);
                    break;
                case OpenedConnectionSource.State:
                    tabsView.SelectAt(3);
                    break;
            }
        }

        /// <summary>
        /// Refreshes the offered sources before dispatching. If that refresh changes the source, a
        /// nested load for the new source runs before the switch below.
        /// </summary>
        public void LoadOpenedConnections()
        {
            if (ConnectionManager.DataSource != null)
            {
                if (!ConnectionManager.DataSource.Log.IsSupported)
                {
                    AvailableOpenedConnectionSources = Client.UIHelper.GetEnumValues(new[] { OpenedConnectionSource.Local });
                }
                else
                {
                    AvailableOpenedConnectionSources = Client.UIHelper.GetEnumValues(new[] { OpenedConnectionSource.Log, OpenedConnectionSource.Local });
                }
            }

            switch (OpenedConnectionSource)
            {
                case OpenedConnectionSource.All:
                    LoadOpenedConnectionSourceAll();
                    break;
                case OpenedConnectionSource.Log:
                    LoadOpenedConnectionSourceLog();
                    break;
                case OpenedConnectionSource.Hidden:
                    LoadHiddenOpenedConnections();
                    break;
                case OpenedConnectionSource.State:
                    _stateViewController.LoadStateConnections();
                    break;
            }
        }

        /// <summary>
        /// Compares string forms, because the log model carries its ID as a string. The index
        /// returned is into ListModelGlobal.
        /// </summary>
        private int IndexOfLogEntityById(string id)
        {
            for (var i = 0; i < ListModelGlobal.Count; i++)
            {
                if (ListModelGlobal[i].ConnectionID.ToString() == id)
                    return i;
            }

            return -1;
        }

        private int IndexOfOpenedConnectionById(Guid id)
        {
            // Scans up to the table's RowCount but reads the array controller's arranged objects,
            // so both must hold the same rows.
            for (var i = 0; i < tvListHidden.RowCount; i++)
            {
                if (((OpenedConnectionModel)hiddenArrayController.ArrangedObjects()[i]).OpenedConnection.ConnectionID == id)
                    return i;
            }

            return -1;
        }

        private int IndexOfOpenedConnectionById2(Guid id)
        {
            for (var i = 0; i < tvList.RowCount; i++)
            {
                // Column 0 of the backing table holds the ConnectionID boxed as a Guid, as added
                // in LoadOpenedConnectionSourceAll.
                if ((Guid) ListModel.BackingTable.Rows[i][0] == id)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Turns the selected All-tab rows into OpenedConnection objects through _dictOpenedConn.
        /// Rows whose ID is missing from the map are skipped, so the result can be shorter than the
        /// selection.
        /// </summary>
        private OpenedConnection[] GetCheckedDataRow()
        {
            var conn = new List<OpenedConnection>();

            foreach (var item in GetSelectedDataRows())
            {
                if (_dictOpenedConn.TryGetValue(item["colConnectionType"].ToString(), out var myconnection))
                {
                    conn.Add(myconnection);
                }
            }

            return conn.ToArray();
        }

        /// <summary>
        /// A right-clicked row counts as a selection even when the controller has no selected
        /// objects.
        /// </summary>
        private bool CanDisplaySelection(NSTableView tableView, NSArrayController arrayController)
        {
            if (tableView.ClickedRow > -1)
                return true;

            return arrayController.SelectedObjects.Any();
        }

        private void LoadOpenedConnectionSourceLog()
        {
            // The maps are cleared before the readiness check. When offline, this leaves them
            // empty while ListModelGlobal keeps its old entries.
            _dictOpenedConn.Clear();
            _dictConnectionLogs.Clear();

            if (!ConnectionManager.IsReady || OfflineManager.IsOffline)
                return;

            // The selection is captured before the list is replaced, because replacing it rebuilds
            // acListGlobal and drops the selection.
            var currentSelection = new List<ConnectionLogEntityModel>();

            if (acListGlobal.SelectedObjects.Any())
            {
                var sel = acListGlobal.SelectionIndexes;

                for (var i = 0; i < (int)sel.Count; i++)
                {
                    currentSelection.Add((ConnectionLogEntityModel)acListGlobal.ArrangedObjects()[(int)sel.ElementAt(i)]);
                }
            }

            var values = ConnectionManager.DataSource.Log.GetOpenedConnections();

            foreach (var conn in values)
            {
                if (conn != null)
                {
                    if (!_dictConnectionLogs.ContainsKey(conn.ID.ToString()))
                        _dictConnectionLogs.Add(conn.ID.ToString(), conn);
                }
            }

            ListModelGlobal.Clear();
            ListModelGlobal.AddRange(values);

            var sel2 = false;
            
            // The first match replaces the selection (extend false) and later matches extend it.
            // If the rows with IDs A and C were selected and only C still exists, only C's new row
            // ends up selected.
            for (var i = 0; i < currentSelection.Count; i++)
            {
                var conn = currentSelection[i];
                var index = IndexOfLogEntityById(conn.ConnectionID);
                
                if (index >= 0)
                {
                    tvListGlobal.SelectRow(index, sel2);
                    sel2 = true;
                }
            }
        }

        /// <summary>
        /// Unlike the other loaders, this one leaves the lookup maps untouched.
        /// </summary>
        private void LoadHiddenOpenedConnections()
        {
            if (!ConnectionManager.IsReady || OfflineManager.IsOffline)
                return;

            var currentSelection = new List<OpenedConnectionModel>();

            if (hiddenArrayController.SelectedObjects.Any())
            {
                var sel = hiddenArrayController.SelectionIndexes;

                for (var i = 0; i < (int)sel.Count; i++)
                {
                    currentSelection.Add((OpenedConnectionModel)hiddenArrayController.ArrangedObjects()[(int)sel.ElementAt(i)]);
                }
            }

            hiddenArrayController.Clear();

            //fetch hidden opened connections
            foreach (var conn in OpenedConnectionManager.OpenedConnections)
            {
                var page = conn as OpenedConnectionEmbedded;

                if (page == null)
                    continue;

                // An embedded connection is skipped only when its container is a
                // BaseViewController whose tab is visible. Embedded connections with any other
                // container are listed as hidden.
                if (page?.EmbeddedContainer is BaseViewController embeddedController && !embeddedController.IsTabHidden)
                    continue;

                hiddenArrayController.AddObject(new OpenedConnectionModel(conn));
            }

            // The selection is cleared, so restoring it starts from nothing.
            hiddenArrayController.SelectionIndexes = new NSIndexSet();
            var sel2 = false;

            if (currentSelection.Count > 0)
            {
                for (var i = 0; i < currentSelection.Count; i++)
                {
                    var conn = currentSelection[i];
                    var index = IndexOfOpenedConnectionById(conn.OpenedConnection.ConnectionID);

                    if (index >= 0)
                    {
                        tvListHidden.SelectRow(index, sel2);
                        sel2 = true;
                    }
                }
            }
        }

        private void LoadOpenedConnectionSourceAll()
        {
            // This must run before _dictOpenedConn is cleared, because GetCheckedDataRow resolves
            // rows through that map.
            var currentSelection = GetCheckedDataRow();
            _dictOpenedConn.Clear();
            _dictConnectionLogs.Clear();
            var conn = OpenedConnectionManager.OpenedConnections;
            var table = new DataTable();
            table.Columns.Add(new DataColumn("colConnectionType"));
            table.Columns.Add(new DataColumn("colTitle"));
            table.Columns.Add(new DataColumn("colStartTime"));
            table.Columns.Add(new DataColumn("colOpenedMode"));

            foreach (var oc in conn)
            {
                if (!_dictOpenedConn.ContainsKey(oc.ConnectionID.ToString()))
                    _dictOpenedConn.Add(oc.ConnectionID.ToString(), oc);
                // Every opened connection gets a row, even one whose duplicate ID was not added to
                // the map.
                table.Rows.Add(oc.ConnectionID, oc.Title, oc.StartTime, oc.OpenedMode);
            }

            // Assigning the property raises the KVO change that rebinds the table to the new
            // DataTable.
            ListModel = new DataTableModel(table);

            var sel2 = false;

            if (currentSelection.Length != 0)
            {
                for (var i = 0; i < currentSelection.Length; i++)
                {
                    var oc = currentSelection[i];
                    var rw = IndexOfOpenedConnectionById2(oc.ConnectionID);
                    if (rw != -1)
                    {
                        tvList.SelectRow(rw, sel2);
                        sel2 = true;
                    }
                }
            }
        }

        /// <summary>
        /// Ticks outside popup view mode are ignored. The timer stays running, so a refresh resumes
        /// once popup mode is active.
        /// </summary>
        void _refreshTimer_Elapsed(object sender, EventArgs e)
        {
            if (GlobalManager.CurrentViewMode != ViewMode.Popup)
                return;

            // Disabling and re-enabling restarts the countdown, so the next tick comes a full
            // interval after this dispatch.
            _refreshTimer.Enabled = false;
            ThreadManager.Invoke(LoadOpenedConnections, false, false);
            _refreshTimer.Enabled = true;
        }

        /// <summary>
        /// Shows the tab of each selected embedded connection that is still hidden. It then
        /// reloads, so those entries leave the Hidden list.
        /// </summary>
        void UnhideTabs()
        {
            if (hiddenArrayController.SelectedObjects != null)
            {
                foreach (var selectedObject in hiddenArrayController.SelectedObjects)
                {
                    var page = ((OpenedConnectionModel)selectedObject).OpenedConnection as OpenedConnectionEmbedded;

                    if (page?.EmbeddedContainer is BaseViewController embeddedController)
                    {
                        if (embeddedController.IsTabHidden)
                        {
                            embeddedController.ShowTab();
                            hiddenArrayController.SelectionIndexes = new NSIndexSet();
                        }
                    }
                }
            }

            LoadOpenedConnections();
        }

        /// <summary>
        /// Used as the predicate that finds the current source among the offered picker entries.
        /// </summary>
        private bool CompareModelAcceptConnectionType(EnumValueModel e)
        {
            return e.Value == (int) OpenedConnectionSource;
        }
    }
}
