/*
 * Shows the log entries of one connection in a table bound to an array controller, and lets the
 * user download and open a session recording from a row. The filter and live-session setters, the
 * apply button, the context menu's refresh event and the timer all end in LoadLogsAsync.
 * LoadLogsAsync reads entries on a worker thread, then on the UI thread replaces LogEntries,
 * rebuilds the controller's models and restores the previous selection by ID. The loadingLogs flag
 * and refreshTimer are shared between the load and its failure continuation, which both clear the
 * flag and restart the timer. A nested table delegate builds the download-column cells and handles
 * their buttons.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

using AppKit;

using Client;
using Client.Scaffolds;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Foundation;

using static Daldevel.RemoteDesktopManager.Kernel;

using RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionLogListViewController")]
    public partial class ConnectionLogListViewController : Client.BaseViewController
    {
        #region Fields

        /// <summary>
        /// Compared with the downloaded recording's file name to choose between
        /// ActionService.ShowTrpPlayer and Process.Start.
        /// </summary>
        private const string TrpExtension = "trp";
        /// <summary>
        /// Every log query and supportLogClose read this connection's members, so it must be set
        /// before either runs. The handle and coder constructors leave it unset until
        /// LoadConnectionInControls is called.
        /// </summary>
        private Connection _connection;
        private readonly LogMenuManager _logContextualMenu = new LogMenuManager();
        /// <summary>
        /// Backs LogEntries. Each load clears it and refills it, and acLogs holds one
        /// ConnectionLogEntityModel wrapper per entry.
        /// </summary>
        private ObservableList<ConnectionLogEntity> _Logs = new ObservableList<ConnectionLogEntity>();
        private NSArray dateFilters;
        private bool enableDatePickers;
        /// <summary>
        /// Passed as DateKind in the LogFilter of a non-live load. It starts as Descending, but an
        /// invalid value given to SelectedLogDateKind resets it to Ascending.
        /// </summary>
        private ConnectionLogGridDateKind logDateKind = ConnectionLogGridDateKind.Descending;
        private DateTime lLastSelectedDate;
        private NSArray logDateKinds;
        private NSIndexSet connectionSelectedIndexes;
        /// <summary>
        /// Stopped when a load starts and restarted when the load ends or fails. Its ticks reload
        /// only while ShowLiveSession is true.
        /// </summary>
        private Timer refreshTimer;
        private System.DateTime resulsRefreshTime;
        /// <summary>
        /// UseCustomDate, and through it EnableDatePickers, is true only when this is
        /// DateFilter.Custom.
        /// </summary>
        private DateFilter selectedDateFilter;
        private bool showLiveSession;
        /// <summary>
        /// Guards LoadLogsAsync so that only one load runs at a time.
        /// </summary>
        private bool loadingLogs;

        #endregion

        #region Constructors
        public ConnectionLogListViewController(Connection connection) : base("ConnectionLogListView", NSBundle.MainBundle)
        {
            _connection = connection;

            // Reading View loads the nib, so the outlets are connected before any other member
            // uses them.
            var uiTemp = View;
        }

        public ConnectionLogListViewController(IntPtr handle) : base(handle)
        {
            var uiTemp = View;
        }

        [Export("initWithCoder:")]
        public ConnectionLogListViewController(NSCoder coder) : base(coder)
        {
            var uiTemp = View;
        }

        #endregion

        #region Outlets

        [Outlet]
        private NSArrayController acLogs { get; set; }

        [Outlet]
        private NSMenu logContextMenu { get; set; }

        [Outlet]
        private NSTableView tvLogs { get; set; }

        #endregion
        #region Actions

        [Action("butApply_Click:")]
        private void butApply_Click(Foundation.NSObject sender)
        {
            LoadData();
        }


        private void ReleaseDesignerOutlets()
        {
            if (acLogs != null)
            {
                acLogs.Dispose();
                acLogs = null;
            }

            if (logContextMenu != null)
            {
                logContextMenu.Dispose();
                logContextMenu = null;
            }

            if (tvLogs != null)
            {
                tvLogs.Dispose();
                tvLogs = null;
            }
        }
        #endregion
        #region Properties

        /// <summary>
        /// WillChangeValue and DidChangeValue use the exported key, so bindings observing
        /// "logSelectedIndexes" see each change.
        /// </summary>
        [Export("logSelectedIndexes")]
        public NSIndexSet ConnectionSelectedIndexes
        {
            get { return connectionSelectedIndexes; }
            set
            {
                WillChangeValue("logSelectedIndexes");
                connectionSelectedIndexes = value;
                DidChangeValue("logSelectedIndexes");
            }
        }


        /// <summary>
        /// Built on first access and cached afterwards.
        /// </summary>
        [Export("dateFilters")]
        public NSArray DateFilters => dateFilters ?? (dateFilters = UIHelper.GetEnumValues<DateFilter>());

        [Export("enableDatePickers")]
        public bool EnableDatePickers
        {
            get { return enableDatePickers; }
            set
            {
                WillChangeValue("enableDatePickers");
                enableDatePickers = value;
                DidChangeValue("enableDatePickers");
            }
        }

        [Export("loadingLogs")]
        public bool LoadingLogs
        {
            get { return loadingLogs; }
            set
            {
                WillChangeValue("loadingLogs");
                loadingLogs = value;
                DidChangeValue("loadingLogs");
            }
        }

        [Export("logDateKinds")]
        public NSArray LogDateKinds => logDateKinds ?? (logDateKinds = UIHelper.GetEnumValues(new[] { ConnectionLogGridDateKind.File }));

        public ObservableList<ConnectionLogEntity> LogEntries => _Logs;

        [Export("selectedDateFilter")]
        public EnumValueModel SelectedDateFilter
        {
            set
            {
                WillChangeValue("SelectedDateFilter");
                // A null value, or a number that is not a DateFilter member, falls back to Today.
                // For example, 99 would select Today.
                if (value == null || !Enum.IsDefined(typeof(DateFilter), value.Value))
                {
                    this.selectedDateFilter = DateFilter.Today;
                }
                else
                {
                    this.selectedDateFilter = (DateFilter)value.Value;
                }
                DidChangeValue("SelectedDateFilter");

                // The reload runs before the picker state is set, so a new filter also refreshes
                // the table.
                UpdateDateRange();

                // Live mode keeps the pickers disabled. Otherwise they are enabled only for
                // Custom: Today gives false and Custom gives true.
                EnableDatePickers = this.ShowLiveSession ? false : this.UseCustomDate;
            }
        }

        [Export("selectedLogDateKind")]
        public EnumValueModel SelectedLogDateKind
        {
            set
            {
                WillChangeValue("SelectedLogDateKind");
                // A null or undefined value falls back to Ascending, and the log is then reloaded
                // with that kind.
                if (value == null || !Enum.IsDefined(typeof(ConnectionLogGridDateKind), value.Value))
                {
                    this.logDateKind = ConnectionLogGridDateKind.Ascending;
                }
                else
                {
                    this.logDateKind = (ConnectionLogGridDateKind)value.Value;
                }
                DidChangeValue("SelectedLogDateKind");
                LoadData();
            }
        }

        [Export("showLiveSession")]
        public bool ShowLiveSession
        {
            get { return showLiveSession; }
            set
            {
                WillChangeValue("showLiveSession");
                showLiveSession = value;
                DidChangeValue("showLiveSession");

                // A reload is needed because live mode reads open sessions instead of the log.
                LoadData();

                EnableDatePickers = this.ShowLiveSession ? false : this.UseCustomDate;
            }
        }

        [Export("useCustomDate")]
        public bool UseCustomDate => this.selectedDateFilter == DateFilter.Custom;

        /// <summary>
        /// Hides the base View with a typed cast, so the nib's view must be a
        /// ConnectionLogListView.
        /// </summary>
        public ConnectionLogListView View => (ConnectionLogListView)base.View;


        #endregion

        #region Public Methods

        public void LoadData()
        {
            this.LoadLogsAsync();
        }

        /// <summary>
        /// The date filter changed: the logs are loaded again for it.
        /// </summary>
        private void UpdateDateRange()
        {
            LoadData();
        }

        /// <summary>
        /// A null connection is ignored. The method returns before loading while refreshTimer is
        /// null, so it loads and restarts the timer only once the timer exists.
        /// </summary>
        public void LoadConnectionInControls(Connection connection)
        {
            if (connection == null)
                return;
            this._connection = connection;
            if (this.refreshTimer == null)
                return;
            LoadLogsAsync();
            this.refreshTimer.Start();
        }

        /// <summary>
        /// Handlers are unhooked only when the base release succeeds. A false result from the base
        /// returns false and leaves them attached.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            _logContextualMenu.OnRefreshData -= _logContextualMenu_OnRefreshData;

            tvLogs.DoubleClick -= tvLogs_DoubleClick;

            refreshTimer.Elapsed -= HandleTimerElapsed;

            return true;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// System.Timers raises Elapsed on a pool thread, so the load is marshalled to the UI
        /// thread. Outside live mode a tick does nothing.
        /// </summary>
        private void HandleTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (this.ShowLiveSession)
            {
                ThreadManager.Invoke(() => this.LoadLogsAsync());
            }
        }

        private void tvLogs_DoubleClick(object sender, EventArgs e)
        {
            // AppKit reports -1 for a double-click outside any row. With two or more rows selected
            // nothing opens, and with none selected cc1 is empty.
            if (tvLogs.ClickedRow > -1)
            {
                if (acLogs.SelectedObjects.Length < 2)
                {
                    ConnectionLogEntity[] cc1 = acLogs.SelectedObjects.Select(x => ((ConnectionLogEntityModel)x).ConnectionLogEntity).ToArray();

                    if (cc1 != null && cc1.Length > 0)
                    {
                        LogActions.ViewLogEntry(cc1[0]);
                    }
                }
            }
        }

        private void _logContextualMenu_OnRefreshData(object sender, EventArgs e)
        {
            LoadData();
        }

        private void ClearLogEntries()
        {
            this.LogEntries.Clear();
        }

        /// <summary>
        /// True when the model's Value equals the current filter's enum value as an int.
        /// </summary>
        private bool IsSelectedDateFilter(EnumValueModel model)
        {
            return model.Value == (int)this.selectedDateFilter;
        }

        private bool IsSelectedLogDateKind(EnumValueModel model)
        {
            return model.Value == (int)this.logDateKind;
        }

        /// <summary>
        /// The context menu receives a snapshot array of _Logs, taken before the table models are
        /// rebuilt.
        /// </summary>
        private void UpdateLogModels(ObservableList<ConnectionLogEntity> logs)
        {
            _logContextualMenu.DataSource = _Logs.ToArray();

            // Removes every arranged object at once. For example, 3 rows give the range (0, 3).
            // The loop then adds one model per entry in LogEntries order.
            this.acLogs.Remove(NSIndexSet.FromNSRange(new NSRange(0, this.acLogs.ArrangedObjects().Count())));

            foreach (var logz in this.LogEntries)
            {
                var ss1 = new ConnectionLogEntityModel(logz);

                this.acLogs.AddObject(ss1);
            }
        }

        private void LoadLogsAsync()
        {
            // A load that starts while another is running is dropped, not queued. LoadingLogs is
            // cleared at the end of the second Invoke block, or when the load fails.
            if (this.loadingLogs)
                return;

            // Stopping the timer makes its next interval count from the moment this load finishes
            // and restarts it.
            refreshTimer.Stop();

            this.LoadingLogs = true;


            string selectedLogId = null;

            // The selection is captured on the UI thread before the worker starts. The ID is
            // lowercased so that it can be matched case-insensitively after the reload.
            var logEntityModel = this.acLogs.SelectedObjects?.FirstOrDefault() as ConnectionLogEntityModel;
            if (logEntityModel != null)
            {
                selectedLogId = logEntityModel.ID.ToLower();
            }

            var t = Task.Run(() =>
            {
                // This runs on a worker thread; the list, the array controller and the selection
                // are only touched inside the ThreadManager.Invoke blocks below.
                // Live sessions can't be read by date: all of the entry's open sessions are read.
                // Otherwise the entry's log is read with no date bound, in the chosen date kind.
                var cc1 = this.ShowLiveSession
                    ? DataSourceManager.DataSource.Log.GetOpenedConnectionInfo(this._connection.ID)
                    : DataSourceManager.DataSource.Log.GetLog(new LogFilter { ConnectionID = this._connection.ID, DateKind = this.logDateKind });

                // The entries are replaced and the models rebuilt first, because the second block
                // looks up the previous selection among acLogs' arranged objects.
                ThreadManager.Invoke(() =>
                {
                    this.LogEntries.Clear();
                    this.LogEntries.AddRange(cc1);

                    this.UpdateLogModels(this.LogEntries);
                });

                ThreadManager.Invoke(() =>
                {
                    ConnectionLogEntityModel logEntityModel2 = null;

                    if (!string.IsNullOrEmpty(selectedLogId))
                    {
                        logEntityModel2 = this.acLogs.ArrangedObjects()?.FirstOrDefault(x => x is ConnectionLogEntityModel && ((ConnectionLogEntityModel)x).ID.ToLower() == selectedLogId) as ConnectionLogEntityModel;
                    }

                    // If the previously selected ID is not in the new results, the selection is
                    // cleared with an empty array.
                    this.acLogs.SelectedObjects = (logEntityModel2 != null ? new ConnectionLogEntityModel[] { logEntityModel2 } : new ConnectionLogEntityModel[] { });
                    this.LoadingLogs = false;
                    refreshTimer.Start();
                });
            }); // t = Task.Run

            // Runs only when the task faults. The error is logged, and the flag and timer are
            // reset so that later loads are not dropped forever.
            t.ContinueWith(task =>
            {
                LogManager.LogSilentError(task.Exception);
                ThreadManager.Invoke(() =>
                {
                    this.LoadingLogs = false;
                    refreshTimer.Start();
                });
            }, TaskContinuationOptions.OnlyOnFaulted);


        }
        #endregion

        [Export("supportLogClose")]
        private bool supportLogClose
        {
            get
            {
                // Anything other than ConnectionLogCloseMode.None counts as supported. Embedded and
                // external connections are checked separately.
                if (this._connection.OpenEmbedded)
                    return (ConnectionTypeService.SupportLogCloseEmbedded(this._connection.ConnectionType, this._connection.ConnectionSubType) != global::RemoteDesktopManager.AddOn.ConnectionLogCloseMode.None);

                return (ConnectionTypeService.SupportLogCloseExternal(this._connection.ConnectionType, this._connection.ConnectionSubType) != global::RemoteDesktopManager.AddOn.ConnectionLogCloseMode.None);
            }
        }

        /// <summary>
        /// Table delegate that chooses the cell for each row. Only the download column gets special
        /// handling.
        /// </summary>
        private class ConnectionLogListViewDataSource : NSTableViewDelegate
        {
            private ConnectionLogListViewController _controller;

            public ConnectionLogListViewDataSource(ConnectionLogListViewController controller)
            {
                _controller = controller;
            }

            public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
            {
                var view = tableView.MakeView(tableColumn.Identifier, this) as NSTableCellView;
                // The row indexes acLogs' arranged objects, so table rows follow the array
                // controller's order.
                var arrangedObjects = _controller.acLogs.ArrangedObjects()[(long)row];
                var connectionLogEntityModel = arrangedObjects as ConnectionLogEntityModel;

                // Every other column returns the cell made from its identifier unchanged.
                if (tableColumn.Identifier == "colDownload")
                {
                    view = new NSTableCellView();

                    if (connectionLogEntityModel != null)
                    {
                        var connectionLog = connectionLogEntityModel.ConnectionLogEntity;
                        // A remote recording needs a RecordingID that is set and not Guid.Empty.
                        var hasRemoteRecording = connectionLog.RecordingID.HasValue && connectionLog.RecordingID.Value != Guid.Empty;

                        // The download button appears only for an RDMS data source, a remote
                        // recording and permission to view recordings. Otherwise the code falls
                        // through to the HasRecording check.
                        if (DataSourceManager.DataSource is RDMSConnectionDataSource && hasRemoteRecording)
                        {
                            if (SessionRecordingManager.CanViewSessionRecordings(EngineCurrencyManager.DataSourceEngine))
                            {
                                var downloadBtn = tableView.MakeView("DownloadButton", this) as NSTableCellView;
                                var button = (DownloadButton)downloadBtn.Subviews.First(x => x is DownloadButton);

                                button.Image = ImageResources.RibbonDownloadSmall;
                                button.AttachedLog = connectionLog;
                                button.HasRemoteRecording = hasRemoteRecording;

                                // Table cells are reused by MakeView, so the handler is detached
                                // before it is attached again. Without that, a reused button would
                                // run the download once per attachment.
                                button.Activated -= DownloadButton_Activated;
                                button.Activated += DownloadButton_Activated;

                                return downloadBtn;
                            }
                        }

                        // HasRecording true shows the success icon, while false or null gives the
                        // empty cell. An RDMS entry without viewing permission can still show the
                        // icon.
                        if (connectionLog.HasRecording.HasValue)
                        {
                            if (connectionLog.HasRecording.Value)
                            {
                                view = tableView.MakeView("LogsPassedColumn", this) as NSTableCellView;
                                view.ImageView.Image = ImageResources.StatusSuccessSmall;
                                return view;
                            }
                        }

                        view = tableView.MakeView("LogsEmptyColumn", this) as NSTableCellView;
                        return view;
                    }
                }
                return view;
            }

            /// <summary>
            /// Downloads the recording attached to the clicked button, asks for a save path, writes
            /// the bytes and opens the file.
            /// </summary>
            private void DownloadButton_Activated(object sender, EventArgs e)
            {
                var downloadButton = sender as DownloadButton;

                if (downloadButton == null)
                {
                    return;
                }

                // Buttons whose HasRemoteRecording is false do nothing.
                if (downloadButton.HasRemoteRecording)
                {
                    // If browsing from a non-rdms data source, don't support it for the moment
                    if (!(DataSourceManager.DataSource is RDMSConnectionDataSource ds))
                    {
                        return;
                    }

                    if (OfflineManager.IsOffline)
                    {
                        var msgBox = UIService.ShowErrorMessage(MsgResources.RecordingsCannotBeDownloadedWhileInOfflineMode);
                        return;
                    }

                    try
                    {
                        (byte[] downloadedFile, string filename) downloadInfo;

                        // The finally block hides the progress indicator even when
                        // DownloadRecording throws. The exception then reaches the outer catch.
                        try
                        {
                            UIService.ShowWaitProgress(MsgResources.DownloadingRecording);

                            // Value is read without a check, because buttons are wired only when
                            // hasRemoteRecording was true.
                            downloadInfo = ds.DownloadRecording(downloadButton.AttachedLog.RecordingID.Value);
                        }
                        finally
                        {
                            UIService.HideWaitProgress();
                        }

                        if (downloadInfo.downloadedFile == null)
                        {
                            UIService.ShowErrorMessage(MsgResources.RecordingFileNotFound);
                            return;
                        }

                        string pathToSave = string.Empty;

                        // pathToSave changes only when the callback receives a non-empty path. If
                        // it stays empty, nothing is written or opened.
                        DialogHelper.ShowSavePanel(new[] { downloadInfo.filename }, pathToSave, false, true, path =>
                        {
                            if (path != null && path.Length > 0)
                            {
                                pathToSave = path;
                            }
                        });

                        if (!string.IsNullOrEmpty(pathToSave))
                        {
                            if (downloadInfo.downloadedFile == null)
                            {
                                var msgBox = UIService.ShowErrorMessage(MsgResources.RecordingFileNotFound);
                                return;
                            }

                            System.IO.File.WriteAllBytes(pathToSave, downloadInfo.downloadedFile);

                            // A file name equal to TrpExtension opens in the TRP player. Any other
                            // file is started with Process.Start on the saved path.
                            if (downloadInfo.filename == TrpExtension)
                            {
                                ActionService.ShowTrpPlayer(pathToSave);
                            }
                            else
                            {
                                Process.Start(pathToSave);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Failures while downloading, writing the file or launching it are logged
                        // and shown to the user.
                        LogManager.LogSilentError(exception);
                        UIService.ShowErrorMessage(exception.Message);
                    }
                }
            }


        }

        /// <summary>
        /// Registered so the "DownloadButton" cell in the nib can create it. It carries the log and
        /// the remote flag from GetViewForItem to the Activated handler.
        /// </summary>
        [Register("DownloadButton")]
        private class DownloadButton : NSButton
        {
            public DownloadButton(IntPtr handle) : base(handle)
            {
            }

            public DownloadButton(NSCoder coder) : base(coder)
            {
            }

            public ConnectionLogEntity AttachedLog { get; set; }

            public bool HasRemoteRecording { get; set; }
        }

    }
}
