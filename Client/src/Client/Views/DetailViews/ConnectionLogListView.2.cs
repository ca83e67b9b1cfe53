/*
 * Shows the log entries of one connection in a GTK list and lets the user filter them by date
 * range, time frame, date kind, live sessions and user-specific settings logs. LoadSettings
 * restores the saved filter choices and calls RefreshData, which fills storeLogs through
 * AppendListToView. SetControlStates writes the current control values back into the options and
 * saves them. Hub data sources are read in batches: each batch call advances the hubLogLastTick
 * cursor, and reaching the bottom of the list appends the next batch. Other data sources reload
 * the whole list, and a timer repeats that reload while live sessions are shown.
 */
using static Client.Utils.WidgetUtils;
using static Daldevel.RemoteDesktopManager.Business.BusinessHelper;
using static Daldevel.RemoteDesktopManager.Managers.ConnectionManager;
using static Daldevel.RemoteDesktopManager.Managers.DataSourceManager;
using static Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager;
using static Daldevel.RemoteDesktopManager.Managers.ImageResources;
using static Daldevel.RemoteDesktopManager.Managers.LogActions;
using static Daldevel.RemoteDesktopManager.Managers.LogManager;
using static Daldevel.RemoteDesktopManager.Managers.OptionManager;
using static Daldevel.RemoteDesktopManager.Managers.PamVaultManager;
using static Daldevel.RemoteDesktopManager.Managers.RegistrationManager;
using static Daldevel.RemoteDesktopManager.Managers.ThreadManager;

