/*
 * Shows a connection's log entries in a GTK tree view, with controls for date range, date kind,
 * live sessions, user-specific settings entries and, on a hub data source, all logs. Each reload
 * goes through RefreshData, which clears storeLogs, fills it through AppendListToView and then
 * calls SetControlStates. SetControlStates writes the control values back to the saved options and
 * works out which controls are enabled or visible. On a hub data source, entries arrive in
 * batches: RefreshData resets a tick cursor and loads the first batch, and OnEdgeReached appends
 * further batches when the list is scrolled to the bottom. Otherwise a timer is re-armed after
 * each reload, and while live sessions are shown it reloads the list on every tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Gdk;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Helpers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Timer = System.Timers.Timer;
using Daldevel.Utils;

namespace Client.Views.DetailViews
{
    public class ConnectionLogListView : BaseView
    {
        /// <summary>
        /// Column indices in the combo box models; index 1 holds the DateFilter value that
        /// SelectedDateFilter reads back from storeTimeFrame.
        /// </summary>
        private const int COMBO_BOX_STRING = 0;
        private const int COMBO_BOX_ENUM = 1;
        /// <summary>
        /// LOGS_TV_RECORDING indexes tvLogs.Columns, the view columns, while LOGS_TV_ENTITY indexes
        /// storeLogs values. The entity is the thirteenth value that AppendListToView appends, so
        /// this constant must stay in step with that call.
        /// </summary>
        private const int LOGS_TV_RECORDING = 3;
        private const int LOGS_TV_ENTITY = 12;

        /// <summary>
        /// Fields marked Builder.Object are filled by builder.Autoconnect in the constructor from
        /// the builder objects of the same name, so they are null before that call.
        /// </summary>
        [Builder.Object]
        private readonly Button butInsertLogComment;
        [Builder.Object]
        private readonly Button butRefresh;
        [Builder.Object]
        private readonly CheckButton chkShowLiveSession;
        [Builder.Object]
        private readonly CheckButton chkShowUserSpecificSettingsLogs;
        [Builder.Object]
        private readonly CheckButton chkShowAllLogs;
        [Builder.Object]
        private readonly ComboBox cbDateKind;
        [Builder.Object]
        private readonly ComboBox cbTimeFrame;
        [Builder.Object]
        private readonly Label lblTo;
        [Builder.Object]
        private readonly ListStore storeTimeFrame;
        [Builder.Object]
        private readonly ListStore storeTimeZone;
        [Builder.Object]
        private readonly ListStore storeLogs;
        [Builder.Object]
        private readonly TreeView tvLogs;
        [Builder.Object]
        private readonly TreeModelFilter filterLogs;
        [Builder.Object]
        private readonly SizeGroup sgDate;

        public event EventHandler<GoToRecordingsEventArgs> OnGoToRecordings;

        /// <summary>
        /// Returns the entity stored in the selected row, or null when nothing is selected or the
        /// cell holds something other than a ConnectionLogEntity.
        /// </summary>
        private ConnectionLogEntity SelectedLogEntity
        {
            get
            {
                if (!tvLogs.Selection.GetSelected(out ITreeModel model, out TreeIter row))
                {
                    return null;
                }

                return model.GetValue(row, LOGS_TV_ENTITY) as ConnectionLogEntity;
            }
        }

        /// <summary>
        /// Falls back to DateFilter.None when the time-frame combo has no active item.
        /// </summary>
        private DateFilter SelectedDateFilter
        {
            get
            {
                if (!cbTimeFrame.GetActiveIter(out TreeIter row))
                {
                    return DateFilter.None;
                }

                return (DateFilter)storeTimeFrame.GetValue(row, COMBO_BOX_ENUM);
            }
        }

        /// <summary>
        /// True when the connection type supports either an embedded or an external close mode.
        /// Unlike the check in the constructor, it does not look at OpenEmbedded; SetControlStates
        /// uses it to set the visibility of the live-session check box.
        /// </summary>
        private bool SupportLogClose
        {
            get
            {
                if (connection is null)
                {
                    return false;
                }

                return ConnectionTypeManager.SupportLogCloseEmbedded(Engine, connection.ConnectionType, connection.ConnectionSubType) != ConnectionLogCloseMode.None ||
                       ConnectionTypeManager.SupportLogCloseExternal(Engine, connection.ConnectionType, connection.ConnectionSubType) != ConnectionLogCloseExternal.None;
            }
        }

        private readonly DateTimeSelector dtsDateMin;
        private readonly DateTimeSelector dtsDateMax;

        /// <summary>
        /// Connection whose log is shown; RefreshData returns without loading anything when it is
        /// null.
        /// </summary>
        private readonly Connection connection;

        //Refresh
        private readonly Timer timerRefresh;

        // Hub Sorting and batch logs
        private bool isHubAllSortedLogsFetched;

        /// <summary>
        /// Set only by LoadSettings on a hub data source; while it is null, OnEdgeReached does
        /// nothing.
        /// </summary>
        private HubLogSubDataSource hubLogSubDataSource;
        /// <summary>
        /// Cursor passed to GetConnectionLogsBatch so that each batch continues after the previous
        /// one; RefreshData resets it to empty so loading starts again from the first batch.
        /// </summary>
        private string hubLogLastTick;

        public ConnectionLogListView(ConnectionEngine engine, Connection connection)
            : this(engine, connection, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Order matters here. Autoconnect must run first so the Builder fields exist, and
        /// timerRefresh must be created before LoadSettings, because its RefreshData sets the
        /// timer's interval and enables it.
        /// </summary>
        private ConnectionLogListView(ConnectionEngine engine, Connection connection, Builder builder)
            : base(engine, builder.GetRawOwnedObject(nameof(ConnectionLogListView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;

            // Every text cell is ellipsized at the end with a width of 25 characters, so long
            // values do not widen the columns.
            foreach (TreeViewColumn columnItem in tvLogs.Columns)
            {
                foreach (CellRenderer cell in columnItem.Cells)
                {
                    if (cell is CellRendererText renderer)
                    {
                        renderer.Ellipsize = Pango.EllipsizeMode.End;
                        renderer.WidthChars = 25;
                    }
                }
            }

            // The two date pickers wrap builder objects and share OnDateSelected, which keeps the
            // end date from falling below the start date and then reloads.
            this.dtsDateMin = new DateTimeSelector(builder.GetRawOwnedObject("dtsDateMin")) {SelectTime = true};
            this.dtsDateMax = new DateTimeSelector(builder.GetRawOwnedObject("dtsDateMax")) {SelectTime = true};
            dtsDateMin.Name = UIResources.gbStartDateOnly;
            dtsDateMax.Name = UIResources.gbEndDateOnly;
            dtsDateMin.OnDateSelected += OnDateSelected;
            dtsDateMax.OnDateSelected += OnDateSelected;

            // This initial visibility depends on how the connection opens. The refresh at the end
            // of LoadSettings reaches SetControlStates, which sets the visibility of both check
            // boxes again from other conditions.
            chkShowLiveSession.Visible = (this.connection.OpenEmbedded && ConnectionTypeService.SupportLogCloseEmbedded(Engine, this.connection.ConnectionType, this.connection.ConnectionSubType) != ConnectionLogCloseMode.None) || (!this.connection.OpenEmbedded && ConnectionTypeService.SupportLogCloseExternal(Engine, this.connection.ConnectionType, this.connection.ConnectionSubType) != ConnectionLogCloseExternal.None);
            chkShowUserSpecificSettingsLogs.Visible = ConnectionOverrideManager.ConnectionUserOverrideEnabled(Engine) && ConnectionManager.DataSourceSettings.AllowUserSpecificSettings;

            // The interval given here is replaced with the options value on each non-hub refresh,
            // before the timer is enabled.
            timerRefresh = new Timer(2000);
            timerRefresh.Elapsed += TimerRefresh_Tick;
            // Stopping and disposing the timer on destroy keeps ticks from reaching the view after
            // it is gone.
            Destroyed += (_, _) =>
            {
                timerRefresh.Stop();
                timerRefresh.Dispose();
            };

            LoadSettings();
        }

        /// <summary>
        /// Walks the tree view's model and selects the first row whose entity has the given ID;
        /// returning true from the callback stops the walk at that row. When no row matches, the
        /// selection is left unchanged.
        /// </summary>
        public void SelectLogById(Guid id)
        {
            tvLogs.Model.Foreach((model, _, iter) =>
            {
                if (model.GetValue(iter, LOGS_TV_ENTITY) is not ConnectionLogEntity entity)
                {
                    return false;
                }

                if (entity.ID != id)
                {
                    return false;
                }

                tvLogs.Selection.SelectIter(iter);
                return true;
            });
        }

        /// <summary>
        /// Picks the icon for the recording column. A non-empty RecordingID gives the primary
        /// recording icon only on an RDMSConnectionDataSource when the user can view recordings.
        /// Otherwise, HasRecording or any non-empty ID gives the success icon. Example: a
        /// RecordingID of Guid.Empty with HasRecording false returns null, which leaves the cell
        /// empty.
        /// </summary>
        private Pixbuf GetRecordingIcon(ConnectionLogEntity entity)
        {
            bool hasRecordingId = entity?.RecordingID is { } recordingId && recordingId != Guid.Empty;

            if (hasRecordingId &&
                ConnectionManager.DataSource is RDMSConnectionDataSource &&
                SessionRecordingManager.CanViewSessionRecordings(Engine))
            {
                return ImageResources.GetSvgSmallImage(SvgNames.LogRecording, ImagePaletteType.Primary);
            }

            if (entity?.HasRecording == true || hasRecordingId)
            {
                return ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.OpenIcon);
            }

            return null;
        }

        // This method is called only for the purpose of the Hub Log: it should
        // be changed if to be used for normal logs.
        private IEnumerable<ConnectionLogEntity> LoadHubBatchLogs()
        {
            // The dates come from GetLogFilter, which on a hub data source sets both to null while
            // show-all is active. The deconstruction writes isHubAllSortedLogsFetched directly.
            LogFilter filter = GetLogFilter();
            (var dataTable, isHubAllSortedLogsFetched, var newLastTick) = hubLogSubDataSource.GetConnectionLogsBatch(connection, filter.StartDate, filter.EndDate, hubLogLastTick);
            // When a batch returns an empty tick, the cursor keeps its previous value; an empty
            // cursor after RefreshData's reset is replaced by the first batch's tick.
            hubLogLastTick = string.IsNullOrEmpty(newLastTick) ? hubLogLastTick : newLastTick;
            return dataTable;
        }

        /// <summary>
        /// Restores the controls from the saved options and then loads the list; it is called once,
        /// from the constructor.
        /// </summary>
        private void LoadSettings()
        {
            if (DataSourceManager.IsHub)
            {
                // The as-cast yields null when the log sub data source is of another type.
                hubLogSubDataSource =  ConnectionManager.DataSource.Log as HubLogSubDataSource;
            }

            // Each date defaults to the current time when the saved filter yields no start or end
            // date.
            dtsDateMin.Date = BusinessHelper.GetStartDate(OptionManager.Options.LogConnectionDateFilter) ?? DateTime.Now.ToLocalTime();
            dtsDateMax.Date = BusinessHelper.GetEndDate(OptionManager.Options.LogConnectionDateFilter) ?? DateTime.Now.ToLocalTime();

            chkShowLiveSession.Active = OptionManager.Options.ShowLiveSession;
            // Show-all is restored only on a hub data source.
            chkShowAllLogs.Active = OptionManager.Options.LogConnectionDateFilterGetAll && DataSourceManager.IsHub;

            // Each combo selects the item equal to the saved option; the date-kind combo is given
            // user local time and server local time.
            cbTimeFrame.PopulateLocalized(value => value == OptionManager.Options.LogConnectionDateFilter);
            cbDateKind.PopulateLocalized(
                kind => kind == OptionManager.Options.FreConnectionLogListGridDateKind,
                new List<ConnectionLogGridDateKind> { ConnectionLogGridDateKind.UserLocalTime, ConnectionLogGridDateKind.ServerLocalTime }
                );

            // The list is loaded only after the controls hold their saved values, because
            // GetLogFilter reads them.
            RefreshData();
        }

        /// <summary>
        /// A right-click on a row holding an entity opens LogEntityMenu for it; the menu gets
        /// RefreshData so that it can reload the list.
        /// </summary>
        private void OnButtonReleased(object sender, ButtonReleaseEventArgs arg)
        {
            if (arg.Event.Button != 3) //right-click
            {
                return;
            }

            if (tvLogs.Selection.GetSelected(out ITreeModel model, out TreeIter row) && model.GetValue(row, LOGS_TV_ENTITY) is ConnectionLogEntity entity)
            {
                LogEntityMenu m = new LogEntityMenu(Engine, entity, tvLogs);
                m.Refresh = RefreshData;
                m.Popup();
            }
        }

        private void OnDateSelected(object sender, EventArgs args)
        {
            // Keeps the range ordered by moving the end date up to the start date. Example: a
            // start of 10:00 and an end of 09:00 change the end to 10:00 before the reload.
            if (dtsDateMax.Date < dtsDateMin.Date)
            {
                dtsDateMax.Date = dtsDateMin.Date;
            }

            RefreshData();
        }

        private void OnDateKindChange(object sender, EventArgs args)
        {
            // The option is stored before the reload because AppendListToView reads it to choose
            // between UTC and local date text.
            OptionManager.Options.FreConnectionLogListGridDateKind = cbDateKind.GetSelectedValue<ConnectionLogGridDateKind>();
            RefreshData();
        }

        // Hub log specific, it might not be the hub that's used
        // OR the user did already fetch all logs.
        private void OnEdgeReached(object sender, EdgeReachedArgs args)
        {
            if(hubLogSubDataSource is null)
            {
                return;
            }

            if (args.P0 != PositionType.Bottom)
            {
                return;
            }

            if (isHubAllSortedLogsFetched)
            {
                return;
            }

            // Get current position to scroll to after append new entry
            storeLogs.IterNthChild(out TreeIter row, storeLogs.IterNChildren() - 1);

            // LoadHubBatchLogs may set isHubAllSortedLogsFetched, so the flag is tested again
            // after the call.
            IEnumerable<ConnectionLogEntity> dataTableEntriesToAppend = LoadHubBatchLogs();
            if (!isHubAllSortedLogsFetched)
            {
                AppendListToView(dataTableEntriesToAppend);
            }
            else
            {
                // Was completed while running LoadHubBatchLogs()
                // We should check local cache
                List<ConnectionLogEntity> results = hubLogSubDataSource.GetConnectionLogs(GetLogFilter(), hubLogLastTick).Concat(dataTableEntriesToAppend).ToList();
                AppendListToView(results);
            }

            // Scrolls to the row that was last before the append, placing it a quarter of the way
            // down the visible area.
            tvLogs.ScrollToCell(storeLogs.GetPath(row), null, true, 0.25F, 0);

        }

        /// <summary>
        /// Activating the recording column of a row with a non-empty RecordingID raises
        /// OnGoToRecordings on an RDMSConnectionDataSource and does nothing on any other data
        /// source. Activating any other column opens the entry through LogActions.ViewLogEntry.
        /// </summary>
        private void OnEditLogEntry(object sender, RowActivatedArgs args)
        {
            if (!tvLogs.Selection.GetSelected(out ITreeModel model, out TreeIter row) || model.GetValue(row, LOGS_TV_ENTITY) is not ConnectionLogEntity entity)
            {
                return;
            }

            if (args.Column == tvLogs.Columns[LOGS_TV_RECORDING] && entity.RecordingID is { } recordingId && recordingId != Guid.Empty)
            {
                if (ConnectionManager.DataSource is not RDMSConnectionDataSource)
                {
                    return;
                }

                OnGoToRecordings?.Invoke(this, new GoToRecordingsEventArgs(entity.RecordingID.Value));
                return;
            }

            LogActions.ViewLogEntry(Engine, entity);
        }

        private void OnInsertLogComment(object sender, EventArgs e)
        {
            // Reloads afterwards so the list reflects whatever AddLogComment added.
            ActionManager.AddLogComment(Engine, connection);
            RefreshData();
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            RefreshData();
        }

        /// <summary>
        /// The hub path does not touch the timer. The other path disables the timer while loading
        /// and re-enables it in finally with the interval from the options, even after the early
        /// return for a null connection or after an error.
        /// </summary>
        private void RefreshData()
        {
            if (DataSourceManager.IsHub)
            {
                if (connection is null)
                {
                    return;
                }

                // Header sorting is turned off and the store is set to GTK's unsorted sort column
                // id (-2), so rows stay in the order in which the batches arrive.
                tvLogs.HeadersClickable = false;
                storeLogs.SetSortColumnId(-2, SortType.Ascending);

                // Hub Specific if hub log batch is used
                isHubAllSortedLogsFetched = false;
                // Resetting the flag and the cursor makes LoadHubBatchLogs start again from the
                // first batch for the current filter.
                hubLogLastTick = string.Empty;

                // Load batch logs for Hub
                storeLogs.Clear();
                AppendListToView(LoadHubBatchLogs());

                SetControlStates();
                return;
            }

            timerRefresh.Enabled = false;

            try
            {
                storeLogs.Clear();
                if (connection is null)
                {
                    return;
                }

                List<ConnectionLogEntity> dataTable;
                // Live-session mode lists the connection's opened sessions without any date
                // filter; otherwise GetLog is queried with the range from GetLogFilter.
                if (chkShowLiveSession.Active)
                {
                    dataTable = ConnectionManager.DataSource.Log.GetOpenedConnectionInfo(Engine, connection.ID).ToList();
                }
                else
                {
                    LogFilter logFilter = GetLogFilter();
                    dataTable = ConnectionManager.DataSource.Log.GetLog(logFilter).ToList();
                }

                // Entries with MessageType 133 or 134 are kept only while the user-specific
                // settings check box is active.
                if (dataTable.Count > 0 && !chkShowUserSpecificSettingsLogs.Active)
                {
                    dataTable = dataTable.Where(c => c.MessageType != 133 && c.MessageType != 134).ToList();
                }

                AppendListToView(dataTable);
            }
            catch (Exception ex)
            {
                // An error leaves the list empty; a TryGoOfflineException is dropped without
                // logging, and any other exception is logged silently.
                storeLogs.Clear();

                if (ex is TryGoOfflineException)
                {
                    return;
                }

                LogManager.LogSilentError(ex, true);
            }
            finally
            {
                timerRefresh.Interval = OptionManager.Options.OpenedConnectionAutoRefreshInterval;
                timerRefresh.Enabled = true;
                SetControlStates();
            }
        }

        /// <summary>
        /// Appends one storeLogs row per entity. The order of the values must match the store's
        /// columns, with the entity itself at index 12 (LOGS_TV_ENTITY) for the selection and menu
        /// code. The date cells use the UTC times only for the UserUtcTime option and the local
        /// times for every other kind.
        /// </summary>
        private void AppendListToView(IEnumerable<ConnectionLogEntity> dataTable)
        {
            dataTable.ForEach(entity =>
            {
                storeLogs.AppendValues(entity.Message,
                    entity.Prompt,
                    OptionManager.Options.FreConnectionLogListGridDateKind == ConnectionLogGridDateKind.UserUtcTime
                        ? entity.StartDateTimeUTC.ToText(false)
                        : entity.StartDateTime.ToText(false),
                    OptionManager.Options.FreConnectionLogListGridDateKind == ConnectionLogGridDateKind.UserUtcTime
                        ? entity.EndDateTimeUTC.ToText(false)
                        : entity.EndDateTime.ToText(false),
                    GetRecordingIcon(entity),
                    entity.ActiveTimeText,
                    entity.DurationText,
                    entity.ClosePrompt,
                    entity.LoggedUserName,
                    entity.Username,
                    entity.MachineName,
                    entity.ConnectionTypeName,
                    entity,
                    entity.TicketNumber,
                    entity.ConnectionUsername);
            });
        }

        /// <summary>
        /// On a hub data source, only the picker dates are set, and both are null while show-all is
        /// active. Other data sources get the connection ID and a range derived from the time-frame
        /// combo and the pickers, which is placed in the local or the UTC fields according to the
        /// date kind.
        /// </summary>
        private LogFilter GetLogFilter()
        {
            if (DataSourceManager.IsHub)
            {
                return new LogFilter
                {
                    StartDate = !chkShowAllLogs.Active ? dtsDateMin.DateValue : null,
                    EndDate = !chkShowAllLogs.Active ? dtsDateMax.DateValue : null
                };
            }

            LogFilter filter = new LogFilter
            {
                ConnectionID = connection.ID,
                StartDate = default,
                EndDate = default,
                StartDateUTC = default,
                EndDateUTC = default
            };

            DateTime? startDate = dtsDateMin.Date;
            DateTime? endDate = dtsDateMax.Date;

            switch (cbDateKind.GetSelectedValue<ConnectionLogGridDateKind>())
            {
                case ConnectionLogGridDateKind.UserLocalTime:
                    filter.StartDate = BusinessHelper.GetStartDate(SelectedDateFilter, startDate);
                    filter.EndDate = BusinessHelper.GetEndDate(SelectedDateFilter, endDate);

                    break;
                // Example: with UtcTime, the local start from the pickers is converted to UTC
                // before it goes into StartDateUTC, whereas UserUtcTime puts the same values into
                // the UTC fields unconverted.
                case ConnectionLogGridDateKind.UtcTime:
                    filter.StartDateUTC = BusinessHelper.GetStartDate(SelectedDateFilter, startDate).ConvertLocalTimeToUtc();
                    filter.EndDateUTC = BusinessHelper.GetEndDate(SelectedDateFilter, endDate).ConvertLocalTimeToUtc();

                    break;
                case ConnectionLogGridDateKind.UserUtcTime:
                    filter.StartDateUTC = BusinessHelper.GetStartDate(SelectedDateFilter, startDate);
                    filter.EndDateUTC = BusinessHelper.GetEndDate(SelectedDateFilter, endDate);
                    break;
                // Server local time leaves all four date fields at their default values.
                case ConnectionLogGridDateKind.ServerLocalTime:
                    break;
            }

            return filter;
        }

        /// <summary>
        /// Saves the current control values into the options and then sets what is enabled and
        /// visible. Reloads end here, so the saved options follow the last loaded state.
        /// </summary>
        private void SetControlStates()
        {
            BaseConnectionDataSource ds = Engine.DataSource;
            bool limited = RegistrationManager.IsLimitedMode(Engine);

            OptionManager.Options.ShowLiveSession = chkShowLiveSession.Active;
            OptionManager.Options.LogConnectionDateFilterGetAll = chkShowAllLogs.Active;
            OptionManager.Options.LogConnectionDateFilter = cbTimeFrame.GetSelectedValue<DateFilter>();
            OptionManager.Options.FreConnectionLogListGridDateKind = cbDateKind.GetSelectedValue<ConnectionLogGridDateKind>();

            // The time frame and the date kind are disabled while show-all is active; the time
            // frame is also disabled while live sessions are shown.
            cbTimeFrame.Sensitive = ds is not null && ds.Log.IsSupported && !chkShowLiveSession.Active && !limited && !chkShowAllLogs.Active;
            chkShowAllLogs.Visible = ds is not null && ds.IsHub;
            cbDateKind.Sensitive = ds is not null && ds.Log.IsSupported && !limited && !chkShowAllLogs.Active;
            butRefresh.Sensitive = ds is not null && ds.Log.IsSupported;
            tvLogs.Sensitive = ds is not null && ds.Log.IsSupported && !limited;
            chkShowLiveSession.Visible = SupportLogClose;

            // User-specific settings entries can be offered only when the data source supports
            // user overrides and those logs, and when neither user vault mode nor the PAM vault is
            // current.
            var isSupportedDataSource = Engine?.DataSource is not null
                                        && Engine.DataSource.Security.IsConnectionUserOverrideSupported
                                        && Engine.DataSource.Log.IsUserSpecificSettingsLogsSupported
                                        && !Engine.DataSource.UserVaultMode
                                        && !PamVaultManager.IsCurrent;

            chkShowUserSpecificSettingsLogs.Visible = isSupportedDataSource;

            // The pickers are editable only for the CustomDate time frame, and only when neither
            // live sessions nor show-all is active.
            bool showCustomDate = cbTimeFrame.GetSelectedValue<DateFilter>() == DateFilter.CustomDate && !(chkShowLiveSession.Active || chkShowAllLogs.Active);
            dtsDateMin.Sensitive = showCustomDate;
            dtsDateMax.Sensitive = showCustomDate;

            butInsertLogComment.Sensitive = Engine is not null
                                            && Engine.Security.CanEdit(connection).Result
                                            && !limited;
            butInsertLogComment.Visible = ds is not null && ds.Log.IsInsertLogCommentSupported;

            OptionManager.SaveOptions(false);
        }

        /// <summary>
        /// Signal handler: every sender updates the control states, and the listed senders also
        /// trigger a reload, because they change which entries are loaded or how they are shown.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
            if (sender == chkShowAllLogs ||
                sender == butInsertLogComment ||
                sender == cbDateKind ||
                sender == chkShowUserSpecificSettingsLogs ||
                sender == chkShowLiveSession)
            {
                RefreshData();
            }
        }

        /// <summary>
        /// Elapsed runs on a thread-pool thread, so the reload is handed to ThreadManager.Invoke;
        /// it reloads only while live sessions are shown.
        /// </summary>
        private void TimerRefresh_Tick(object sender, EventArgs args)
        {
            if (chkShowLiveSession.Active)
            {
                ThreadManager.Invoke(RefreshData, false, false);
            }
        }
    }
}
