/*
 * Shows connection log entries from a data source in a sortable, filterable GTK grid inside an
 * embedded view. The constructor wires the Builder widgets, installs sort functions and calls
 * LoadOptions. Connect, OnSearch, OnRefresh and OnFlagAsClosed all go through RefreshData, which
 * builds a LogFilter from the filter controls, queries ConnectionManager.DataSource, narrows the
 * result by access rights and the user-specific checkbox, and refills storeLogs. Each row keeps
 * its ConnectionLogEntity in the last column, and the selection, sort functions and context-menu
 * handlers read it back from there. When currentDataSourceID differs from originalDataSourceID,
 * the view goes insensitive and search, row activation and right-click do nothing.
 */
namespace Client.Views.Embedded
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Gtk;

    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.DataSources;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.Utils;

    using Client.Controls;
    using Client.Helpers;
    using Client.Resources;

    using UI = Gtk;

    public partial class EmbeddedSharedConnectionLogsView : BaseEmbeddedView
    {
        #region Constant

        /// <summary>
        /// Column indexes of the filter combo stores, with text in 0 and the enum value in 1.
        /// DateFilter and RefreshData read index 1 as a literal, not through these names.
        /// </summary>
        private const int COMBO_BOX_STRING = 0;
        private const int COMBO_BOX_ENUM = 1;

        /// <summary>
        /// Column indexes of storeLogs. They must stay in step with the argument order of
        /// AppendValues in RefreshData, or rows land in the wrong columns.
        /// </summary>
        private const int LOGS_TV_FOLDER = 0;
        private const int LOGS_TV_CONNECTION = 1;
        private const int LOGS_TV_VAULT = 2;
        private const int LOGS_TV_MESSAGE = 3;
        private const int LOGS_TV_ON_OPEN_COMMENT = 4;
        private const int LOGS_TV_ON_CLOSE_COMMENT = 5;
        /// <summary>
        /// LOG_DATE, END_DATETIME, ACTIVE_TIME and DURATION hold display text, so the constructor
        /// gives each a sort function that compares the entity's values rather than the strings.
        /// </summary>
        private const int LOGS_TV_LOG_DATE = 6;
        private const int LOGS_TV_END_DATETIME = 7;
        private const int LOGS_TV_ACTIVE_TIME = 8;
        private const int LOGS_TV_DURATION = 9;
        private const int LOGS_TV_MACHINE_USER = 10;
        private const int LOGS_TV_USER = 11;
        private const int LOGS_TV_CONNECTION_USER = 12;
        private const int LOGS_TV_TICKET_NUMBER = 13;
        private const int LOGS_TV_MACHINE = 14;
        private const int LOGS_TV_CONNECTION_TYPE = 15;
        private const int LOGS_TV_CONNECTION_LOG_ID = 16;
        /// <summary>
        /// The last column holds the ConnectionLogEntity object itself. CurrentConnectionLog,
        /// ConnectionLogs, the sort functions and the menu handlers all read it.
        /// </summary>
        private const int LOGS_TV_VALUE = 17;

        #endregion

        #region Variables

        /// <summary>
        /// These fields are filled by builder.Autoconnect in the constructor and are null until
        /// that call has run.
        /// </summary>
        [UI.Builder.Object] readonly UI.ComboBox cbDateFilter;
        [UI.Builder.Object] readonly UI.ListStore storeDateFilter;
        [UI.Builder.Object] readonly UI.Button butDateMin;
        [UI.Builder.Object] readonly UI.Button butDateMax;
        [UI.Builder.Object] readonly UI.ComboBox cbUsername;
        [UI.Builder.Object] readonly UI.ListStore storeUsername;
        [UI.Builder.Object] readonly UI.ComboBox cbMessage;
        [UI.Builder.Object] readonly UI.ListStore storeMessage;
        [UI.Builder.Object] readonly UI.ComboBox cbMachineName;
        [UI.Builder.Object] readonly UI.ListStore storeMachineName;
        [UI.Builder.Object] readonly UI.ComboBox cbFolder;
        [UI.Builder.Object] readonly UI.ListStore storeFolder;
        [UI.Builder.Object] readonly UI.ComboBox cbOnOpenComment;
        [UI.Builder.Object] readonly UI.ListStore storeOnOpenComment;
        [UI.Builder.Object] readonly UI.ComboBox cbOnCloseComment;
        [UI.Builder.Object] readonly UI.ListStore storeOnCloseComment;
        [UI.Builder.Object] readonly UI.Label lblTicketNumber;
        [UI.Builder.Object] readonly UI.Entry txtTicketNumber;
        [UI.Builder.Object] readonly UI.ComboBox cbDateKind;
        [UI.Builder.Object] readonly UI.ListStore storeDateKind;
        [UI.Builder.Object] readonly UI.CheckButton chkShowUserSpecificSettingsLogs;
        [UI.Builder.Object] readonly UI.CheckButton chkAllRepositories;
        [UI.Builder.Object] readonly UI.Label lblNbLogs;
        [UI.Builder.Object] readonly UI.Button butSearch;
        [UI.Builder.Object] readonly UI.TreeView tvLogs;
        /// <summary>
        /// sortLogs wraps storeLogs and is what tvLogs displays, so an iterator from one model must
        /// be converted before it is used on the other.
        /// </summary>
        [UI.Builder.Object] readonly UI.TreeModelSort sortLogs;
        [UI.Builder.Object] readonly UI.ListStore storeLogs;
        [UI.Builder.Object] readonly UI.SizeGroup sgDate;

        /// <summary>
        /// One popover and calendar serve both date buttons. RelativeTo records which button opened
        /// it.
        /// </summary>
        [UI.Builder.Object] readonly UI.Popover popOverDateSelection;
        [UI.Builder.Object] readonly UI.Calendar calDateSelection;

		[UI.Builder.Object] readonly Menu menuRightClick;
		[UI.Builder.Object] readonly MenuItem mnuFocusConnection;
		[UI.Builder.Object] readonly MenuItem mnuViewLogEntry;
		[UI.Builder.Object] readonly MenuItem mnuViewLogOpenPrompt;
		[UI.Builder.Object] readonly MenuItem mnuViewLogClosePrompt;
		[UI.Builder.Object] readonly MenuItem mnuEditLogEntryComment;
		[UI.Builder.Object] readonly MenuItem mnuEditLogOpenPrompt;
		[UI.Builder.Object] readonly MenuItem mnuEditLogClosePrompt;
		[UI.Builder.Object] readonly MenuItem mnuFlagAsClosed;
		[UI.Builder.Object] readonly MenuItem mnuRefresh;

        /// <summary>
        /// originalDataSourceID is fixed at construction, while currentDataSourceID can change
        /// through the public property. Any mismatch disables the view and its handlers.
        /// </summary>
        private readonly string originalDataSourceID;
        private string currentDataSourceID;
        /// <summary>
        /// These are the Custom date range bounds, which StartDate and EndDate pass to
        /// ConnectionBusinessHelper. OnDateChange sets them for preset filters and OnDaySelected
        /// sets them for picks. They stay at the DateTime default until one of those runs.
        /// </summary>
        private DateTime endDateTime;
        private DateTime startDateTime;

        #endregion

        /// <summary>
        /// Creates a fresh Builder so the private constructor can hand its root widget to the base
        /// class before wiring fields.
        /// </summary>
        public EmbeddedSharedConnectionLogsView(string dataSourceID) : this(dataSourceID, BuilderHelper.CreateBuilder())
        {

        }

        private EmbeddedSharedConnectionLogsView(string dataSourceID, Builder builder) : base(builder.GetRawOwnedObject("EmbeddedSharedConnectionLogsView"))
        {
            // Autoconnect must come first, because every step below touches Builder-bound fields.
            builder.Autoconnect(this);
            this.Translate();
            this.menuRightClick.Translate();

            // Engine comes from the data source named by dataSourceID, while RefreshData queries
            // ConnectionManager.DataSource.
            var dataSource = DataSourceManager.FindDataSource(dataSourceID);

            Engine = dataSource.Engine;

            TreeViewExportHelper.AddTreeViewExportMenus(menuRightClick, tvLogs);

            // originalDataSourceID is assigned before the CurrentDataSourceID setter runs, since
            // that setter calls SetControlStates, which compares the two.
            originalDataSourceID = dataSourceID;
            CurrentDataSourceID = dataSourceID;

            // Rows without an entity compare as -1, so they sort before any real duration. For
            // example, durations 30 and none, sorted ascending, put the empty row first.
            sortLogs.SetSortFunc(LOGS_TV_DURATION, (model, iter1, iter2) =>
            {
                ConnectionLogEntity value1 = model.GetValue(iter1, LOGS_TV_VALUE) as ConnectionLogEntity;
                ConnectionLogEntity value2 = model.GetValue(iter2, LOGS_TV_VALUE) as ConnectionLogEntity;
                return (value1?.Duration ?? -1).CompareTo(value2?.Duration ?? -1);
            });

            sortLogs.SetSortFunc(LOGS_TV_ACTIVE_TIME, (model, iter1, iter2) =>
            {
                ConnectionLogEntity value1 = model.GetValue(iter1, LOGS_TV_VALUE) as ConnectionLogEntity;
                ConnectionLogEntity value2 = model.GetValue(iter2, LOGS_TV_VALUE) as ConnectionLogEntity;
                return (value1?.ActiveTime ?? -1).CompareTo(value2?.ActiveTime ?? -1);
            });

            // A missing entity or date compares as DateTime.MinValue, so such rows sort before all
            // dated rows when ascending.
            sortLogs.SetSortFunc(LOGS_TV_LOG_DATE, (model, iter1, iter2) =>
            {
                ConnectionLogEntity value1 = model.GetValue(iter1, LOGS_TV_VALUE) as ConnectionLogEntity;
                ConnectionLogEntity value2 = model.GetValue(iter2, LOGS_TV_VALUE) as ConnectionLogEntity;
                return (value1?.CreationDate ?? DateTime.MinValue).CompareTo(value2?.CreationDate ?? DateTime.MinValue);
            });

            sortLogs.SetSortFunc(LOGS_TV_END_DATETIME, (model, iter1, iter2) =>
            {
                ConnectionLogEntity value1 = model.GetValue(iter1, LOGS_TV_VALUE) as ConnectionLogEntity;
                ConnectionLogEntity value2 = model.GetValue(iter2, LOGS_TV_VALUE) as ConnectionLogEntity;
                return (value1?.EndDateTime ?? DateTime.MinValue).CompareTo(value2?.EndDateTime ?? DateTime.MinValue);
            });

            // The default order is oldest creation date first. The count label reads 0 until data
            // is loaded.
            sortLogs.SetSortColumnId(LOGS_TV_LOG_DATE, SortType.Ascending);
            UpdateCount(0);
            LoadOptions();
        }

        /// <summary>
        /// Returns null when no row is selected. The iterator comes from tvLogs.Model, the sort
        /// model, so it is read there without conversion.
        /// </summary>
        private ConnectionLogEntity CurrentConnectionLog
        {
            get
            {
                if (!this.tvLogs.Selection.GetSelected(out TreeIter treeIter))
                {
                    return null;
                }

                return (ConnectionLogEntity)this.tvLogs.Model.GetValue(treeIter, LOGS_TV_VALUE);
            }
        }

        /// <summary>
        /// Setting this re-evaluates the control states, which disables the whole view when the
        /// value no longer matches originalDataSourceID.
        /// </summary>
        public string CurrentDataSourceID
        {
            get { return currentDataSourceID; }
            set
            {
                currentDataSourceID = value;
                SetControlStates();
            }
        }

        /// <summary>
        /// Walks storeLogs in insertion order, not display order, and skips rows whose last column
        /// is not an entity. Returning false from the callback continues the walk.
        /// </summary>
        private ConnectionLogEntity[] ConnectionLogs
        {
            get
            {
                var logsList = new List<ConnectionLogEntity>();

                this.storeLogs.Foreach((model, path, iter) =>
                {
                    ConnectionLogEntity log = model.GetValue(iter, LOGS_TV_VALUE) as ConnectionLogEntity;

                    if (log != null)
                    {
                        logsList.Add(log);
                    }

                    return false;
                });

                return logsList.ToArray();
            }
        }

        /// <summary>
        /// Falls back to AllLogs when no combo entry is active. Otherwise it reads the enum stored
        /// in column 1 of the active row.
        /// </summary>
        private DateFilter DateFilter
        {
            get
            {
                if (!cbDateFilter.GetActiveIter(out TreeIter tree))
                {
                    return DateFilter.AllLogs;
                }

                return (DateFilter)this.storeDateFilter.GetValue(tree, 1);
            }
        }

        /// <summary>
        /// The chosen filter and the stored bound are mapped to a nullable date by
        /// ConnectionBusinessHelper. EndDate below does the same with endDateTime.
        /// </summary>
        private DateTime? StartDate
        {
            get
            {
                return ConnectionBusinessHelper.GetStartDate(DateFilter, startDateTime);
            }
        }

        private DateTime? EndDate
        {
            get
            {
                return ConnectionBusinessHelper.GetEndDate(DateFilter, endDateTime);
            }
        }

        /// <summary>
        /// This getter and the ones after it turn an empty entry into null, so the LogFilter field
        /// stays unset instead of matching an empty string.
        /// </summary>
        private string GroupName
        {
            get
            {
                if (!string.IsNullOrEmpty(this.cbFolder.Entry.Text))
                {
                    return this.cbFolder.Entry.Text;
                }

                return null;
            }
        }

        private string MachineName
        {
            get
            {
                if (!string.IsNullOrEmpty(this.cbMachineName.Entry.Text))
                {
                    return this.cbMachineName.Entry.Text;
                }

                return null;
            }
        }

        private string Message
        {
            get
            {
                if (!string.IsNullOrEmpty(this.cbMessage.Entry.Text))
                {
                    return this.cbMessage.Entry.Text;
                }

                return null;
            }
        }

        private string OnCloseComments
        {
            get
            {
                if (!string.IsNullOrEmpty(this.cbOnCloseComment.Entry.Text))
                {
                    return this.cbOnCloseComment.Entry.Text;
                }

                return null;
            }
        }

        private string OnOpenComments
        {
            get
            {
                if (!string.IsNullOrEmpty(this.cbOnOpenComment.Entry.Text))
                {
                    return this.cbOnOpenComment.Entry.Text;
                }

                return null;
            }
        }

        private string TicketNumber
        {
            get
            {
                if (!string.IsNullOrEmpty(this.txtTicketNumber.Text))
                {
                    return this.txtTicketNumber.Text;
                }

                return null;
            }
        }

        private string UserName
        {
            get
            {
                if (!string.IsNullOrEmpty(this.cbUsername.Entry.Text))
                {
                    return this.cbUsername.Entry.Text;
                }

                return null;
            }
        }

        /// <summary>
        /// Reloads the grid every time the view is connected, then reports success.
        /// </summary>
        public override bool Connect()
        {
            base.Connect();
            RefreshData();
            return true;
        }

        /// <summary>
        /// Besides the base focus handling, asks EmbeddedViewManager to focus the shared connection
        /// logs.
        /// </summary>
        public override void FocusContent()
        {
            base.FocusContent();
            EmbeddedViewManager.FocusSharedConnectionLogs();
        }


        #region Methods

        /// <summary>
        /// Rebuilds the grid from a new query. The previous selection is restored by ConnectionID,
        /// and the count label and control states are updated at the end.
        /// </summary>
        private void RefreshData()
        {
            // With chkAllRepositories off, the query is limited to the current repository ID; with
            // it on, an empty string is passed. All four date fields start null and only the
            // chosen date kind fills any of them.
            LogFilter filter = new LogFilter
            {
                MachineName = MachineName,
                UserName = UserName,
                GroupName = GroupName,
                Message = Message,
                Prompt = OnOpenComments,
                ClosePrompt = OnCloseComments,
                TicketNumber = TicketNumber,
                RepositoryID = !this.chkAllRepositories.Active ? RepositoryManager.RepositoryID : string.Empty,
                StartDate = null,
                EndDate = null,
                StartDateUTC = null,
                EndDateUTC = null,
            };

            // With no date kind selected, the method returns before querying, so the grid, count
            // and control states are left as they were.
            if (!this.cbDateKind.GetActiveIter(out TreeIter treeIter))
            {
                return;
            }

            // DateTime fills the local bounds. UTC converts the local bounds and stores them in
            // the UTC fields. UTCDatetime puts the same values into the UTC fields unconverted.
            // All leaves every date null.
            ConnectionLogGridDateKind kind = (ConnectionLogGridDateKind)this.storeDateKind.GetValue(treeIter, 1);
            switch (kind)
            {
                case ConnectionLogGridDateKind.DateTime:
                {
                    filter.StartDate = this.StartDate;
                    filter.EndDate = this.EndDate;
                    break;
                }

                case ConnectionLogGridDateKind.UTC:
                {
                    filter.StartDateUTC = this.StartDate.ConvertLocalTimeToUtc();
                    filter.EndDateUTC = this.EndDate.ConvertLocalTimeToUtc();
                    break;
                }

                case ConnectionLogGridDateKind.UTCDatetime:
                {
                    filter.StartDateUTC = this.StartDate;
                    filter.EndDateUTC = this.EndDate;
                    break;
                }

                case ConnectionLogGridDateKind.All:
                {
                    break;
                }
            }

            var source = ConnectionManager.DataSource;
            var logs = source.Log.GetLog(filter);

            using (DebugStopwatchManager.Create("GetLog", true, ProfilerLevel.TRACE))
            {
                logs = source.Log.GetLog(filter);
            }

            // Non-administrators without the ViewLogs right keep only entries whose connection the
            // engine can find. A null ConnectionID turns into an empty string here and is dropped.
            using (DebugStopwatchManager.Create("HasAccess", true, ProfilerLevel.TRACE))
            {
                if (!Engine.Context.IsAdministrator && !source.Engine.Role.HasAccess(SecurityRoleDataSourceRight.ViewLogs))
                {
                    logs = logs.Where(dataRow =>
                    {
                        string c = dataRow.ConnectionID.ToString();
                        if (string.IsNullOrEmpty(c))
                        {
                            return false;
                        }

                        var dbConn = source.Engine.FindConnection(c);
                        return dbConn != null;
                    }).ToArray();
                }
            }

            using (DebugStopwatchManager.Create("FilterUserSpecificSettings", true, ProfilerLevel.TRACE))
            {
                // While the checkbox is off, entries with MessageType 133 or 134 are removed from
                // the result.
                if (logs.Length > 0 && !this.chkShowUserSpecificSettingsLogs.Active)
                {
                    logs = logs.Where(c => c.MessageType != 133 && c.MessageType != 134).ToArray();
                }
            }

            // The selection is read before storeLogs is cleared, because clearing the store loses
            // it.
            ConnectionLogEntity currLog = CurrentConnectionLog;

            using (DebugStopwatchManager.Create("LoadConnectionLogList", true, ProfilerLevel.TRACE))
            {
                if (logs != null)
                {
                    this.storeLogs.Clear();
                    foreach (ConnectionLogEntity log in logs)
                    {
                        // Entries without a ConnectionID get no row. The final count applies the
                        // same test, so the label matches the number of rows.
                        if (!log.ConnectionID.HasValue)
                        {
                            continue;
                        }

                        var iter = this.storeLogs.AppendValues(
                                        log.GroupName,
                                        log.ConnectionName,
                                        log.GetVaultName(),
                                        log.Message,
                                        log.Prompt,
                                        log.ClosePrompt,
                                        FormatManager.FormatDateTime(log.CreationDate),
                                        FormatManager.FormatDateTime(log.EndDateTime),
                                        log.ActiveTimeText,
                                        log.DurationText,
                                        log.Username,
                                        log.LoggedUserName,
                                        log.ConnectionUsername,
                                        log.TicketNumber,
                                        log.MachineName,
                                        log.ConnectionTypeName,
                                        log.ID.ToString(),
                                        log);

                        // AppendValues returns a storeLogs iterator, which is converted to a
                        // sortLogs iterator before selecting. Any row whose ConnectionID equals
                        // the previous selection's is selected in turn.
                        if (log.ConnectionID != null && log.ConnectionID == currLog?.ConnectionID)
                        {
                            TreeIter targetIter = this.sortLogs.ConvertChildIterToIter(iter);
                            this.tvLogs.Selection.SelectIter(targetIter);
                        }
                    }
                }
            }

            UpdateCount(logs.Count(l => l.ConnectionID.HasValue));
            SetControlStates();
        }

        /// <summary>
        /// The date buttons are enabled only for the Custom filter. The ticket controls are shown
        /// when the log supports ticket numbers. The user-specific checkbox needs log support, user
        /// overrides enabled and AllowUserSpecificSettings. The whole view is enabled only while
        /// the data source ID is unchanged.
        /// </summary>
        private void SetControlStates()
        {
            this.butDateMin.Sensitive = this.butDateMax.Sensitive = DateFilter == DateFilter.Custom;
            this.lblTicketNumber.Visible = this.txtTicketNumber.Visible = ConnectionManager.DataSource.Log.IsTicketNumberSupported;
            this.chkShowUserSpecificSettingsLogs.Visible = ConnectionManager.DataSource.Log.IsUserSpecificSettingsLogsSupported && ConnectionOverrideManager.ConnectionUserOverrideEnabled() && ConnectionManager.DataSourceSettings.AllowUserSpecificSettings;
            Sensitive = originalDataSourceID == currentDataSourceID;
        }

        /// <summary>
        /// A count of 12 gives "12 " followed by the localized lblLogs text.
        /// </summary>
        private void UpdateCount(int count)
        {
            this.lblNbLogs.Text = count.ToString() + " " + UIResources.lblLogs;
        }
        #endregion

        #region Events

        private void OnRowChanged(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// For preset filters, this computes both bounds with BusinessHelper, falling back to the
        /// current time, and shows them on the buttons. Custom returns early so user-picked dates
        /// are kept. The finally block still updates control states in that case.
        /// </summary>
        private void OnDateChange(object sender, EventArgs args)
        {
            try
            {
                var dateKind = DateFilter;

                if (dateKind == DateFilter.Custom)
                {
                    return;
                }

                startDateTime = BusinessHelper.GetStartDate(dateKind) ?? DateTime.Now.ToLocalTime();
                this.butDateMin.Label = FormatManager.FormatDate(startDateTime, false);
                endDateTime = BusinessHelper.GetEndDate(dateKind) ?? DateTime.Now.ToLocalTime();
                this.butDateMax.Label = FormatManager.FormatDate(endDateTime, false);
            }
            finally
            {
                SetControlStates();
            }
        }

        /// <summary>
        /// Loads the current start bound into the calendar and anchors the shared popover to the
        /// start button. OnDaySelected reads that anchor.
        /// </summary>
        private void OnStartDate(object sender, EventArgs args)
        {
            this.calDateSelection.Date = startDateTime;
            this.popOverDateSelection.RelativeTo = butDateMin;
            this.popOverDateSelection.Popup();
        }

        private void OnEndDate(object sender, EventArgs args)
        {
            this.calDateSelection.Date = endDateTime;
            this.popOverDateSelection.RelativeTo = butDateMax;
            this.popOverDateSelection.Popup();
        }

        /// <summary>
        /// The popover's anchor decides which bound receives the picked date. Anything other than
        /// butDateMax updates the start date.
        /// </summary>
        private void OnDaySelected(object sender, EventArgs args)
        {
            if (this.popOverDateSelection.RelativeTo == butDateMax)
            {
                endDateTime = this.calDateSelection.Date;
                this.butDateMax.Label = FormatManager.FormatDate(endDateTime, false);
            }
            else
            {
                startDateTime = this.calDateSelection.Date;
                this.butDateMin.Label = FormatManager.FormatDate(startDateTime, false);
            }

            this.popOverDateSelection.Hide();
        }

        /// <summary>
        /// Ignored once the data source ID has changed. After the refresh, the three AddLog…Filter
        /// methods run in this order.
        /// </summary>
        private void OnSearch(object sender, EventArgs args)
        {
            if (currentDataSourceID != originalDataSourceID)
            {
                return;
            }

            RefreshData();
            AddLogMessageFilter();
            AddLogOnOpenCommentsFilter();
            AddLogOnCloseCommentsFilter();
        }

		/// <summary>
		/// Menu items that need a real connection show only when the selected log has a non-empty
		/// ConnectionID, and View Entry shows for any selected log. The edit items also need
		/// AllowLogCommentsEditing.
		/// </summary>
		private void OnMenuPopUp(object sender, PoppedUpArgs args)
		{
			ConnectionLogEntity currLog = this.CurrentConnectionLog;
			var isLogOfSpecificConnection = currLog != null
				&& currLog.ConnectionID.HasValue
				&& currLog.ConnectionID != Guid.Empty;
		    
			this.mnuViewLogClosePrompt.Visible = isLogOfSpecificConnection;
			this.mnuViewLogOpenPrompt.Visible = isLogOfSpecificConnection;
			this.mnuViewLogEntry.Visible = currLog != null;
			this.mnuFocusConnection.Visible = isLogOfSpecificConnection;
			this.mnuFlagAsClosed.Visible = isLogOfSpecificConnection;

			this.mnuEditLogEntryComment.Visible = this.mnuEditLogOpenPrompt.Visible = this.mnuEditLogClosePrompt.Visible = ConnectionManager.DataSourceSettings.AllowLogCommentsEditing & isLogOfSpecificConnection;

			if (currLog == null)
			{
				return;
			}
            
			// canEdit needs the connection to exist in the current engine, Security.CanEdit
			// (waited on through Result) and the log's own CanModify.
			Daldevel.RemoteDesktopManager.Business.Connection entry = EngineCurrencyManager.DataSourceEngine.FindConnection(currLog.ConnectionID.ToString());

			bool canEdit = false;
			if (entry != null)
			{
				canEdit = Engine.Security.CanEdit(entry).Result && currLog.CanModify;
			}

			// Flag as Closed is enabled when the connection is not found but the log is
			// modifiable, or when the log has no end time, the app is online and canEdit holds.
			// The close prompt is editable only for logs that have ended.
			this.mnuFlagAsClosed.Sensitive = (entry == null && currLog.CanModify) || (!currLog.EndDateTime.HasValue && !OfflineManager.IsOffline && canEdit);
			this.mnuEditLogEntryComment.Sensitive = (!OfflineManager.IsOffline && canEdit);
			this.mnuEditLogOpenPrompt.Sensitive = (!OfflineManager.IsOffline && canEdit);
			this.mnuEditLogClosePrompt.Sensitive = (!OfflineManager.IsOffline && canEdit && currLog.EndDateTime.HasValue);
		}

        /// <summary>
        /// Activating a row opens the log entry viewer for that row's entity. Nothing happens when
        /// the data source changed, nothing is selected or the row has no entity.
        /// </summary>
        private void OnRowActivate(object sender, RowActivatedArgs args)
        {
            if (currentDataSourceID != originalDataSourceID)
            {
                return;
            }

            if (!tvLogs.Selection.GetSelected(out var treeIter))
            {
                return;
            }

            if (!(tvLogs.Model.GetValue(treeIter, LOGS_TV_VALUE) is ConnectionLogEntity log))
            {
                return;
            }

            LogActions.ViewLogEntry(log);
        }

        /// <summary>
        /// Only right-clicks (button 3) open the menu, and only when a row is selected and the data
        /// source ID is unchanged.
        /// </summary>
        private void OnButtonRelease(object sender, ButtonReleaseEventArgs args)
        {
            if (currentDataSourceID != originalDataSourceID)
            {
                return;
            }

            if (args.Event.Button != 3)
            {
                return;
            }

            if (CurrentConnectionLog == null)
            {
                return;
            }

            menuRightClick.Popup();
        }

        /// <summary>
        /// This handler and the edit and view handlers below pass the selected entity, which can be
        /// null, straight to LogActions.
        /// </summary>
        private void OnEditLogClosePrompt(object sender, EventArgs args)
        {
            LogActions.EditLogClosePrompt(CurrentConnectionLog);
        }

        private void OnEditLogEntryComment(object sender, EventArgs args)
        {
            LogActions.EditLogEntryComment(CurrentConnectionLog);
        }

        private void OnEditLogOpenPrompt(object sender, EventArgs args)
        {
            LogActions.EditLogOpenPrompt(CurrentConnectionLog);
        }

        /// <summary>
        /// Reloads right after flagging so the grid shows the changed end state.
        /// </summary>
        private void OnFlagAsClosed(object sender, EventArgs args)
        {
            LogActions.FlagAsClosed(CurrentConnectionLog);
            RefreshData();
        }

        /// <summary>
        /// Selects the log's connection in the main window by looking it up by ID in the current
        /// data source engine. Logs without a ConnectionID are ignored.
        /// </summary>
        private void OnFocusConnection(object sender, EventArgs args)
        {
            ConnectionLogEntity currLog = this.CurrentConnectionLog;

            if (currLog != null)
            {
                if (currLog.ConnectionID.HasValue)
                {
                    ((IConnectionSource)UIManager.FrmMain).SelectConnection(EngineCurrencyManager.DataSourceEngine.FindConnection(currLog.ConnectionID.Value));
                }
            }
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            RefreshData();
        }

		private void OnViewLogClosePrompt(object sender, EventArgs args)
        {
            LogActions.ViewLogClosePrompt(CurrentConnectionLog);
        }

		private void OnViewLogEntry(object sender, EventArgs args)
        {
            LogActions.ViewLogEntry(CurrentConnectionLog);
        }

		private void OnViewLogOpenPrompt(object sender, EventArgs args)
        {
            LogActions.ViewLogOpenPrompt(CurrentConnectionLog);
        }
        #endregion
    }
}
