/*
 * Shows event log entries fetched from a remote host for one connection, with local filtering and
 * KVO-bound properties for the Cocoa UI. The constructor wires a BackgroundWorker, copies the
 * connection and credentials in Initialize, then calls RefreshData. RefreshData starts the worker,
 * which runs the RemoteEventGetList command using the selected log, type and date range and stores
 * the raw array in filteredEventsGrid. On completion, ApplySearch narrows that array by
 * SourceName, and the result becomes eventModels, which is bound to acEvents. Changing the search
 * text or case sensitivity re-filters the stored array without a new fetch, and two 250 ms timers
 * debounce the search and control-state updates.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Security;
    using System.Timers;
    using AppKit;
    using Client;
    using Client.Scaffolds;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.Utils;
    using Foundation;

    [Register("EmbeddedRemoteEventsViewController")]
    public partial class EmbeddedRemoteEventsViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// Runs the remote query off the UI thread. Other code checks IsBusy before re-filtering
        /// locally, so a running fetch that is about to replace filteredEventsGrid is never
        /// filtered at the same time.
        /// </summary>
        private readonly BackgroundWorker backgroundWorkerLoadData = new BackgroundWorker();
        /// <summary>
        /// Debounce timer for SetControlStates: DelayedSetControlStates restarts it, and its
        /// handler stops it, so it fires once 250 ms after the last request. Its Elapsed handler is
        /// attached in AwakeFromNib.
        /// </summary>
        private readonly Timer timerTimeChanged = new Timer(250d);
        /// <summary>
        /// Debounce timer for the search box: each change to searchValue restarts it, so filtering
        /// runs once, 250 ms after the last keystroke.
        /// </summary>
        private readonly Timer timerChanged = new Timer(250d);
        private bool _autoRefresh = true;
        private NSArray availableEventLogsField;
        private NSArray availableEventTypesField;
        private NSArray availableTimeRangesField;
        private bool canCloseConnectionField;
        private bool caseSensitiveField;
        private string connectionName;
        /// <summary>
        /// Backing array for the models that the acEvents array controller displays.
        /// </summary>
        private RemoteEventModel[] eventModelsField;
        private string eventsCountField;
        /// <summary>
        /// Full result of the last successful remote query, before the search text is applied.
        /// ApplySearch derives the visible subset from it, and SetDisplayStats counts it.
        /// </summary>
        private RemoteEvent[] filteredEventsGrid;
        private string host;
        private bool isSilent;
        private string lastUpdatedTimeField;
        private bool loadingModelsField;
        /// <summary>
        /// Start and end of the date range sent as StartDateTime and EndDateTime in the query
        /// filter.
        /// </summary>
        private DateTime remoteEventDateFromSelected;
        private DateTime remoteEventDateToSelected;
        /// <summary>
        /// The initial log, type and date filter come from the saved options. The binding setters
        /// also fall back to these options when they receive a null or undefined value.
        /// </summary>
        private RemoteEventLog remoteEventLog = OptionManager.Options.RemoteEventLog;
        private RemoteEventType remoteEventType = OptionManager.Options.RemoteEventType;
        private DateFilter remoteEventDateFilter = OptionManager.Options.RemoteEventDateFilter;
        private string searchValueField;
        private NSIndexSet selectedEventIndexesField;
        private bool supportOpenField;
        private string visiblesCountField;

        /// <summary>
        /// Used when the native side creates the managed wrapper. It does no setup: no worker
        /// handlers, no connection, no refresh.
        /// </summary>
        public EmbeddedRemoteEventsViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Order matters here: the worker handlers must be attached before RefreshData starts the
        /// worker. Initialize prepares the connection copy and its credentials before RefreshData
        /// reads them.
        /// </summary>
        public EmbeddedRemoteEventsViewController(Connection connection) : base("EmbeddedRemoteEventsViewController")
        {
            this.Connection = connection;
            this.backgroundWorkerLoadData.WorkerSupportsCancellation = true;
            this.backgroundWorkerLoadData.DoWork += this.BackgroundWorkerLoadData_DoWork;
            this.backgroundWorkerLoadData.RunWorkerCompleted += this.BackgroundWorkerLoadData_RunWorkerCompleted;
            this.Initialize(connection, connection.NameExpanded, connection.Host, false);
            this.RefreshData();
        }

        [Outlet]
        private Client.Controls.ActionBar abActions { get; set; }
        [Outlet]
        private NSArrayController acEvents { get; set; }
        [Outlet]
        private NSSplitView svSplitView { get; set; }
        [Outlet]
        private NSTableView tvEvents { get; set; }
        [Outlet]
        private NSMenu tvEventsMenu { get; set; }

        /// <summary>
        /// Toggles the flag through the exported property, so the search is reapplied and bound
        /// views are notified.
        /// </summary>
        [Action("mnuCaseSensitiveClick:")]
        private void MnuCaseSensitiveClick(NSObject sender)
        {
            this.caseSensitive = !this.caseSensitive;
        }
        
        /// <summary>
        /// Disposes each outlet that is still set and nulls it, so the native views are not
        /// referenced after release.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (abActions != null)
            {
                abActions.Dispose();
                abActions = null;
            }

            if (acEvents != null)
            {
                acEvents.Dispose();
                acEvents = null;
            }

            if (svSplitView != null)
            {
                svSplitView.Dispose();
                svSplitView = null;
            }

            if (tvEvents != null)
            {
                tvEvents.Dispose();
                tvEvents = null;
            }

            if (tvEventsMenu != null)
            {
                tvEventsMenu.Dispose();
                tvEventsMenu = null;
            }
        }
        
        public bool IsSilent
        {
            get { return this.isSilent; }
            set { this.isSilent = value; }
        }

        /// <summary>
        /// Casts the base view to the concrete view type loaded from the nib.
        /// </summary>
        public EmbeddedRemoteEventsView View
        {
            get
            {
                return (EmbeddedRemoteEventsView)(object)base.View;
            }
        }

        protected string Domain { get; set; }

        protected SecureString Password { get; set; }

        protected string UserName { get; set; }

        /// <summary>
        /// Every exported property below calls WillChangeValue and DidChangeValue around its
        /// change, so Cocoa bindings that observe the key update.
        /// </summary>
        [Export("autoRefresh")]
        private bool autoRefresh
        {
            get
            {
                return this._autoRefresh;
            }
            set
            {
                this.WillChangeValue("autoRefresh");
                this._autoRefresh = value;
                this.DidChangeValue("autoRefresh");
            }
        }

        /// <summary>
        /// Built on first access and cached, so the popup bound to it receives the same array on
        /// every read. The two properties below work the same way.
        /// </summary>
        [Export("availableEventLogs")]
        private NSArray availableEventLogs
        {
            get
            {
                if (this.availableEventLogsField == null)
                {
                    this.availableEventLogsField = UIHelper.GetEnumValues<RemoteEventLog>();
                }
                return this.availableEventLogsField;
            }
        }

        [Export("availableEventTypes")]
        private NSArray availableEventTypes
        {
            get
            {
                if (this.availableEventTypesField == null)
                {
                    this.availableEventTypesField = UIHelper.GetEnumValues<RemoteEventType>();
                }
                return this.availableEventTypesField;
            }
        }

        [Export("availableTimeRanges")]
        private NSArray availableTimeRanges
        {
            get
            {
                if (this.availableTimeRangesField == null)
                {
                    this.availableTimeRangesField = UIHelper.GetEnumValues<DateFilter>();
                }
                return this.availableTimeRangesField;
            }
        }

        [Export("canCloseConnection")]
        private bool canCloseConnection
        {
            get
            {
                return this.canCloseConnectionField;
            }
            set
            {
                this.WillChangeValue("canCloseConnection");
                this.canCloseConnectionField = value;
                this.DidChangeValue("canCloseConnection");
            }
        }

        /// <summary>
        /// Re-filters at once unless a fetch is running. In that case the completion handler
        /// applies the search afterwards and picks up the new flag.
        /// </summary>
        [Export("caseSensitive")]
        private bool caseSensitive
        {
            get
            {
                return this.caseSensitiveField;
            }
            set
            {
                this.WillChangeValue("caseSensitive");
                this.caseSensitiveField = value;
                if (!this.backgroundWorkerLoadData.IsBusy)
                {
                    this.LoadDataInControls(this.ApplySearch());
                }
                this.DidChangeValue("caseSensitive");
            }
        }

        /// <summary>
        /// Write-only binding target. The selected log is only read when a query is built, so a
        /// change shows after the next refresh.
        /// </summary>
        [Export("eventLog")]
        private EnumValueModel eventLog
        {
            set
            {
                this.WillChangeValue("eventLog");
                if (value == null || !Enum.IsDefined(typeof(RemoteEventLog), value.Value))
                {
                    this.remoteEventLog = OptionManager.Options.RemoteEventLog;
                }
                else
                {
                    this.remoteEventLog = (RemoteEventLog)value.Value;
                }
                this.DidChangeValue("eventLog");
            }
        }

        [Export("eventModels")]
        private RemoteEventModel[] eventModels 
        {
            get 
            {
                return this.eventModelsField;
            }
            set 
            {
                this.WillChangeValue("eventModels");
                this.eventModelsField = value;
                this.DidChangeValue("eventModels");
            }
        }

        /// <summary>
        /// Same rules as eventLog, applied to the event type used in the next query.
        /// </summary>
        [Export("eventType")]
        private EnumValueModel eventType
        {
            set
            {
                this.WillChangeValue("eventType");
                if (value == null || !Enum.IsDefined(typeof(RemoteEventType), value.Value))
                {
                    this.remoteEventType = OptionManager.Options.RemoteEventType;
                }
                else
                {
                    this.remoteEventType = (RemoteEventType)value.Value;
                }
                this.DidChangeValue("eventType");
            }
        }

        [Export("eventsCount")]
        private string eventsCount
        {
            get
            {
                return this.eventsCountField;
            }
            set
            {
                this.WillChangeValue("eventsCount");
                this.eventsCountField = value;
                this.DidChangeValue("eventsCount");
            }
        }

        /// <summary>
        /// Derived from the date filter. The timeRange setter raises its change notifications,
        /// because nothing else notifies for it.
        /// </summary>
        [Export("isCustomTimeRange")]
        private bool isCustomTimeRange
        {
            get
            {
                return this.remoteEventDateFilter == DateFilter.Custom;
            }
        }

        [Export("lastUpdatedTime")]
        private string lastUpdatedTime
        {
            get
            {
                return this.lastUpdatedTimeField;
            }
            set
            {
                this.WillChangeValue("lastUpdatedTime");
                this.lastUpdatedTimeField = value;
                this.DidChangeValue("lastUpdatedTime");
            }
        }

        /// <summary>
        /// True from the moment the worker starts until a completion that was not cancelled. It is
        /// bound, through a negating transformer, to the refresh button's hidden state, and
        /// ValidateMenuItem reads it.
        /// </summary>
        [Export("loadingEvents")]
        private bool loadingEvents
        {
            get
            {
                return this.loadingModelsField;
            }
            set
            {
                this.WillChangeValue("loadingEvents");
                this.loadingModelsField = value;
                this.DidChangeValue("loadingEvents");
            }
        }

        /// <summary>
        /// Restarting the timer instead of filtering here means typing "error" quickly triggers one
        /// filter pass, not five.
        /// </summary>
        [Export("searchValue")]
        private string searchValue
        {
            get
            {
                return this.searchValueField;
            }
            set
            {
                this.WillChangeValue("searchValue");
                this.searchValueField = value;
                this.timerChanged.Stop();
                this.timerChanged.Start();
                this.DidChangeValue("searchValue");
            }
        }

        /// <summary>
        /// Each selection change recomputes the control states.
        /// </summary>
        [Export("selectedEventIndexes")]
        private NSIndexSet selectedEventIndexes
        {
            get
            {
                return this.selectedEventIndexesField;
            }
            set
            {
                this.WillChangeValue("selectedEventIndexes");
                this.selectedEventIndexesField = value;
                this.SetControlStates(false);
                this.DidChangeValue("selectedEventIndexes");
            }
        }

        [Export("supportOpen")]
        private bool supportOpen
        {
            get
            {
                return this.supportOpenField;
            }
            set
            {
                this.WillChangeValue("supportOpen");
                this.supportOpenField = value;
                this.DidChangeValue("supportOpen");
            }
        }

        /// <summary>
        /// Besides storing the filter, this calls SetupDateFilter. It brackets the
        /// isCustomTimeRange notifications around the change, so bindings on that derived key
        /// update along with timeRange.
        /// </summary>
        [Export("timeRange")]
        private EnumValueModel timeRange
        {
            set
            {
                this.WillChangeValue("timeRange");
                this.WillChangeValue("isCustomTimeRange");
                if (value == null || !Enum.IsDefined(typeof(DateFilter), value.Value))
                {
                    this.remoteEventDateFilter = OptionManager.Options.RemoteEventDateFilter;
                }
                else
                {
                    this.remoteEventDateFilter = (DateFilter)value.Value;
                }
                this.SetupDateFilter();
                this.DidChangeValue("isCustomTimeRange");
                this.DidChangeValue("timeRange");
            }
        }

        [Export("visiblesCount")]
        private string visiblesCount
        {
            get
            {
                return this.visiblesCountField;
            }
            set
            {
                this.WillChangeValue("visiblesCount");
                this.visiblesCountField = value;
                this.DidChangeValue("visiblesCount");
            }
        }

        /// <summary>
        /// Builds the action bar. The hidden state of each button is bound to an exported property:
        /// Open to supportOpen, Close to canCloseConnection, and Refresh to the negation of
        /// loadingEvents.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            this.abActions.TranslatesAutoresizingMaskIntoConstraints = false;

            this.abActions.AddActionButton(this.OpenTool, Resources.ConnectTemplate, UIResources.mnuOpenConnection).Bind(new NSString("hidden"), this, "supportOpen", ObjectHelper.NSDictionaryEmpty);
            this.abActions.AddActionButton(this.CloseTool, Resources.DisconnectTemplate, UIResources.mnuClose).Bind(new NSString("hidden"), this, "canCloseConnection", ObjectHelper.NSDictionaryEmpty);
            this.abActions.AddActionButton(this.Refresh, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh).Bind(new NSString("hidden"), this, "loadingEvents", Foundation.NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            this.svSplitView.Delegate = new SplitViewDelegate();

            // The saved divider position is a fraction of the split view height, and -1 means
            // nothing was saved. For example, 0.4 with a 500-point-high view places the divider at
            // 200.
            if (OptionManager.OptionExtension.EmbeddedRemoteEventsViewHorizontalSplitterPosition != -1)
            {
                this.svSplitView.SetPositionOfDivider(OptionManager.OptionExtension.EmbeddedRemoteEventsViewHorizontalSplitterPosition * this.svSplitView.Frame.Height, 0);
            }

            TableViewExportHelper.AddTableViewExportMenus(this.tvEventsMenu, this.tvEvents);

            // The timer handlers are attached here, after the outlets exist, because they touch
            // controls and bound properties.
            this.timerTimeChanged.Elapsed += this.OnTimedEvent;

            this.timerChanged.Elapsed += this.TimerChangedSearch;

            // The menu delegate refreshes control states when the context menu opens and again,
            // debounced, after it closes.
            this.tvEventsMenu.Delegate = new ContextualMenuDelegate(this);
        }

        /// <summary>
        /// Requests cancellation of a running fetch and saves the divider as a fraction. For
        /// example, a first pane 150 high in a 600-high view stores 0.25, which AwakeFromNib turns
        /// back into a position.
        /// </summary>
        public override void Disconnecting()
        {
            base.Disconnecting();

            if (this.backgroundWorkerLoadData.IsBusy)
            {
                this.backgroundWorkerLoadData.CancelAsync();
            }
            OptionManager.OptionExtension.EmbeddedRemoteEventsViewHorizontalSplitterPosition = (float)(this.svSplitView.Subviews[0].Frame.Height / this.svSplitView.Frame.Height);
        }

        /// <summary>
        /// Called after a fetch completes, with the searched subset. The empty check uses the full
        /// query result, not listEvents. When the query returned nothing, the grid stays cleared
        /// and no sort descriptor is set. Otherwise rows are sorted by Start, ascending.
        /// </summary>
        public void InitialLoadDataInControls(RemoteEvent[] listEvents)
        {
            if (listEvents == null)
            {
                return;
            }

            this.ClearEventGrids();

            if (this.filteredEventsGrid.Length == 0)
            {
                this.SetControlStates(false);
                return;
            }

            this.acEvents.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("Start", true) };
            var events = new List<RemoteEventModel>();
            listEvents.ForEach(evt =>
            {
                events.Add(new RemoteEventModel(evt));
            });
            this.eventModels = events.ToArray();
        }

        /// <summary>
        /// Stores a prepared copy of the connection, so changes made here do not reach the caller's
        /// object. When host or name is empty, each falls back to the other: host "" with name
        /// "Server1" gives host "Server1", and the title uses "Server1".
        /// </summary>
        public void Initialize(Connection connection, string connectionName, string host, bool enableServerTextBox = true)
        {
            //  Init all controls
            if (connection != null)
            {
                this.Connection = SessionToolManager.PrepareConnection(connection.Copy(), true);

                this.UserName = this.Connection.HostUserName;
                this.Domain = this.Connection.HostDomain;
                this.Password = this.Connection.HostPassword.ToSecureString();
            }
            else
            {
                this.Connection = null;
            }

            this.host = host;
            this.connectionName = connectionName;
            if (string.IsNullOrEmpty(this.host))
            {
                this.host = this.connectionName;
            }
            if (string.IsNullOrEmpty(this.connectionName))
            {
                this.connectionName = this.host;
            }

            this.Text = UIResources.FreEmbeddedRemoteEventsTitle + this.connectionName;
            this.ClearEventGrids();
            this.SetControlStates(false);
        }

        /// <summary>
        /// Used for local re-filtering. Unlike InitialLoadDataInControls, it has no empty-result
        /// shortcut, and it updates the counts because the visible number changes.
        /// </summary>
        public void LoadDataInControls(RemoteEvent[] listEvents)
        {
            this.ClearEventGrids();
            var events = new List<RemoteEventModel>();
            listEvents.ForEach(evt =>
            {
                events.Add(new RemoteEventModel(evt));
            });
            this.eventModels = events.ToArray();

            this.SetDisplayStats();
            this.SetControlStates(false);
        }

        /// <summary>
        /// Prepared tool credentials, when present, replace those taken in Initialize. The
        /// last-updated time is stamped when the fetch starts, not when it finishes.
        /// </summary>
        public void RefreshData(bool async = true)
        {
            this.Connection = SessionToolManager.PrepareConnection(this.Connection, true);

            if (!string.IsNullOrEmpty(this.Connection.Tools.PreparedUserName))
            {
                this.UserName = this.Connection.Tools.PreparedUserName;
                this.Domain = this.Connection.Tools.PreparedDomain;
                this.Password = this.Connection.Tools.PreparedPassword.ToSecureString();
            }

            this.StartLoadingDataAsync();
            this.UpdateDate();
            this.SetControlStates(false);
        }

        /// <summary>
        /// Restarts the debounce timer, so a burst of calls leads to one SetControlStates, 250 ms
        /// later, on the UI thread.
        /// </summary>
        public void DelayedSetControlStates()
        {
            this.timerTimeChanged.Stop();
            this.timerTimeChanged.Start();
        }

        public override void SetControlStates()
        {
            this.SetControlStates(false);
        }

        /// <summary>
        /// Both values come from the current connection and feed the bindings on the Open and Close
        /// buttons.
        /// </summary>
        public void SetControlStates(bool ignoreClickedRow = false)
        {
            this.supportOpen = Kernel.ConnectionTypeService.SupportOpen(this.Connection.ConnectionType, this.Connection.ConnectionSubType);
            this.canCloseConnection = ConnectionManager.CanCloseConnection(this.Connection);
        }

        protected override void Initialize()
        {
            base.Initialize();

            this.SetupDateFilter();
        }

        /// <summary>
        /// Runs on the worker thread and reads the current selections to build the query. On an
        /// exception, filteredEventsGrid keeps its previous value. The error is logged, and a
        /// message naming the host is shown unless IsSilent is set.
        /// </summary>
        private void BackgroundWorkerLoadData_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var filter = new RemoteEventQueryFilter
                {
                    StartDateTime = this.remoteEventDateFromSelected,
                    EndDateTime = this.remoteEventDateToSelected,
                    LogFile = this.remoteEventLog,
                    EventType = this.remoteEventType
                };

                this.filteredEventsGrid = RemoteCommandManager.Execute<RemoteEvent[], RemoteEventQueryFilter>(this.Connection, RemoteCommands.RemoteEventGetList, this.GetConnectionContext(), filter);
            }
            catch (Exception ex)
            {
                var isSilent = LogManager.LogSilentError(ex, true);
                if (!this.IsSilent)
                {
                    UIManager.ShowMessage(string.Format(MsgResources.UnableToConnectToHostX, this.host) + "\n\n" + ex.Message);
                }
            }

            // The remote call itself is not interrupted. The cancel flag only marks the result, so
            // the completion handler skips updating the UI.
            if (this.backgroundWorkerLoadData.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// After a cancelled run nothing here executes. A null result, meaning no query has ever
        /// succeeded, leaves the grid unchanged apart from clearing the loading flag.
        /// </summary>
        private void BackgroundWorkerLoadData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled)
            {
                this.loadingEvents = false;
                if (this.filteredEventsGrid == null)
                {
                    return;
                }
                this.InitialLoadDataInControls(this.ApplySearch());
                this.SetDisplayStats();
                this.SetControlStates(false);
            }
        }
        
        /// <summary>
        /// Sets an empty array rather than null, so the bound controller and the Length read in
        /// SetDisplayStats always have an array.
        /// </summary>
        private void ClearEventGrids()
        {
            this.eventModels = new RemoteEventModel[0];
        }

        /// <summary>
        /// Builds the credentials for the remote command. The password is converted from its
        /// SecureString form back to a plain string here.
        /// </summary>
        private ConnectionContext GetConnectionContext()
        {
            return new ConnectionContext()
            {
                HostUsername = this.UserName,
                HostDomain = this.Domain,
                HostPassword = this.Password.FromSecureString(),
                Host = this.host
            };
        }
        
        /// <summary>
        /// BackgroundWorker.RunWorkerAsync throws InvalidOperationException if the worker is
        /// already busy.
        /// </summary>
        private void StartLoadingDataAsync()
        {
            this.loadingEvents = true;
            this.backgroundWorkerLoadData.RunWorkerAsync();
        }

        /// <summary>
        /// With 5 queried events of which 2 match the search, this shows "5 " plus the plural label
        /// and "2 " plus the visible label. A count of 1 uses the singular label.
        /// </summary>
        private void SetDisplayStats()
        {
            if (this.filteredEventsGrid == null)
            {
                this.eventsCount = 0.ToString() + " " + UIResources.lblEvents;
                this.visiblesCount = 0.ToString() + " " + UIResources.lblVisible;
            }
            else
            {
                this.eventsCount = this.filteredEventsGrid.Length.ToString() + " " + (this.filteredEventsGrid.Length > 1 ? UIResources.lblEvents : UIResources.lblEvent);
                this.visiblesCount = this.eventModels.Length + " " + UIResources.lblVisible;
            }
        }

        /// <summary>
        /// Formats the current local time with the application's time format.
        /// </summary>
        private void UpdateDate()
        {
            this.lastUpdatedTime = DateTime.Now.ToString(FormatManager.GetTimeFormat(true));
        }

        /// <summary>
        /// Matches the search text as a substring of SourceName only. Unless case-sensitive, both
        /// sides are lowercased, so "serv" matches "Service". A blank or whitespace-only search
        /// returns the stored array itself, and no query result returns an empty array.
        /// </summary>
        private RemoteEvent[] ApplySearch()
        {
            if (this.filteredEventsGrid == null)
            {
                return new RemoteEvent[0];
            }

            if (string.IsNullOrWhiteSpace(this.searchValue))
            {
                return this.filteredEventsGrid;
            }

            var result = new List<RemoteEvent>();
            foreach (var eventData in this.filteredEventsGrid)
            {
                var line = eventData.SourceName;
                var filter = this.searchValue;
                if (!caseSensitive)
                {
                    line = line.ToLower();
                    filter = filter.ToLower();
                }
                if (line.Contains(filter))
                {
                    result.Add(eventData);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Identifies the case-sensitive item by its title and sets its checkmark from the flag.
        /// Every item validated here is disabled while a fetch is running.
        /// </summary>
        [Export("validateMenuItem:")]
        private bool ValidateMenuItem(NSMenuItem sender)
        {
            if (sender.Title == UIResources.mnuCaseSensitive)
            {
                sender.State = this.caseSensitive ? NSCellStateValue.On : NSCellStateValue.Off;
            }
            return !this.loadingEvents;
        }

        /// <summary>
        /// Checks CanCloseConnection again at click time, since the state may have changed after
        /// the button's binding was last updated.
        /// </summary>
        private void CloseTool(object sender, EventArgs e)
        {
            if (ConnectionManager.CanCloseConnection(this.Connection))
            {
                ConnectionManager.CloseConnection(this.Connection);
            }
        }

        /// <summary>
        /// Brings an already open session to the front when possible, and otherwise opens a new
        /// one.
        /// </summary>
        private void OpenTool(object sender, EventArgs e)
        {
            if (ConnectionManager.CanFocusConnection(this.Connection))
            {
                ConnectionManager.FocusConnection(this.Connection);
            }
            else
            {
                ConnectionManager.OpenConnection(this.Connection);
            }
        }

        private void Refresh(object sender, EventArgs e)
        {
            this.RefreshData();
        }

        /// <summary>
        /// Each of these three helpers tests whether an enum item matches the current selection by
        /// comparing integer values.
        /// </summary>
        private bool CheckEventLogItemValue(EnumValueModel selectedRemoteEventLog)
        {
            return selectedRemoteEventLog.Value == (int)this.remoteEventLog;
        }

        private bool CheckEventTypeItemValue(EnumValueModel selectedRemoteEventType)
        {
            return selectedRemoteEventType.Value == (int)this.remoteEventType;
        }
        
        private bool CheckTimeRangeItemValue(EnumValueModel remoteEventDateFilter)
        {
            return remoteEventDateFilter.Value == (int)this.remoteEventDateFilter;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread and repeats by default.
        /// Stopping it makes it one-shot, and the update is marshalled to the UI thread.
        /// </summary>
        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            this.timerTimeChanged.Stop();
            Kernel.UIService.Invoke(() =>
            {
                this.SetControlStates(false);
            });
        }

        /// <summary>
        /// Skips filtering while a fetch runs, because the completion handler applies the current
        /// search to the new result.
        /// </summary>
        private void TimerChangedSearch(object source, ElapsedEventArgs e)
        {
            this.timerChanged.Stop();

            if (!this.backgroundWorkerLoadData.IsBusy)
            {
                Kernel.UIService.Invoke(() =>
                {
                    this.LoadDataInControls(this.ApplySearch());
                });
            }
        }

        /// <summary>
        /// Holds the controller, so menu events can refresh its control states.
        /// </summary>
        private class ContextualMenuDelegate : NSMenuDelegate
        {
            private readonly EmbeddedRemoteEventsViewController handle;

            public ContextualMenuDelegate(EmbeddedRemoteEventsViewController handle)
            {
                this.handle = handle;
            }

            public override void MenuDidClose(NSMenu menu)
            {
                this.handle.DelayedSetControlStates();
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            public override void MenuWillOpen(NSMenu menu)
            {
                this.handle.SetControlStates();
            }
        }

        /// <summary>
        /// Returning true lets every pane resize when the split view changes size.
        /// </summary>
        private class SplitViewDelegate : NSSplitViewDelegate
        {
            public SplitViewDelegate()
            {
            }

            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                return true;
            }
        }
    }
}
