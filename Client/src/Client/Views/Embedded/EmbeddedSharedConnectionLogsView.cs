/*
 * Shows the connection activity logs of the current data source in a filterable, sortable GTK
 * grid. The grid has filter combos, a date range picked through one shared popover calendar, and a
 * right-click menu of log actions. Filter widgets are read through properties that turn blank text
 * into null, and GetLogFilter gathers them into a LogFilter whose date fields depend on whether
 * the source is a hub and on the chosen date kind. Report items are appended in reverse order into
 * storeLogs, and each row keeps the item itself in its last column for sorting and menu actions.
 * Paging state drives the page label and the Next and Previous buttons only for BRAROVAN sources.
 * Once CurrentDataSourceID differs from the ID captured at construction, the view disables itself,
 * and search, row activation and right-click do nothing.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.ApiWrapper.Models.Reports;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System;
using System.Linq;

namespace Client.Views.Embedded
{
    public partial class EmbeddedSharedConnectionLogsView : BaseEmbeddedView
    {
        #region Attributes

        /// <summary>
        /// These widgets are assigned by builder.Autoconnect in the constructor, so they are null
        /// before that call. Each ListStore backs the ComboBox or grid with the matching name.
        /// </summary>
        [Builder.Object] private readonly ComboBox cbDateFilter;
        [Builder.Object] private readonly ListStore storeDateFilter;
                [Builder.Object] private readonly Button butDateMin;
                [Builder.Object] private readonly Button butDateMax;
                [Builder.Object] private readonly ComboBox cbUsername;
                [Builder.Object] private readonly ListStore storeUsername;
                [Builder.Object] private readonly ComboBox cbMessage;
                [Builder.Object] private readonly ListStore storeMessage;
                [Builder.Object] private readonly ComboBox cbMachineName;
                [Builder.Object] private readonly ListStore storeMachineName;
                [Builder.Object] private readonly Label lblFolder;
                [Builder.Object] private readonly ComboBox cbFolder;
                [Builder.Object] private readonly ListStore storeFolder;
                [Builder.Object] private readonly ComboBox cbOnOpenComment;
                [Builder.Object] private readonly ListStore storeOnOpenComment;
                [Builder.Object] private readonly ComboBox cbOnCloseComment;
                [Builder.Object] private readonly ListStore storeOnCloseComment;
                [Builder.Object] private readonly Label lblTicketNumber;
                [Builder.Object] private readonly Entry txtTicketNumber;
                [Builder.Object] private readonly ComboBox cbDateKind;
                [Builder.Object] private readonly ListStore storeDateKind;
                [Builder.Object] private readonly CheckButton chkShowUserSpecificSettingsLogs;
                [Builder.Object] private readonly CheckButton chkAllRepositories;
                [Builder.Object] private readonly Label lblNbLogs;
                [Builder.Object] private readonly Label lblPageXofY;
                [Builder.Object] private readonly Button butSearch;
                /// <summary>
                /// Rows are written to storeLogs, while tvLogs reads rows through its Model, and
                /// sortLogs carries the custom comparers registered in the constructor.
                /// </summary>
                [Builder.Object] private readonly TreeView tvLogs;
                [Builder.Object] private readonly TreeModelSort sortLogs;
                [Builder.Object] private readonly ListStore storeLogs;
                [Builder.Object] private readonly SizeGroup sgDate;
                [Builder.Object] private readonly Popover popOverDateSelection;
                [Builder.Object] private readonly Calendar calDateSelection;
                [Builder.Object] private readonly Menu menuRightClick;
                [Builder.Object] private readonly MenuItem mnuFocusConnection;
                [Builder.Object] private readonly MenuItem mnuViewLogEntry;
                [Builder.Object] private readonly MenuItem mnuViewLogOpenPrompt;
                [Builder.Object] private readonly MenuItem mnuViewLogClosePrompt;
                [Builder.Object] private readonly MenuItem mnuEditLogEntryComment;
                [Builder.Object] private readonly MenuItem mnuEditLogOpenPrompt;
                [Builder.Object] private readonly MenuItem mnuEditLogClosePrompt;
                [Builder.Object] private readonly MenuItem mnuFlagAsClosed;
                [Builder.Object] private readonly MenuItem mnuRefresh;
                [Builder.Object] private readonly TreeViewColumn columnFolder;
                [Builder.Object] private readonly TreeViewColumn columnConnection;
                [Builder.Object] private readonly ComboBox cbPageSize;
                [Builder.Object] private readonly Box boxPaging;
                [Builder.Object] private readonly Button butNext;
                [Builder.Object] private readonly Button butPrevious;

        /// <summary>
        /// Data source ID captured at construction. SetControlStates and the event handlers compare
        /// currentDataSourceID with it to lock the view after the source changes.
        /// </summary>
        private readonly string originalDataSourceID;
        private string currentDataSourceID;
        /// <summary>
        /// Sentinel page size meaning "all logs". AddCbPageSize shows it as the All entry, and
        /// OnPageSizeChanged never saves it as the preferred page size.
        /// </summary>
        private const int PageSizeAll = 9999;
        private int pageSize = 100;
        private int currentPage = 1;
        /// <summary>
        /// Starts at 1 rather than 0, so the first BRAROVAN page count is ceil(1 / 100) = 1 and
        /// Next starts disabled. Sources other than BRAROVAN overwrite it with the number of rows
        /// added.
        /// </summary>
        private int totalLogCount = 1;
        /// <summary>
        /// The date bounds are set by OnDateChange for preset filters or by the calendar in
        /// OnDaySelected. StartDate and EndDate read them through ConnectionBusinessHelper.
        /// </summary>
        private DateTime endDateTime;
        private DateTime startDateTime;
        /// <summary>
        /// The hub batch fields are updated by LoadHubBatchLogs from the latest batch result.
        /// </summary>
        private HubLogSubDataSource hubLogSubDataSource;
        private bool isHubAllSortedLogsFetched;
        private string hubLogLastTick;

        /// <summary>
        /// Choices offered in cbPageSize. The last entry is the "all" sentinel.
        /// </summary>
        private int[] pageSizes = { 50, 100, 1000, PageSizeAll };

        /// <summary>
        /// Column indices of the combo stores: the display text is in column 0 and the typed value,
        /// such as a DateFilter, is in column 1.
        /// </summary>
        private const int COMBO_BOX_STRING = 0;
        private const int COMBO_BOX_ENUM = 1;
        /// <summary>
        /// Column indices of storeLogs. They must match the argument order of AppendValues in
        /// AddConnectionLogs and the sort IDs given to SetSortFunc.
        /// </summary>
        private const int LOGS_TV_FOLDER = 0;
        private const int LOGS_TV_CONNECTION = 1;
        private const int LOGS_TV_VAULT = 2;
        private const int LOGS_TV_MESSAGE = 3;
        private const int LOGS_TV_ON_OPEN_COMMENT = 4;
        private const int LOGS_TV_ON_CLOSE_COMMENT = 5;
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
        /// This column holds the ConnectionActivityLogReportItem object itself. Sorting, selection
        /// and menu actions read this object instead of the displayed text.
        /// </summary>
        private const int LOGS_TV_VALUE = 17;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates its own builder and passes it to the private constructor, which loads the widget
        /// tree from it.
        /// </summary>
        public EmbeddedSharedConnectionLogsView(ConnectionEngine engine)
            : this(engine, BuilderHelper.CreateBuilder())
        {
        }

        private EmbeddedSharedConnectionLogsView(ConnectionEngine engine, Builder builder)
            : base(engine, builder.GetRawOwnedObject("EmbeddedSharedConnectionLogsView"))
        {
            // Must run before any widget field is used. Every following line depends on the bound
            // widgets.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            BuilderHelper.Translate(this.menuRightClick);
            TreeViewExportHelper.AddTreeViewExportMenus(this.menuRightClick, this.tvLogs);

            this.originalDataSourceID = engine.DataSource.IDString;
            // The setter calls SetControlStates. Both IDs are equal here, so the view stays
            // sensitive and the control visibility is set up for this source.
            this.CurrentDataSourceID = engine.DataSource.IDString;

            // Hub and personal hub sources get a new empty Connection object.
            if (engine.DataSource.IsHub || engine.DataSource.IsHubPersonal)
            {
                Connection = new Connection();
            }

            // Sorts the Duration column by the item's numeric Duration rather than by the cell
            // contents. Rows without an item count as -1, so they come first in ascending order.
            this.sortLogs.SetSortFunc(9, (model, iter1, iter2) =>
                {
                    ConnectionLogEntity data1 = (model.GetValue(iter1, LOGS_TV_VALUE) as ConnectionActivityLogReportItem)?.ConnectionLogEntity;
                    ConnectionLogEntity data2 = (model.GetValue(iter2, LOGS_TV_VALUE) as ConnectionActivityLogReportItem)?.ConnectionLogEntity;
                    int id1 = data1?.Duration ?? -1;
                    int id2 = data2?.Duration ?? -1;
                    return id1.CompareTo(id2);
                }
            );

            // Same pattern for the active time column, compared as integers with -1 for rows that
            // have no item.
            this.sortLogs.SetSortFunc(8, (model, iter1, iter2) =>
            {
                ConnectionLogEntity data1 = (model.GetValue(iter1, LOGS_TV_VALUE) as ConnectionActivityLogReportItem)?.ConnectionLogEntity;
                ConnectionLogEntity data2 = (model.GetValue(iter2, LOGS_TV_VALUE) as ConnectionActivityLogReportItem)?.ConnectionLogEntity;
                int id1 = data1?.ActiveTime ?? -1;
                int id2 = data2?.ActiveTime ?? -1;
                return id1.CompareTo(id2);
            }
            );

            // The date cells hold formatted strings, so comparing the DateTime values from the
            // item keeps the order chronological. Rows with a missing date count as
            // DateTime.MinValue and sort first.
            this.sortLogs.SetSortFunc(6, (model, iter1, iter2) =>
            {
                ConnectionLogEntity data1 = (model.GetValue(iter1, LOGS_TV_VALUE) as ConnectionActivityLogReportItem)?.ConnectionLogEntity;
                ConnectionLogEntity data2 = (model.GetValue(iter2, LOGS_TV_VALUE) as ConnectionActivityLogReportItem)?.ConnectionLogEntity;
                DateTime id1 = data1?.CreationDate ?? DateTime.MinValue;
                DateTime id2 = data2?.CreationDate ?? DateTime.MinValue;
                return id1.CompareTo(id2);
            }
            );

            // Same pattern for the end date, so open logs without an EndDateTime sort before
            // closed ones in ascending order.
            this.sortLogs.SetSortFunc(7, (model, iter1, iter2) =>
            {
                ConnectionLogEntity data1 = (model.GetValue(iter1, LOGS_TV_VALUE) as ConnectionActivityLogReportItem)?.ConnectionLogEntity;
                ConnectionLogEntity data2 = (model.GetValue(iter2, LOGS_TV_VALUE) as ConnectionActivityLogReportItem)?.ConnectionLogEntity;
                DateTime id1 = data1?.EndDateTime ?? DateTime.MinValue;
                DateTime id2 = data2?.EndDateTime ?? DateTime.MinValue;
                return id1.CompareTo(id2);
            }
            );
            
            // Sorts by start date ascending by default, and sets the count label to "0" before any
            // data is loaded. LoadOptions runs last, once the sort and the label are in place.
            this.sortLogs.SetSortColumnId(6, SortType.Ascending);
            this.UpdateCount(0);
            
            this.LoadOptions();
        }

        /// <summary>
        /// Each assignment re-evaluates control states. Setting an ID other than the original one
        /// disables the whole view.
        /// </summary>
        public string CurrentDataSourceID
        {
            get
            {
                return currentDataSourceID;
            }
            set
            {
                currentDataSourceID = value;
                SetControlStates();
            }
        }

        #endregion
        #region Properties

        /// <summary>
        /// Returns null when no row is selected. The iter comes from tvLogs.Model, so the value is
        /// read from the model the view shows, not directly from storeLogs.
        /// </summary>
        private ConnectionLogEntity CurrentConnectionLog
        {
            get
            {
                TreeIter iter;

                if (!this.tvLogs.Selection.GetSelected(out iter)) return null;

                return ((ConnectionActivityLogReportItem)this.tvLogs.Model.GetValue(iter, LOGS_TV_VALUE)).ConnectionLogEntity;
            }
        }

        /// <summary>
        /// Walks every row of storeLogs and collects only the rows whose value column is a
        /// ConnectionLogEntity. Returning false from the callback keeps Foreach going.
        /// </summary>
        private ConnectionLogEntity[] ConnectionLogs
        {
            get
            {
                var logsList = new System.Collections.Generic.List<ConnectionLogEntity>();

                this.storeLogs.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, LOGS_TV_VALUE) is ConnectionLogEntity log)
                    {
                        logsList.Add(log);
                    }
                    return false; //continue in the loop
                });
                return logsList.ToArray();
            }
        }

        /// <summary>
        /// Falls back to Today when nothing is selected in cbDateFilter. Otherwise it reads the
        /// enum from column 1 of the active entry.
        /// </summary>
        private DateFilter DateFilter
        {
            get
            {
                TreeIter iter;
                if (!cbDateFilter.GetActiveIter(out iter)) return DateFilter.Today;
                return (DateFilter)storeDateFilter.GetValue(iter, COMBO_BOX_ENUM);
            }
        }

        /// <summary>
        /// Null when all logs are shown. Otherwise the bound is derived from the selected filter
        /// and startDateTime, and EndDate does the same with endDateTime.
        /// </summary>
        private DateTime? StartDate
        {
            get
            {
                return ShowAllLogs ? null : ConnectionBusinessHelper.GetStartDate(this.DateFilter, this.startDateTime);
            }
        }

        private DateTime? EndDate
        {
            get
            {
                return ShowAllLogs ? null : ConnectionBusinessHelper.GetEndDate(this.DateFilter, this.endDateTime);
            }
        }

        /// <summary>
        /// This property and the text filter properties below map empty text to null, so LogFilter
        /// receives null for criteria the user left blank.
        /// </summary>
        private string GroupName
        {
            get
            {
                return string.IsNullOrEmpty(this.cbFolder.Entry.Text) ? null : this.cbFolder.Entry.Text;
            }
        }

        private string MachineName
        {
            get
            {
                return string.IsNullOrEmpty(this.cbMachineName.Entry.Text) ? null : this.cbMachineName.Entry.Text;
            }
        }

        private string Message
        {
            get
            {
                return string.IsNullOrEmpty(this.cbMessage.Entry.Text) ? null : this.cbMessage.Entry.Text;
            }
        }

        private string OnCloseComments
        {
            get
            {
                return string.IsNullOrEmpty(this.cbOnCloseComment.Entry.Text) ? null : this.cbOnCloseComment.Entry.Text;
            }
        }

        private string OnOpenComments
        {
            get
            {
                return string.IsNullOrEmpty(this.cbOnOpenComment.Entry.Text) ? null : this.cbOnOpenComment.Entry.Text;
            }
        }

        private string TicketNumber
        {
            get
            {
                return string.IsNullOrEmpty(this.txtTicketNumber.Text) ? null : this.txtTicketNumber.Text;
            }
        }

        private string UserName
        {
            get
            {
                return string.IsNullOrEmpty(this.cbUsername.Entry.Text) ? null : this.cbUsername.Entry.Text;
            }
        }

        #endregion

        /// <summary>
        /// Loads the log data as soon as the base connect has run, and always reports success.
        /// </summary>
        public override bool Connect()
        {
            base.Connect();
            this.RefreshData();
            return true;
        }

        public override void FocusContent()
        {
            base.FocusContent();
            EmbeddedViewManager.FocusSharedConnectionLogs();
        }

        /// <summary>
        /// Wraps RefreshData in the wait indicator. OnPageSizeChanged uses it when "All" is chosen
        /// on a BRAROVAN source.
        /// </summary>
        private async void FetchAndLoadAllLogsForExport()
        {
            UIManager.ShowWaitProgress(UIResources.lblLoading);
            this.RefreshData();
            UIManager.HideWaitProgress();
        }

        #region LoadData

        /// <summary>
        /// A ConnectionID without a value gives an empty string from Nullable ToString, so such
        /// items return false. Otherwise access means the engine can resolve the connection by its
        /// ID.
        /// </summary>
        private bool HasAccess(ConnectionActivityLogReportItem dataRow)
        {
            var connectionId = dataRow.ConnectionID.ToString();

            if (string.IsNullOrEmpty(connectionId)) return false;
            
            return Engine.FindConnection(connectionId) is not null;
        }

        /// <summary>
        /// Fetches one batch of hub logs with the current filter and an empty second argument, then
        /// turns the result into report items.
        /// </summary>
        private SortableBindingList<ConnectionActivityLogReportItem> LoadHubBatchLogs()
        {
            var logFilter = this.GetLogFilter();
            (ConnectionLogEntity[] logs, bool isHubAllLogsSortedFetched, string hubLogLastTick) result = this.hubLogSubDataSource.GetRepositoryLogsBatch(logFilter, "");

            // Records whether the whole sorted log set has now been fetched.
            this.isHubAllSortedLogsFetched = result.isHubAllLogsSortedFetched;
            // An empty tick in the result keeps the previous value, so the last known tick is not
            // lost.
            this.hubLogLastTick = string.IsNullOrEmpty(result.hubLogLastTick) ? this.hubLogLastTick : result.hubLogLastTick;

            return new SortableBindingList<ConnectionActivityLogReportItem>(result.logs.ToConnectionActivityLogReportItems(Engine));
        }

        /// <summary>
        /// A null list leaves the grid untouched. Otherwise the grid is cleared and refilled.
        /// </summary>
        private void LoadConnectionLogList(SortableBindingList<ConnectionActivityLogReportItem> connectionLogs)
        {
            using var _ = DebugStopwatchManager.Create();

            if (connectionLogs == null) return;

            var current = this.CurrentConnectionLog;
            this.storeLogs.Clear();
            this.AddConnectionLogs(connectionLogs);
        }

        /// <summary>
        /// Iterates from the last item to the first, so the rows are appended in reverse list
        /// order. Items without a ConnectionID are skipped and not counted. For example, 5 items of
        /// which 2 have no ID add 3 rows.
        /// </summary>
        private void AddConnectionLogs(SortableBindingList<ConnectionActivityLogReportItem> connectionLogs)
        {
            int logCount = 0;
            for (int i = connectionLogs.Count - 1; i > -1; i--)
            {
                var log = connectionLogs[i];

                if (log.ConnectionID.HasValue)
                {
                    this.storeLogs.AppendValues(
                        log.GroupName,
                        log.ConnectionName,
                        log.RepositoryName,
                        log.Message,
                        log.Prompt,
                        log.ClosePrompt,
                        log.StartDateTime.FormatDateTime(),
                        log.EndDateTime.FormatDateTime(),
                        log.ActiveTime,
                        log.Duration,
                        log.Username,
                        log.LoggedUserName,
                        log.ConnectionUsername,
                        log.TicketNumber,
                        log.MachineName,
                        log.ConnectionTypeName,
                        log.ID.ToString(),
                        log
                        );
                    logCount++;
                }
            }

            // For BRAROVAN the total is left as it is, since it drives the page count in
            // SetControlStates. Other sources count only the rows actually added.
            if (!Engine.DataSource.IsBrarovan)
            {
                this.totalLogCount = logCount;
            }
        }

        /// <summary>
        /// Builds the BRAROVAN query from the page number and size, the selected date filter and
        /// the LogFilter.
        /// </summary>
        private ActivityLogQueryParameters BuildActivityLogQueryFromFilter(LogFilter logFilter, int page, int size)
        {
            var brarovanQueryParameters = new ActivityLogQueryParameters()
            {
                PageNumber = page,
                PageSize = size,
                DateFilter = (int)cbDateFilter.GetSelectedValue<DateFilter>(-1),
            };

            // The dates come only from the UTC fields, formatted as yyyy-MM-dd, so they are set
            // only when GetLogFilter filled StartDateUTC or EndDateUTC. The LocalTime and
            // ServerLocalTime kinds send no FromDate or ToDate.
            brarovanQueryParameters.FromDate = logFilter.StartDateUTC?.ToString("yyyy-MM-dd");
            brarovanQueryParameters.ToDate = logFilter.EndDateUTC?.ToString("yyyy-MM-dd");
            brarovanQueryParameters.MessageTypes = logFilter.MessageTypes.Select(type => (int)type).ToArray();
            // A blank repository ID sends no vault restriction. Otherwise the query carries a
            // one-element array with that ID.
            brarovanQueryParameters.VaultIds = string.IsNullOrWhiteSpace(logFilter.RepositoryID) ? null : [logFilter.RepositoryID];
            
            return brarovanQueryParameters;
        }

        /// <summary>
        /// Gathers the text filters, then decides the repository scope and which date fields to
        /// fill based on the source type and the date kind.
        /// </summary>
        private LogFilter GetLogFilter()
        {
            var dataSource = this.Engine.DataSource;

            var filter = new LogFilter()
            {
                MachineName = MachineName,
                UserName = UserName,
                GroupName = GroupName,
                Message = Message,
                Prompt = OnOpenComments,
                ClosePrompt = OnCloseComments,
                TicketNumber = TicketNumber,
            };

            // The repository is restricted unless "all repositories" is checked. Hub sources are
            // always restricted to their own repository, whatever the checkbox says.
            if (!ShowAllVaults || dataSource.IsHub || dataSource.IsHubPersonal)
            {
                filter.RepositoryID = dataSource.RepositoryID;
            }

            if (dataSource.IsHub || dataSource.IsHubPersonal)
            {
                // Hub sources always use the local StartDate and EndDate, which are null when all
                // logs are shown.
                filter.StartDate = ShowAllLogs ? null : this.StartDate;
                filter.EndDate = ShowAllLogs ? null : this.EndDate;
                return filter;
            }
            else
            {
                // All four date fields are cleared first, so only the fields that belong to the
                // chosen kind end up set.
                filter.StartDate = null;
                filter.EndDate = null;
                filter.StartDateUTC = null;
                filter.EndDateUTC = null;

                var kind = cbDateKind.GetSelectedValue<ConnectionLogGridDateKind>(-1);
                switch (kind)
                {
                    case ConnectionLogGridDateKind.LocalTime:
                        filter.StartDate = this.StartDate;
                        filter.EndDate = this.EndDate;
                        break;
                    case ConnectionLogGridDateKind.LocalTimeInUTC:
                        // The user's local bounds are converted to UTC. For UTC, the same bounds
                        // are passed unchanged and read as UTC values.
                        filter.StartDateUTC = DateUtils.ConvertLocalTimeToUtc(this.StartDate);
                        filter.EndDateUTC = DateUtils.ConvertLocalTimeToUtc(this.EndDate);
                        break;
                    case ConnectionLogGridDateKind.UTC:
                        filter.StartDateUTC = this.StartDate;
                        filter.EndDateUTC = this.EndDate;
                        break;

                    // ServerLocalTime and any unknown kind leave every date null, so no date
                    // restriction is applied here.
                    default:
                    case ConnectionLogGridDateKind.ServerLocalTime:
                        break;
                }
                return filter;
            }
        }

        #endregion

        #region Controls

        public bool ShowAllVaults => this.chkAllRepositories.Active;

        /// <summary>
        /// True only when the selected date filter value is a StringTag whose Value is "all". A
        /// DateFilter enum value never matches.
        /// </summary>
        public bool ShowAllLogs => cbDateFilter.GetSelectedValue<object>(-1) is StringTag { Value: "all" };

        /// <summary>
        /// Updates sensitivity, visibility and paging controls for the current state.
        /// </summary>
        private void SetControlStates()
        {
            // After the data source has changed, the whole view is made insensitive and nothing
            // else is updated.
            if (this.originalDataSourceID != currentDataSourceID)
            {
                this.Sensitive = false;
                return;
            }

            // The date buttons are enabled only when the Custom date filter is selected.
            bool sensitive = cbDateFilter.GetSelectedValue<object>(-1) is DateFilter.Custom;
            this.butDateMin.Sensitive = this.butDateMax.Sensitive = sensitive;

            var dataSource = Engine.DataSource;

            this.lblTicketNumber.Visible = dataSource.Log.IsTicketNumberSupported;
            this.txtTicketNumber.Visible = dataSource.Log.IsTicketNumberSupported;
            this.cbFolder.Visible = dataSource.Log.IsFolderAndConnectionVisible;

            if (this.Engine.DataSourceSettings is not null)
            {
                // The user-specific settings checkbox is shown only when the log supports it, user
                // overrides are enabled for the engine, and the settings allow user-specific
                // settings.
                this.chkShowUserSpecificSettingsLogs.Visible = ConnectionManager.DataSource.Log.IsUserSpecificSettingsLogsSupported && ConnectionOverrideManager.ConnectionUserOverrideEnabled(this.Engine) && ConnectionManager.DataSourceSettings.AllowUserSpecificSettings;
            }

            this.butSearch.Sensitive = true;

            if (dataSource.IsBrarovan)
            {
                // For example, 250 logs with a page size of 100 give ceil(2.5) = 3 pages. The
                // label then reads page 1 of 3, and Next stays enabled while currentPage < 3.
                var totalPages = Math.Ceiling(totalLogCount / (double)pageSize);
                // Zero logs give 0 pages, and Math.Max turns that into 1 so the label never shows
                // 0 pages.
                lblPageXofY.Text = string.Format(UIResources.lblPageXofY, currentPage, Math.Max(1, totalPages));
                this.butNext.Sensitive = currentPage < totalPages;
                this.butPrevious.Sensitive = currentPage > 1;
            }
            else
            {
                // Paging controls exist only for BRAROVAN. Other sources load everything in one pass.
                this.boxPaging.Visible = false;
            }
        }

        /// <summary>
        /// The label text is the count, a space, and the localized "logs" word.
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
        /// Recomputes the bounds when a preset date filter is chosen. "All" and Custom return
        /// early, so the custom dates the user picked are kept.
        /// </summary>
        private void OnDateChange(object sender, EventArgs args)
        {
            try
            {
                if (this.ShowAllLogs) return;
                var dateFilter = this.DateFilter;
                if (dateFilter == DateFilter.Custom) return;

                // When the helper gives no bound for the filter, the current local time is used
                // instead.
                this.startDateTime = BusinessHelper.GetStartDate(dateFilter) ?? DateTime.Now.ToLocalTime();
                this.butDateMin.Label = this.startDateTime.FormatDate();

                this.endDateTime = BusinessHelper.GetEndDate(dateFilter) ?? DateTime.Now.ToLocalTime();
                this.butDateMax.Label = this.endDateTime.FormatDate();
            }
            finally
            {
                // Runs even after an early return, so the date buttons follow the new selection in
                // every case.
                this.SetControlStates();
            }
        }

        /// <summary>
        /// The start and end buttons share one popover and one calendar. RelativeTo records which
        /// button opened it, and OnDaySelected reads that to choose which bound to set.
        /// </summary>
        private void OnStartDate(object sender, EventArgs args)
        {
            this.calDateSelection.Date = this.startDateTime;
            this.popOverDateSelection.RelativeTo = this.butDateMin;
            this.popOverDateSelection.Popup();
        }

        private void OnEndDate(object sender, EventArgs args)
        {
            this.calDateSelection.Date = this.endDateTime;
            this.popOverDateSelection.RelativeTo = this.butDateMax;
            this.popOverDateSelection.Popup();
        }

        /// <summary>
        /// Only the end button counts as "end". Any other anchor updates the start bound.
        /// </summary>
        private void OnDaySelected(object sender, EventArgs args)
        {
            if (this.popOverDateSelection.RelativeTo == this.butDateMax)
            {
                this.endDateTime = this.calDateSelection.Date;
                this.butDateMax.Label = this.endDateTime.FormatDate();
            }
            else
            {
                this.startDateTime = this.calDateSelection.Date;
                this.butDateMin.Label = this.startDateTime.FormatDate();
            }
            this.popOverDateSelection.Hide();
        }

        /// <summary>
        /// Refreshes the data first, then calls the AddLog…Filter methods for the message text and
        /// the open and close comment texts.
        /// </summary>
        private void OnSearch(object sender, EventArgs args)
        {
            if (this.currentDataSourceID != this.originalDataSourceID) return;

            this.RefreshData();

            this.AddLogMessageFilter();
            this.AddLogOnOpenCommentsFilter();
            this.AddLogOnCloseCommentsFilter();
        }

        /// <summary>
        /// Sets the visibility and sensitivity of each menu item from the selected log before the
        /// menu shows.
        /// </summary>
        private void OnMenuPopUp(object sender, PoppedUpArgs args)
        {
            ConnectionLogEntity log = this.CurrentConnectionLog;

            // The connection-related items need a non-empty ConnectionID. The editing items also
            // need AllowLogCommentsEditing in the data source settings.
            bool isConnectionLogVisible = log?.ConnectionID != null && log.ConnectionID != Guid.Empty;
            this.mnuViewLogClosePrompt.Visible = isConnectionLogVisible;
            this.mnuViewLogOpenPrompt.Visible = isConnectionLogVisible;
            this.mnuViewLogEntry.Visible = log != null;
            this.mnuFocusConnection.Visible = isConnectionLogVisible;
            this.mnuFlagAsClosed.Visible = isConnectionLogVisible;
            this.mnuEditLogEntryComment.Visible = this.mnuEditLogOpenPrompt.Visible = this.mnuEditLogClosePrompt.Visible = ConnectionManager.DataSourceSettings.AllowLogCommentsEditing && isConnectionLogVisible;
            if (log == null) return;

            var conn = Engine.FindConnection(log.ConnectionID.ToString());
            bool isConnCanModify = false;
            if (conn != null)
            {
                // Blocks on the CanEdit task. Editing also needs the log's own CanModify flag.
                isConnCanModify = Engine.Security.CanEdit(conn).Result && log.CanModify;
            }

            // Because && binds tighter than ||, the item is enabled either when no connection was
            // found and the log CanModify, or when the log has no end date, the engine is online
            // and the connection is editable.
            this.mnuFlagAsClosed.Sensitive = conn == null && log.CanModify || (!log.EndDateTime.HasValue && (!Engine.IsOffline)) && isConnCanModify;

            this.mnuEditLogEntryComment.Sensitive = !Engine.IsOffline && isConnCanModify;
            this.mnuEditLogOpenPrompt.Sensitive = !Engine.IsOffline && isConnCanModify;
            // A close prompt can be edited only on a log that already has an end date.
            this.mnuEditLogClosePrompt.Sensitive = !Engine.IsOffline && isConnCanModify && log.EndDateTime.HasValue;
        }

        private void OnRowActivate(object sender, RowActivatedArgs args)
        {
            if (this.currentDataSourceID != this.originalDataSourceID) return;
            TreeIter iter;

            if (!this.tvLogs.Selection.GetSelected(out iter)) return;
            // Rows whose value is not a report item with a log entity are ignored.
            if (!((this.tvLogs.Model.GetValue(iter, LOGS_TV_VALUE) as ConnectionActivityLogReportItem)?.ConnectionLogEntity is ConnectionLogEntity data)) return;
            LogActions.ViewLogEntry(Engine, data);
        }

        private void OnButtonRelease(object sender, ButtonReleaseEventArgs args)
        {
            if (this.currentDataSourceID != this.originalDataSourceID) return;

            // Button 3 is the right mouse button. The menu opens only when a row is selected.
            if (args.Event.Button != 3) return;
            if (this.CurrentConnectionLog == null) return;

            this.menuRightClick.Popup();
        }

        private void OnEditLogClosePrompt(object sender, EventArgs args)
        {
            LogActions.EditLogClosePrompt(this.CurrentConnectionLog);
        }

        private void OnEditLogEntryComment(object sender, EventArgs args)
        {
            LogActions.EditLogEntryComment(Engine, this.CurrentConnectionLog);
        }

        private void OnEditLogOpenPrompt(object sender, EventArgs args)
        {
            LogActions.EditLogOpenPrompt(this.CurrentConnectionLog);
        }

        /// <summary>
        /// Refreshes afterwards so the grid shows the log as closed.
        /// </summary>
        private void OnFlagAsClosed(object sender, EventArgs args)
        {
            LogActions.FlagAsClosed(Engine, this.CurrentConnectionLog);
            this.RefreshData();
        }

        private void OnFocusConnection(object sender, EventArgs args)
        {
            // The connection is selected in the main form only when the log carries a
            // ConnectionID.
            ConnectionLogEntity log = this.CurrentConnectionLog;
            if (log != null && log.ConnectionID != null)
            {
                UIManager.FrmMain.SelectConnection(this.Engine.FindConnection(log.ConnectionID.Value));
            }
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            this.RefreshData();
        }

        private void OnViewLogClosePrompt(object sender, EventArgs args)
        {
            LogActions.ViewLogClosePrompt(Engine, this.CurrentConnectionLog);
        }

        private void OnViewLogEntry(object sender, EventArgs args)
        {
            LogActions.ViewLogEntry(Engine, this.CurrentConnectionLog);
        }

        private void OnViewLogOpenPrompt(object sender, EventArgs args)
        {
            LogActions.ViewLogOpenPrompt(Engine, this.CurrentConnectionLog);
        }

        private void OnNextClicked(object sender, EventArgs args)
        {
            // For example, page 3 with a size of 100 and 250 logs gives 300 >= 250, so nothing
            // happens because no further page exists.
            if (this.currentPage * pageSize >= totalLogCount) return;
            currentPage++;
            this.RefreshData();
        }

        private void OnPreviousClicked(object sender, EventArgs args)
        {
            // Page 1 is the lower limit. The page number is changed before the refresh so
            // RefreshData loads the new page.
            if (this.currentPage <= 1) return;
            currentPage--;
            this.RefreshData();
        }

        /// <summary>
        /// Any change of page size goes back to page 1, because the old page number may no longer
        /// exist.
        /// </summary>
        private void OnPageSizeChanged(object sender, EventArgs args)
        {
            pageSize = cbPageSize.GetSelectedValue<int>(-1);
            currentPage = 1;

            bool isAll = pageSize == PageSizeAll;
            // On BRAROVAN, "All" is fetched behind a wait indicator and returns before the preference
            // save and second refresh below.
            if (isAll && Engine.DataSource.IsBrarovan)
            {
                FetchAndLoadAllLogsForExport();
                return;
            }

            // Only real sizes are saved as the preference. "All" on sources other than BRAROVAN
            // refreshes without being saved.
            if (!isAll)
            {
                OptionManager.OptionExtension.LogSharedPageSize = pageSize;
                OptionManager.SaveOptions();
            }

            this.RefreshData();
        }

        /// <summary>
        /// The sentinel is labeled with the localized "All" text and every other size with its
        /// number. The size itself goes into the value column.
        /// </summary>
        private void AddCbPageSize(int size)
        {
            cbPageSize.AppendValues(size == PageSizeAll ? UIResources.lblAll : size.ToString(), size);
        }

        /// <summary>
        /// Despite its name, this appends the text to the username store behind cbUsername.
        /// </summary>
        private void AddDeviceComboString(string n)
        {
            this.storeUsername.AppendValues(n);
        }

        private void AddMachineComboString(string m)
        {
            this.storeMachineName.AppendValues(m);
        }

        private void AddFolderComboString(string f)
        {
            this.storeFolder.AppendValues(f);
        }

        private void AddOnOpenCommentsComboString(string c)
        {
            this.storeOnOpenComment.AppendValues(c);
        }

        private void AddOnCloseCommentsComboString(string c)
        {
            this.storeOnCloseComment.AppendValues(c);
        }

        private void AddMessageComboString(string m)
        {
            this.storeMessage.AppendValues(m);
        }

        /// <summary>
        /// Appends to the same store as AddMessageComboString, and the two comment "ComboText"
        /// methods below also share their stores with the "ComboString" ones.
        /// </summary>
        private void AddMessageComboText(string m)
        {
            this.storeMessage.AppendValues(m);
        }

        private void AddConnectionCloseCommentsComboText(string c)
        {
            this.storeOnCloseComment.AppendValues(c);
        }

        private void AddConnectionOpenCommentsComboText(string c)
        {
            this.storeOnOpenComment.AppendValues(c);
        }

        #endregion

    }
}
