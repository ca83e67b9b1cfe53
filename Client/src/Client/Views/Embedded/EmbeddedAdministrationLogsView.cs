/*
 * Shows administration log entries in a sortable tree view and lets the user filter them by user,
 * machine, message text and date. The widgets come from a GTK builder and are bound to the fields
 * by Autoconnect. RefreshData builds a LogAdministrationFilter from the combo entries and the date
 * range, queries the data source, and refills storeLogs, which the tree view shows through the
 * sortLogs model. The date filter combo, the two date buttons and the shared calendar popover all
 * read and write startDateTime and endDateTime, which feed StartDate and EndDate on the next
 * refresh. Row activation or the right-click menu opens the selected entry in its own view.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Support;
using Client.Helpers;
using Client.Utils;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Utils = Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;

namespace Client.Views.Embedded
{
    public partial class EmbeddedAdministrationLogsView : BaseEmbeddedView
    {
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

        [Builder.Object] private readonly ComboBox cbDateKind;
        [Builder.Object] private readonly ListStore storeDateKind;

        [Builder.Object] private readonly Label lblNbLogs;
        [Builder.Object] private readonly Button butSearch;

        [Builder.Object] private readonly TreeView tvLogs;
        [Builder.Object] private readonly TreeModelSort sortLogs;
        [Builder.Object] private readonly ListStore storeLogs;

        [Builder.Object] private readonly Popover popOverDateSelection;
        [Builder.Object] private readonly Calendar calDateSelection;

        [Builder.Object] private readonly Menu menuRightClick;
        [Builder.Object] private readonly MenuItem mnuViewLogEntry;
        [Builder.Object] private readonly MenuItem mnuRefresh;

        /// <summary>
        /// These dates are used when the filter is Custom; OnDateChange resets them for preset
        /// filters and OnDaySelected sets them from the calendar.
        /// </summary>
        private DateTime endDateTime;
        private DateTime startDateTime;

        /// <summary>
        /// Column indices in the combo list stores; the enum value of each option is read from
        /// column 1.
        /// </summary>
        private const int COMBO_BOX_STRING = 0;
        private const int COMBO_BOX_ENUM = 1;

        /// <summary>
        /// Column indices of storeLogs, in the same order as the values appended in RefreshData;
        /// the last column holds the ConnectionLogEntity itself.
        /// </summary>
        private const int LOGS_TV_MESSAGE = 0;
        private const int LOGS_TV_LOG_DATE = 1;
        private const int LOGS_TV_MACHINE_USER = 2;
        private const int LOGS_TV_USER = 3;
        private const int LOGS_TV_MACHINE = 4;
        private const int LOGS_TV_VALUE = 5;

        public EmbeddedAdministrationLogsView(ConnectionEngine engine) : this(engine, BuilderHelper.CreateBuilder())
        {}
        
        EmbeddedAdministrationLogsView(ConnectionEngine engine, Builder builder) : base(engine, BuilderHelper.GetRootWidget(builder))
        {
            // Autoconnect must run first because it fills the readonly widget fields that every
            // later line uses.
            builder.Autoconnect (this);
            BuilderHelper.Translate(this);
            BuilderHelper.Translate(menuRightClick);
            menuRightClick.AddTreeViewExportMenus(tvLogs);

            // The date column holds formatted text, so sorting it as strings would misorder dates.
            // This comparer uses the CreationDate of the entity in the value column instead. A
            // missing entity counts as DateTime.MinValue and so sorts first in ascending order.
            sortLogs.SetSortFunc(LOGS_TV_LOG_DATE, delegate (ITreeModel model, TreeIter iter1, TreeIter iter2)
            {
                ConnectionLogEntity left = model.GetValue(iter1, LOGS_TV_VALUE) as ConnectionLogEntity;
                ConnectionLogEntity right = model.GetValue(iter2, LOGS_TV_VALUE) as ConnectionLogEntity;
                return (left?.CreationDate ?? DateTime.MinValue).CompareTo(right?.CreationDate ?? DateTime.MinValue);
            });

            sortLogs.SetSortColumnId(LOGS_TV_LOG_DATE, SortType.Ascending);

            UpdateCount(0);
            LoadOptions();
        }

        private ConnectionLogEntity CurrentConnectionLog
        {
            get
            {
                // The iter belongs to the sorted model the tree view shows, so the value is read
                // from tvLogs.Model rather than from storeLogs.
                if (!tvLogs.Selection.GetSelected(out var currentIter))
                    return null;

                ITreeModel store = tvLogs.Model;

                return (ConnectionLogEntity)store.GetValue(currentIter, LOGS_TV_VALUE);
            }
        }

        ConnectionLogEntity[] ConnectionLogs
        {
            get
            {
                List<ConnectionLogEntity> logsList = new List<ConnectionLogEntity>();

                // Walks storeLogs in insertion order, not sorted order; returning false keeps the
                // walk going through the last row.
                storeLogs.Foreach(delegate (ITreeModel model, TreePath path, TreeIter iter)
                {
                    if (model.GetValue(iter, LOGS_TV_VALUE) is ConnectionLogEntity entity)
                        logsList.Add(entity);

                    return false;
                });

                return logsList.ToArray();
            }
        }

        private DateFilter DateFilter
        {
            get
            {
                // With no active option, the filter falls back to LastWeek.
                if (!cbDateFilter.GetActiveIter(out TreeIter iter))
                    return DateFilter.LastWeek;

                return (DateFilter)storeDateFilter.GetValue(iter, COMBO_BOX_ENUM);
            }
        }

        /// <summary>
        /// Both helpers combine the chosen filter with the custom dates, and the result can be
        /// null.
        /// </summary>
        private DateTime? StartDate => ConnectionBusinessHelper.GetStartDate(DateFilter, startDateTime);

        private DateTime? EndDate => ConnectionBusinessHelper.GetEndDate(DateFilter, endDateTime);

        /// <summary>
        /// Empty entries become null, so the filter gets no value for that field rather than an
        /// empty string.
        /// </summary>
        private string MachineName => !string.IsNullOrEmpty(cbMachineName.Entry.Text) ? cbMachineName.Entry.Text : null;

        private string Message => !string.IsNullOrEmpty(cbMessage.Entry.Text) ? cbMessage.Entry.Text : null;

        private string UserName => !string.IsNullOrEmpty(cbUsername.Entry.Text) ? cbUsername.Entry.Text : null;

        public override bool Connect()
        {
            base.Connect();

            // Connecting the view loads the list once with the current filter options.
            RefreshData();

            return true;
        }

        public override void FocusContent()
        {
            base.FocusContent();

            EmbeddedViewManager.FocusAdministrationLogs(Engine);
        }

        void RefreshData()
        {
            LogAdministrationFilter filter = new LogAdministrationFilter
            {
                MachineName = MachineName,
                UserName = UserName,
                LoggedUserName = null,
                Message = Message
            };

            // Without a selected date kind, the method returns before the try, so neither the
            // count nor the button states change.
            if (!cbDateKind.GetActiveIter(out TreeIter dateIter))
                return;

            ConnectionLogGridDateKind dateKind = (ConnectionLogGridDateKind)storeDateKind.GetValue(dateIter, COMBO_BOX_ENUM);

            switch (dateKind)
            {
                // Local dates go to the local fields. UTC converts the local dates before storing
                // them in the UTC fields. The timestamp kind passes them to the UTC fields
                // unchanged. NONE sets no date bounds.
                case ConnectionLogGridDateKind.Local:
                    filter.StartDate = StartDate;
                    filter.EndDate = EndDate;
                    break;

                case ConnectionLogGridDateKind.UTC:
                    filter.StartDateUTC = DateUtils.ConvertLocalTimeToUtc(StartDate);
                    filter.EndDateUTC = DateUtils.ConvertLocalTimeToUtc(EndDate);
                    break;

                case ConnectionLogGridDateKind.__TIMESTAMP__UTC:
                    filter.StartDateUTC = StartDate;
                    filter.EndDateUTC = EndDate;
                    break;
                
                case ConnectionLogGridDateKind.NONE:
                    break;
            }

            ConnectionLogEntity[] logs = null;

            try
            {
                // The stopwatch is disposed in finally, so the timing ends even if the query
                // throws.
                DebugStopwatch stoplog0 = DebugStopwatchManager.Create("GetAdministrationLog", true, ProfilerLevel.APP, false, false, "");

                try
                {
                    logs = ConnectionManager.DataSource.Log.GetAdministrationLog(filter);
                }
                finally
                {
                    stoplog0?.Dispose();
                }

                // The selection is read before the store is cleared so that it can be restored
                // below by ID.
                ConnectionLogEntity currentEntity = CurrentConnectionLog;

                DebugStopwatch stoplog = DebugStopwatchManager.Create("LoadConnectionLogList", true, ProfilerLevel.APP, false, false, "");

                try
                {
                    // A null result leaves the current rows in place; the outer finally still runs
                    // and sets the count to 0.
                    if (logs == null)
                        return;

                    storeLogs.Clear();

                    foreach (ConnectionLogEntity log in logs)
                    {
                        TreeIter iter = storeLogs.AppendValues(log.Message, FormatManager.FormatDateTime(log.CreationDate), log.Username, log.LoggedUserName, log.MachineName, log);

                        if (log.ID != currentEntity?.ID)
                            continue;

                        // AppendValues returns an iter of the child store, but the selection works
                        // on the sorted model, so the iter must be converted first.
                        tvLogs.Selection.SelectIter(sortLogs.ConvertChildIterToIter(iter));
                    }
                }
                finally
                {
                    stoplog?.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Query and load errors empty the list and are shown. The finally block still
                // updates the count and the button states.
                LogManager.LogDebug(ex, false, true);
                storeLogs.Clear();
                logs = null;
                UIManager.ShowErrorMessage(ex.Message);
            }
            finally
            {
                // This runs on success, on the null return above and after an error, so the label
                // shows the number of entries returned, or 0 when none came back.
                UpdateCount(logs?.Length ?? 0);
                SetControlStates();
            }
        }

        private void SetControlStates()
        {
            // The date buttons are editable only for the Custom filter; other filters set the
            // dates themselves in OnDateChange.
            butDateMin.Sensitive = butDateMax.Sensitive = DateFilter == DateFilter.Custom;
        }

        private void UpdateCount(int count)
        {
            lblNbLogs.Text = $"{count} {UIResources.lblLogs}";
        }

        void OnRowChanged(object sender, EventArgs args)
        {
        }

        void OnDateChange(object sender, EventArgs args)
        {
            try
            {
                // Custom keeps the dates already held, so switching to it does not overwrite them;
                // the finally block still updates the button states.
                DateFilter filter = DateFilter;

                if (filter == DateFilter.Custom)
                    return;

                // A filter with no start or end date falls back to the current time, so both
                // buttons always show a date.
                startDateTime = BusinessHelper.GetStartDate(filter) ?? DateTime.Now.ToLocalTime();
                butDateMin.Label = FormatManager.FormatDate(startDateTime);

                endDateTime = BusinessHelper.GetEndDate(filter) ?? DateTime.Now.ToLocalTime();
                butDateMax.Label = FormatManager.FormatDate(endDateTime);
            }
            finally
            {
                SetControlStates();
            }
        }

        void OnStartDate(object sender, EventArgs args)
        {
            // Both buttons share one popover and calendar; RelativeTo records which button opened
            // it, and OnDaySelected reads it back.
            calDateSelection.Date = startDateTime;
            popOverDateSelection.RelativeTo = butDateMin;
            popOverDateSelection.Popup();
        }

        void OnEndDate(object sender, EventArgs args)
        {
            calDateSelection.Date = endDateTime;
            popOverDateSelection.RelativeTo = butDateMax;
            popOverDateSelection.Popup();
        }

        void OnDaySelected(object sender, EventArgs args)
        {
            // Any anchor other than the end button writes the start date.
            if (popOverDateSelection.RelativeTo == butDateMax)
            {
                endDateTime = calDateSelection.Date;
                butDateMax.Label = FormatManager.FormatDate(endDateTime);
            }
            else
            {
                startDateTime = calDateSelection.Date;
                butDateMin.Label = FormatManager.FormatDate(startDateTime);
            }

            popOverDateSelection.Hide();
        }

        void OnSearch(object sender, EventArgs args)
        {
            RefreshData();

            AddLogMessageFilter();
        }

        void OnRowActivate(object sender, RowActivatedArgs args)
        {
            // The row is read through the sorted model, and rows without an entity in the value
            // column are ignored.
            if (!tvLogs.Selection.GetSelected(out var currentIter))
                return;

            ITreeModel store = tvLogs.Model;

            if (!(store.GetValue(currentIter, LOGS_TV_VALUE) is ConnectionLogEntity entity))
                return;

            UIManager.ShowAdministrationLogEntryView(entity);
        }

        void OnButtonRelease(object sender, ButtonReleaseEventArgs args)
        {
            // Only button 3, the secondary mouse button in GDK numbering, opens the menu, and only
            // while a row is selected.
            if (args.Event.Button != 3)
                return;

            if (CurrentConnectionLog == null)
                return;

            menuRightClick.Popup();
        }

        void OnRefresh(object sender, EventArgs args)
        {
            RefreshData();
        }

        void OnViewLogEntry(object sender, EventArgs args)
        {
            // The menu opens only while a row is selected, as checked in OnButtonRelease.
            UIManager.ShowAdministrationLogEntryView(CurrentConnectionLog);
        }

        /// <summary>
        /// Each of these methods appends one suggestion to a combo's list store; HintMessage and
        /// AllMessages both feed the message combo.
        /// </summary>
        void AllUsernames(string n)
        {
            storeUsername.AppendValues(n);
        }

        void AllMachineNames(string m)
        {
            storeMachineName.AppendValues(m);
        }

        void HintMessage(string m)
        {
            storeMessage.AppendValues(m);
        }

        void AllMessages(string m)
        {
            storeMessage.AppendValues(m);
        }

    }
}