namespace Client.Views.DetailViews
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.DataSources;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using static Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Client.Helpers;
    using Client.Views.Controls;
    using Daldevel.Utils;
    using Gtk;
    using Gtk.Extensions;
    using Timer = System.Timers.Timer;
    using ConnectionLogCloseMode = global::RemoteDesktopManager.AddOn.ConnectionLogCloseMode;

    public partial class ConnectionLogListView : Gtk.Frame
    {
        /// <summary>
        /// Index of the display-text column in the combo box list stores.
        /// </summary>
        private const int COMBO_BOX_STRING = 0;

        /// <summary>
        /// Index of the column in the combo box stores that holds the enum value behind each row.
        /// </summary>
        private const int COMBO_BOX_ENUM = 1;

        /// <summary>
        /// Index into tvLogs.Columns, not into storeLogs, of the recording column that
        /// OnEditLogEntry checks for activation.
        /// </summary>
        private const int LOGS_TV_RECORDING = 3;

        /// <summary>
        /// Index of the storeLogs column that holds the ConnectionLogEntity itself; it must match
        /// the 13th value passed to AppendValues in AppendListToView.
        /// </summary>
        private const int LOGS_TV_ENTITY = 12;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butInsertLogComment;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butRefresh;

        [Gtk.Builder.Object]
        private readonly Gtk.CheckButton chkShowLiveSession;

        [Gtk.Builder.Object]
        private readonly Gtk.CheckButton chkShowUserSpecificSettingsLogs;

        [Gtk.Builder.Object]
        private readonly Gtk.CheckButton chkShowAllLogs;

        [Gtk.Builder.Object]
        private readonly Gtk.ComboBox cbDateKind;

        [Gtk.Builder.Object]
        private readonly Gtk.ComboBox cbTimeFrame;

        [Gtk.Builder.Object]
        private readonly Gtk.Label lblTo;

        [Gtk.Builder.Object]
        private readonly Gtk.ListStore storeTimeFrame;

        [Gtk.Builder.Object]
        private readonly Gtk.ListStore storeTimeZone;

        [Gtk.Builder.Object]
        private readonly Gtk.ListStore storeLogs;

        [Gtk.Builder.Object]
        private readonly Gtk.TreeView tvLogs;

	    [Gtk.Builder.Object]
	    private readonly Gtk.TreeModelFilter filterLogs;

	    [Gtk.Builder.Object] 
        private readonly Gtk.SizeGroup sgDate;

        /// <summary>
        /// Wraps a builder object in the constructor; the start of the custom date range.
        /// </summary>
        private readonly DateTimeSelector dtsDateMin;

        private readonly DateTimeSelector dtsDateMax;

        private readonly Connection connection;

        /// <summary>
        /// Updated from CurrentUIEngine every time SetControlStates runs.
        /// </summary>
        private ConnectionEngine engine;

        public event EventHandler<GoToRecordingsEventArgs> OnGoToRecordings;

        /// <summary>
        /// Repeats RefreshData while live sessions are shown; it is enabled only at the end of a
        /// non-hub RefreshData.
        /// </summary>
        private readonly Timer timerRefresh;

        /// <summary>
        /// True once the hub reports that no more sorted batches remain; OnEdgeReached then stops
        /// loading.
        /// </summary>
        private bool isHubAllSortedLogsFetched;
        /// <summary>
        /// Set only when the data source is a hub; while it is null, OnEdgeReached does nothing.
        /// </summary>
        private HubLogSubDataSource hubLogSubDataSource;

        /// <summary>
        /// Paging cursor returned by the hub batch call and passed to the next one.
        /// </summary>
        private string hubLogLastTick;


        public ConnectionLogListView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionLogListView(Connection connection, Gtk.Builder builder) : base(builder.GetRawOwnedObject(nameof(ConnectionLogListView)))
        {
	        // Fills every [Gtk.Builder.Object] field from the builder, so it must run before any
	        // of those widgets is used.
	        builder.Autoconnect(this);

            this.Translate();

            this.connection = connection;
            this.engine = connection.EngineOrDefault();

	        // Caps every text cell at 25 characters and ends longer values with an ellipsis, so
	        // long messages do not widen the columns.
	        foreach (var column in tvLogs.Columns)
	        {
                foreach (var cell in column.Cells)
		        {
                    if (cell is Gtk.CellRendererText text)
                    {
                        text.Ellipsize = Pango.EllipsizeMode.End;
                        text.WidthChars = 25;
                    }
                }
            }

            dtsDateMin = new DateTimeSelector(builder.GetRawOwnedObject(nameof(dtsDateMin)))
            {
                SelectTime = true
            };

            dtsDateMax = new DateTimeSelector(builder.GetRawOwnedObject(nameof(dtsDateMax)))
            {
                SelectTime = true
            };

            dtsDateMin.Name = UIResources.gbStartDateOnly;
            dtsDateMax.Name = UIResources.gbEndDateOnly;

            dtsDateMin.OnDateSelected += this.OnDateSelected;
            dtsDateMax.OnDateSelected += this.OnDateSelected;

            // Shows the live-session checkbox only if the connection type can log closes in the
            // mode it opens in, embedded or external. SetControlStates later replaces this with
            // SupportLogClose, which accepts either mode.
            this.chkShowLiveSession.Visible = (this.connection.OpenEmbedded && ConnectionTypeService.SupportLogCloseEmbedded(this.connection.ConnectionType, this.connection.ConnectionSubType) != ConnectionLogCloseMode.None
                || !this.connection.OpenEmbedded && ConnectionTypeService.SupportLogCloseExternal(this.connection.ConnectionType, this.connection.ConnectionSubType) != ConnectionLogCloseMode.None);

            this.chkShowUserSpecificSettingsLogs.Visible = ConnectionOverrideManager.ConnectionUserOverrideEnabled(null) && ConnectionManager.DataSourceSettings.AllowUserSpecificSettings;

            // The timer is created stopped. The Destroyed handler stops and disposes it so no tick
            // can reach a destroyed view.
            this.timerRefresh = new Timer(2000);
            this.timerRefresh.Elapsed += this.TimerRefresh_Tick;
            this.Destroyed += (s, e) =>
            {
                this.timerRefresh.Stop();
                this.timerRefresh.Dispose();
            };

            // Must run last, because it reads the date selectors and combo boxes created above and
            // then calls RefreshData.
            this.LoadSettings();
        }

        private ConnectionLogEntity SelectedLogEntity
        {
            get
            {
                // Returns null when no row is selected, or when the entity column of the selected
                // row holds no ConnectionLogEntity.
                if (!this.tvLogs.Selection.GetSelected(out var model, out var iter))
                {
                    return null;
                }

                return model.GetValue(iter, LOGS_TV_ENTITY) as ConnectionLogEntity;
            }
        }

        private DateFilter SelectedDateFilter
        {
            get
            {
                if (!this.cbTimeFrame.GetActiveIter(out var iter))
                {
                    // With no active row in the time-frame combo, the filter falls back to
                    // DateFilter.All.
                    return DateFilter.All;
                }

                return (DateFilter)this.storeTimeFrame.GetValue(iter, COMBO_BOX_ENUM);
            }
        }

        private bool SupportLogClose
        {
            get
            {
                if (this.connection == null)
                {
                    return false;
                }

                // True when the connection type supports logging closes in either embedded or
                // external mode.
                return ConnectionTypeManager.SupportLogCloseEmbedded(connection.ConnectionType, connection.ConnectionSubType) != ConnectionLogCloseMode.None
                    || ConnectionTypeManager.SupportLogCloseExternal(connection.ConnectionType, connection.ConnectionSubType) != ConnectionLogCloseMode.None;
            }
        }

        public void SelectLogById(Guid id)
        {
            // Returning true stops the GTK foreach, so only the first row whose entity ID matches
            // is selected. If no row matches, the selection is left as it was.
            tvLogs.Model.Foreach((model, oath, iter) =>
            {
                if (model.GetValue(iter, LOGS_TV_ENTITY) is not ConnectionLogEntity l)
                {
                    return false;
                }

                if (l.ID != id)
                {
                    return false;
                }

                tvLogs.Selection.SelectIter(iter);

                return true;
            });
        }

        private Gdk.Pixbuf GetRecordingIcon(ConnectionLogEntity entity)
        {
            // canView is true only when RecordingID has a value that is not Guid.Empty.
            var canView = ((entity?.RecordingID.HasValue ?? false) && (entity.RecordingID.Value != Guid.Empty));
            
            // The recording icon needs a viewable recording, an RDMS data source and permission to
            // view session recordings for the current engine.
            if (canView && ConnectionManager.DataSource is RDMSConnectionDataSource && SessionRecordingManager.CanViewSessionRecordings(this.engine))
            {
                return GetSvgSmallImage(SvgNames.LogRecording, ImagePaletteType.Recording);
            }
            else if (entity?.HasRecording ?? canView)
            {
                return GetSvgSmallImage(SvgNames.Success, ImagePaletteType.NeutralPositive);
            }
            
            return null;
        }
        
        private IEnumerable<ConnectionLogEntity> LoadHubBatchLogs()
        {
            var filter = this.GetLogFilter();

            // Passes the current cursor and receives the next one along with the completion flag.
            var (logs, allFetched, lastTicks) = this.hubLogSubDataSource.GetConnectionLogsBatch(this.connection, filter.StartDate, filter.EndDate, hubLogLastTick);
            
            this.isHubAllSortedLogsFetched = allFetched;

            // An empty returned tick keeps the previous cursor, so a later call does not lose the
            // position it had reached.
            this.hubLogLastTick = string.IsNullOrEmpty(lastTicks) ? hubLogLastTick : lastTicks;

            return logs;
        }

        private void LoadSettings()
        {
            // The hub-specific log source is captured once here. OnEdgeReached and
            // LoadHubBatchLogs depend on it.
            if (IsHub)
            {
                this.hubLogSubDataSource = ConnectionManager.DataSource.Log as HubLogSubDataSource;
            }
            
            // A saved date filter without a start or end date falls back to the current time.
            this.dtsDateMin.Date = OptionManager.Options.LogConnectionDateFilter.GetStartDate() ?? DateTime.Now.ToLocalTime();
            this.dtsDateMax.Date = OptionManager.Options.LogConnectionDateFilter.GetEndDate() ?? DateTime.Now.ToLocalTime();

            this.chkShowLiveSession.Active = OptionManager.Options.ShowLiveSession;
            // Show-all is restored only for hub data sources, because SetControlStates hides that
            // checkbox for the others.
            this.chkShowAllLogs.Active = OptionManager.Options.LogConnectionDateFilterGetAll && IsHub;
            
            // Fill in the combobox of dates
            this.cbTimeFrame.PopulateLocalized<DateFilter>(value => value == OptionManager.Options.LogConnectionDateFilter);
            // The date-kind combo offers only LocalTimeZone and AllWithNoFilter. The saved kind is
            // preselected.
            this.cbDateKind.PopulateLocalized(
                kind => kind == OptionManager.Options.FreConnectionLogListGridDateKind,
                new[] {ConnectionLogGridDateKind.LocalTimeZone, ConnectionLogGridDateKind.AllWithNoFilter});

            this.RefreshData();
        }

        private void OnButtonReleased(object sender, ButtonReleaseEventArgs arg)
        {
            // Only the right mouse button, button 3, opens the context menu.
            if (arg.Event.Button != 3)
            {
                return;
            }

            if (this.tvLogs.Selection.GetSelected(out var model, out var iter))
            {
                if (model.GetValue(iter, LOGS_TV_ENTITY) is ConnectionLogEntity ent)
                {
                    // The menu gets RefreshData as its Refresh callback, so actions taken in the
                    // menu can reload the list.
                    new LogEntityMenu(this.engine, ent, this.tvLogs)
                    {
                        Refresh = this.RefreshData
                    }.Popup();
                }
            }
        }

        private void OnDateSelected(object sender, EventArgs args)
        {
            // Keeps the range from being inverted. If the minimum is set to 10:00 while the
            // maximum is 09:00, the maximum also becomes 10:00 before the reload.
            if (this.dtsDateMax.Date < this.dtsDateMin.Date)
            {
                this.dtsDateMax.Date = this.dtsDateMin.Date;
            }

            this.RefreshData();
        }

        private void OnDateKindChange(object sender, EventArgs args)
        {
            // The option is set before the reload because AppendListToView reads it to choose
            // between UTC and local date columns.
            OptionManager.Options.FreConnectionLogListGridDateKind = this.cbDateKind.GetSelectedValue<ConnectionLogGridDateKind>();

            this.RefreshData();
        }

        private void OnEdgeReached(object sender, EdgeReachedArgs args)
        {
	        // Paging on scroll exists only for hub data sources.
	        if (this.hubLogSubDataSource is null)
	        {
		        return;
	        }

	        if (args.P0 != PositionType.Bottom)
            {
	            return;
            }

	        if (this.isHubAllSortedLogsFetched)
	        {
				return;
	        }

	        // Remembers the current last row before appending, so the view can scroll back to
	        // where the user was afterwards.
	        var hasLastRow = this.storeLogs.GetIter(out var itr, new TreePath((this.storeLogs.IterNChildren() - 1).ToString()));

            var batchLogs = this.LoadHubBatchLogs();

            // When this batch completes the sorted sequence, the result of GetConnectionLogs for
            // the current filter and cursor is appended first, followed by the final batch.
            if (this.isHubAllSortedLogsFetched)
            {
                var logsOnlyFirstPage = this.hubLogSubDataSource.GetConnectionLogs(this.GetLogFilter(), hubLogLastTick);

                var allWithNew = new List<ConnectionLogEntity>();
                allWithNew.AddRange(logsOnlyFirstPage.Concat(batchLogs));
                
                var all = allWithNew;
                
                this.AppendListToView(all);
            }
            else
            {
	            this.AppendListToView(batchLogs);
            }

            if (hasLastRow)
            {
                // Scrolls so the old last row sits a quarter of the way down the view, which keeps
                // the newly appended rows below it.
                this.tvLogs.ScrollToCell(this.storeLogs.GetPath(itr), null, true, 0.25f, 0);
            }
        }

        private void OnEditLogEntry(object sender, RowActivatedArgs args)
        {
            if (!this.tvLogs.Selection.GetSelected(out var model, out var iter) ||
                model.GetValue(iter, LOGS_TV_ENTITY) is not ConnectionLogEntity entity)
            {
                return;
            }

            // Activating the recording column of a row with a non-empty recording ID raises
            // OnGoToRecordings, but only for an RDMS data source. For any other source nothing
            // happens and the log entry is not opened.
            if (args.Column == this.tvLogs.Columns[LOGS_TV_RECORDING] && entity.RecordingID is {} id && id != Guid.Empty)
            {
                if (ConnectionManager.DataSource is not RDMSConnectionDataSource)
                {
                    return;
                }

                this.OnGoToRecordings?.Invoke(this, new(entity.RecordingID.Value));

                return;
            }

            // Activating any other column, or a row without a recording, opens the log entry
            // itself.
            ViewLogEntry(entity);
        }

        private void OnInsertLogComment(object sender, EventArgs e)
        {
	        ActionManager.AddLogComment(this.connection);

	        // Reloads so the new comment appears in the list.
	        this.RefreshData();
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            this.RefreshData();
        }

        private void RefreshData()
        {
            // Hub sources return before the auto-refresh timer code runs, so this branch never
            // enables the timer.
            if (IsHub)
            {
	            if (this.connection is null)
	            {
		            return;
	            }

				this.tvLogs.HeadersClickable = false;
				// Column -2 is the unsorted sort id, which keeps rows in the order the hub returns
				// them. Header sorting stays off so that later batches appended on scroll stay in
				// sequence with the rows already shown.
				this.storeLogs.SetSortColumnId(-2, SortType.Ascending);
	            // Clears the paging state so the first batch starts a new sequence instead of
	            // continuing the previous query's cursor or completion flag.
	            this.isHubAllSortedLogsFetched = false;
	            this.hubLogLastTick = string.Empty;

                // Store to initial state.
                this.storeLogs.Clear();

				// Load first batch.
				this.AppendListToView(this.LoadHubBatchLogs());
                
                this.SetControlStates();

                return;
            }
            
            // The timer is paused while the list reloads. The finally block re-enables it with the
            // current interval from the options, even when the method returns early because the
            // connection is null.
            this.timerRefresh.Enabled = false;
            
            try
            {
                this.storeLogs.Clear();

                if (this.connection == null)
                {
                    return;
                }

	            List<ConnectionLogEntity> logs;

                if (this.chkShowLiveSession.Active)
                {
                    // Developer notes: The live session cannot be retrieved by date, we need to retrieve all live sessions.
                    logs = new(ConnectionManager.DataSource.Log.GetOpenedConnectionInfo(this.engine, this.connection.ID));
                }
                else
                {
                    logs = new(ConnectionManager.DataSource.Log.GetLog(this.GetLogFilter()));
                }

                if (logs.Count > 0 && !this.chkShowUserSpecificSettingsLogs.Active)
                {
                    // Unless the user-specific settings checkbox is active, entries with message
                    // type 133 or 134 are dropped.
                    logs = logs.Where(c => !(c.MessageType == 133 || c.MessageType == 134)).ToList();
                }

                this.AppendListToView(logs);
            }
            catch (Exception ex)
            {
                // A failed load leaves the list empty rather than partly filled.
                // TryGoOfflineException is swallowed without logging, and every other exception is
                // logged silently.
                this.storeLogs.Clear();

                if (ex is TryGoOfflineException)
                {
                    return;
                }

                LogSilentError(ex, true);
            }
            finally
            {
                this.timerRefresh.Interval = OptionManager.Options.OpenedConnectionAutoRefreshInterval;
                this.timerRefresh.Enabled = true;

                // Runs in both the success and failure paths, so the control states and saved
                // options always match the current controls.
                this.SetControlStates();
            }
        }

        private void AppendListToView(IEnumerable<ConnectionLogEntity> dataTable) =>
	        dataTable.ForEach(entity =>
	        {
		        // The values must stay in storeLogs column order: the recording icon is value 4
		        // and the entity is value 12. With DefaultTimeZoneOffset selected, the UTC start
		        // and end times are shown; otherwise the local times are shown.
		        this.storeLogs.AppendValues(
			        entity.Message,
			        entity.Prompt,
			        OptionManager.Options.FreConnectionLogListGridDateKind == ConnectionLogGridDateKind.DefaultTimeZoneOffset ? entity.StartDateTimeUTC.ToText(false) : entity.StartDateTime.ToText(false),
			        OptionManager.Options.FreConnectionLogListGridDateKind == ConnectionLogGridDateKind.DefaultTimeZoneOffset ? entity.EndDateTimeUTC.ToText(false) : entity.EndDateTime.ToText(false),
			        this.GetRecordingIcon(entity),
			        entity.ActiveTimeText,
			        entity.DurationText,
			        entity.ClosePrompt,
			        entity.LoggedUserName,
			        entity.Username,
			        entity.MachineName,
			        entity.ConnectionTypeName,
			        entity,
			        entity.TicketNumber,
			        entity.ConnectionUsername
		        );
	        });

        private LogFilter GetLogFilter()
		{
			// For hubs only the date bounds are sent, because the batch call receives the
			// connection separately. Show-all sends null bounds.
			if (IsHub)
			{
				return new()
				{
					StartDate = this.chkShowAllLogs.Active ? null : this.dtsDateMin.DateValue,
					EndDate = this.chkShowAllLogs.Active ? null : this.dtsDateMax.DateValue,
				};	
			}

            // All bounds start as null, so AllWithNoFilter and unknown kinds return an unbounded
            // filter for this connection.
            var filter = new LogFilter
            {
                ConnectionID = this.connection.ID,

                // By default, retrieve everything
                StartDate = null,
                EndDate = null,
                StartDateUTC = null,
                EndDateUTC = null
            };

            var selectedMinDate = this.dtsDateMin.Date;
            var selectedMaxDate = this.dtsDateMax.Date;

            switch (this.cbDateKind.GetSelectedValue<ConnectionLogGridDateKind>())
            {
                // Converts the time-frame choice into concrete bounds. A custom range from the
                // selectors is used as the anchor.
                case ConnectionLogGridDateKind.LocalTimeZone:
                    filter.StartDate = this.SelectedDateFilter.GetStartDate(selectedMinDate);
                    filter.EndDate = this.SelectedDateFilter.GetEndDate(selectedMaxDate);
                    break;
                case ConnectionLogGridDateKind.UtcTimeZone:
                    // The selected local times are converted to UTC before they are used as the
                    // UTC bounds.
                    filter.StartDateUTC = this.SelectedDateFilter.GetStartDate(selectedMinDate).ConvertLocalTimeToUtc();
                    filter.EndDateUTC = this.SelectedDateFilter.GetEndDate(selectedMaxDate).ConvertLocalTimeToUtc();
                    break;
                case ConnectionLogGridDateKind.DefaultTimeZoneOffset:
                    // The selected times are placed in the UTC bounds without conversion.
                    filter.StartDateUTC = this.SelectedDateFilter.GetStartDate(selectedMinDate);
                    filter.EndDateUTC = this.SelectedDateFilter.GetEndDate(selectedMaxDate);
                    break;
                case ConnectionLogGridDateKind.AllWithNoFilter:
                default:
                    break;
            }

            return filter;
        }

        private void SetControlStates()
        {
            // Refreshes the engine before the permission and user-specific settings checks below
            // use it.
            this.engine = CurrentUIEngine;
            var currentDataSource = ConnectionManager.DataSource;
            var isLimitedMode = IsLimitedMode(currentDataSource);

            // Copies the current control values into the options, which SaveOptions persists and
            // LoadSettings restores next time.
            OptionManager.Options.ShowLiveSession = this.chkShowLiveSession.Active;
            OptionManager.Options.LogConnectionDateFilterGetAll = this.chkShowAllLogs.Active;
            OptionManager.Options.LogConnectionDateFilter = this.cbTimeFrame.GetSelectedValue<DateFilter>();
            OptionManager.Options.FreConnectionLogListGridDateKind = this.cbDateKind.GetSelectedValue<ConnectionLogGridDateKind>();
            
            // The time frame is locked while live sessions or show-all are active, in limited
            // mode, or when the data source has no log support.
            this.cbTimeFrame.Sensitive = currentDataSource is {Log.IsSupported: true} && !this.chkShowLiveSession.Active && !isLimitedMode && !this.chkShowAllLogs.Active;
            this.chkShowAllLogs.Visible = currentDataSource is {IsHub: true};
            this.cbDateKind.Sensitive = currentDataSource is {Log.IsSupported: true} && !isLimitedMode && !this.chkShowAllLogs.Active;
            this.butRefresh.Sensitive = currentDataSource is {Log.IsSupported: true};
            this.tvLogs.Sensitive = currentDataSource is {Log.IsSupported: true} && !isLimitedMode;
            this.chkShowLiveSession.Visible = this.SupportLogClose;
            
            // User-specific settings logs require both security and log support from the engine's
            // data source, outside user vault mode and when IsCurrent is false.
            var isConnectionUserSpecificSettingsLogsSupported = this.engine?.DataSource is { Security.IsConnectionUserOverrideSupported: true, Log.IsUserSpecificSettingsLogsSupported: true }
                                                                && !engine.DataSource.UserVaultMode
                                                                && !IsCurrent;

            this.chkShowUserSpecificSettingsLogs.Visible = isConnectionUserSpecificSettingsLogsSupported;

            // The date selectors are editable only when the time frame is DateFilter.None and
            // neither live sessions nor show-all is active.
            var dtsDateSensitive = this.cbTimeFrame.GetSelectedValue<DateFilter>() == DateFilter.None && !this.chkShowLiveSession.Active && !this.chkShowAllLogs.Active;
            this.dtsDateMin.Sensitive = dtsDateSensitive;
            this.dtsDateMax.Sensitive = dtsDateSensitive;
            
            // Adding a comment requires an engine, edit rights on this connection, and a mode that
            // is not limited.
            this.butInsertLogComment.Sensitive = this.engine != null && this.engine.Security.CanEdit(this.connection).Result && !isLimitedMode;
            this.butInsertLogComment.Visible = currentDataSource is {Log.IsInsertLogCommentSupported: true};

            SaveOptions(false);
        }

        private void SetControlStates(object sender, EventArgs args)
        {
            this.SetControlStates();
            // For these senders the list is reloaded as well. Any other sender updates only the
            // control states and saved options.
            if (sender.Equals(this.chkShowAllLogs)
                || sender.Equals(this.butInsertLogComment)
                || sender.Equals(this.cbDateKind)
                || sender.Equals(this.chkShowUserSpecificSettingsLogs)
                || sender.Equals(this.chkShowLiveSession))
            {
                this.RefreshData();
            }
        }

        private void TimerRefresh_Tick(object sender, EventArgs args)
        {
            // The timer's Elapsed event is raised on a thread-pool thread. The reload runs only
            // while live sessions are shown and is handed to Invoke rather than called directly.
            if (this.chkShowLiveSession.Active)
            {
                Invoke(this.RefreshData);
            }
        }
    }
}
