/*
 * Shows an administration log browser built from a Gtk Builder layout. RefreshData runs on
 * Connect, Search and Refresh. It builds a LogAdministrationFilter from the three text combos and
 * the date range, asks the data source for logs, refills storeLogs and reselects the previously
 * selected entry by ID. The tree view shows sortLogs, a sort model over storeLogs, so iters from
 * the store must be converted before selecting. OnDateChange fills the start and end dates from
 * preset filters, and one calendar popover lets the user set either date when the filter is Range.
 * A right-click or row activation opens the selected entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Enums;
using Client.Extensions;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.ViewModel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using Action = System.Action;
using Widget = Gtk.Widget;

namespace Client.Views.Embedded
{
    public partial class EmbeddedAdministrationLogsView : BaseEmbeddedView
    {
        /// <summary>
        /// Column indices. Combo stores hold display text in column 0 and the enum value in column
        /// 1; the log store keeps the entity itself in LOGS_TV_VALUE after the text columns.
        /// </summary>
        private const int COMBO_BOX_STRING = 0;
        private const int COMBO_BOX_ENUM = 1;
        private const int LOGS_TV_MESSAGE = 0;
        private const int LOGS_TV_LOG_DATE = 1;
        private const int LOGS_TV_MACHINE_USER = 2;
        private const int LOGS_TV_USER = 3;
        private const int LOGS_TV_MACHINE = 4;
        private const int LOGS_TV_VALUE = 5;
#pragma warning disable 0649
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
#pragma warning restore 0649

        private readonly ConnectionEngine engine = EngineCurrencyManager.CurrentUIEngine;
        /// <summary>
        /// Both are DateTime.MinValue until OnDateChange or the calendar sets them. StartDate and
        /// EndDate pass them to ConnectionBusinessHelper together with the active filter.
        /// </summary>
        private DateTime endDateTime;
        private DateTime startDateTime;

        public EmbeddedAdministrationLogsView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private EmbeddedAdministrationLogsView(Builder builder) : base(builder.GetRawOwnedObject("EmbeddedAdministrationLogsView"))
        {
            builder.Autoconnect(this);
            this.Translate();
            menuRightClick.Translate();
            TreeViewExportHelper.AddTreeViewExportMenus(menuRightClick, tvLogs);

            // Sorts by the entity's CreationDate instead of the formatted text in the date column,
            // so order stays chronological whatever the display format. A row with no entity
            // counts as DateTime.MinValue and sorts first when ascending.
            sortLogs.SetSortFunc(LOGS_TV_LOG_DATE, (model, iter1, iter2) =>
            {
                var log1 = model.GetValue(iter1, LOGS_TV_VALUE) as ConnectionLogEntity;
                var log2 = model.GetValue(iter2, LOGS_TV_VALUE) as ConnectionLogEntity;
                var date1 = log1?.CreationDate ?? DateTime.MinValue;
                var date2 = log2?.CreationDate ?? DateTime.MinValue;

                return date1.CompareTo(date2);
            });
            sortLogs.SetSortColumnId(LOGS_TV_LOG_DATE, SortType.Ascending);

            // The count shows 0 before any query has run.
            this.UpdateCount(0);
            LoadOptions();
        }

        #region Override Method

        public override bool Connect()
        {
            // The base result is ignored; this always reports true once RefreshData returns.
            base.Connect();
            RefreshData();

            return true;
        }

        public override void FocusContent()
        {
            base.FocusContent();
            EmbeddedViewManager.FocusAdministrationLogs();
        }

        #endregion

        #region Property

        private ConnectionLogEntity CurrentConnectionLog
        {
            get
            {
                // The selection iter belongs to tvLogs.Model, the sort model, so the value is read
                // through that model. Returns null when no row is selected.
                if (!tvLogs.Selection.GetSelected(out var iter))
                    return null;

                return (ConnectionLogEntity)tvLogs.Model.GetValue(iter, LOGS_TV_VALUE);
            }
        }

        #endregion

        #region Properties

        private ConnectionLogEntity[] ConnectionLogs
        {
            get
            {
                var logsList = new List<ConnectionLogEntity>();

                // Walks the unsorted child store, so the array is in insertion order. Returning
                // false from the callback continues to the next row.
                storeLogs.Foreach((model, path, iter) =>
                {
                    var logEntity = model.GetValue(iter, LOGS_TV_VALUE) as ConnectionLogEntity;

                    if (logEntity != null) logsList.Add(logEntity);

                    return false;
                });
                return logsList.ToArray();
            }
        }

        private DateFilter DateFilter
        {
            get
            {
                // Falls back to Today when no filter item is active.
                if (!cbDateFilter.GetActiveIter(out var iter))
                    return DateFilter.Today;

                return (DateFilter)storeDateFilter.GetValue(iter, COMBO_BOX_ENUM);
            }
        }

        private DateTime? StartDate => ConnectionBusinessHelper.GetStartDate(DateFilter, startDateTime);

        private DateTime? EndDate => ConnectionBusinessHelper.GetEndDate(DateFilter, endDateTime);

        /// <summary>
        /// Empty entry text becomes null, so the filter gets null instead of an empty string;
        /// Message and UserName do the same.
        /// </summary>
        private string MachineName => !string.IsNullOrEmpty(cbMachineName.Entry.Text) ? cbMachineName.Entry.Text : null;

        private string Message => !string.IsNullOrEmpty(cbMessage.Entry.Text) ? cbMessage.Entry.Text : null;

        private string UserName => !string.IsNullOrEmpty(cbUsername.Entry.Text) ? cbUsername.Entry.Text : null;

        #endregion

        #region Method

        private void RefreshData()
        {
            // All four dates start null and are set only by the date-kind switch below.
            var fetchParameter = new LogAdministrationFilter()
            {
                MachineName = MachineName,
                UserName = UserName,
                LoggedUserName = null,
                Message = Message,
                StartDate = null,
                EndDate = null,
                StartDateUTC = null,
                EndDateUTC = null
            };

            // With no date kind selected it returns before the try, so the count and control
            // states are not updated.
            if(!cbDateKind.GetActiveIter(out var selectedDateTypeIter))
                return;

            // Local fills StartDate/EndDate. UTC converts the local values and fills the UTC
            // fields. Server puts the values unconverted into the UTC fields. System leaves all
            // four dates null.
            switch ((ConnectionLogGridDateKind)storeDateKind.GetValue(selectedDateTypeIter, COMBO_BOX_ENUM))
            {
                case ConnectionLogGridDateKind.Local:
                    fetchParameter.StartDate = StartDate;
                    fetchParameter.EndDate = EndDate;
                    break;
                case ConnectionLogGridDateKind.UTC:
                    fetchParameter.StartDateUTC = Daldevel.Utils.DateUtils.ConvertLocalTimeToUtc(StartDate);
                    fetchParameter.EndDateUTC = Daldevel.Utils.DateUtils.ConvertLocalTimeToUtc(EndDate);
                    break;
                case ConnectionLogGridDateKind.Server:
                    fetchParameter.StartDateUTC = StartDate;
                    fetchParameter.EndDateUTC = EndDate;
                    break;
                case ConnectionLogGridDateKind.System:
                    break;
            }

            ConnectionLogEntity[] logs = null;
            try
            {
                using (DebugStopwatchManager.Create("GetAdministrationLog"))
                {
                    logs = ConnectionManager.DataSource.Log.GetAdministrationLog(fetchParameter);
                }

                // The selection is captured before the store is cleared so the same entry can be
                // reselected.
                var connectionLogEntity = CurrentConnectionLog;

                using (DebugStopwatchManager.Create("LoadConnectionLogList"))
                {
                    // A null result returns early and leaves the current rows in place; finally
                    // still runs and shows a count of 0.
                    if (logs == null)
                        return;

                    storeLogs.Clear();
                    foreach (var log in logs)
                    {
                        var iter = storeLogs.AppendValues(log.Message,
                            FormatManager.FormatDateTime(log.CreationDate),
                            log.Username,
                            log.LoggedUserName,
                            log.MachineName,
                            log);

                        // Only the row whose ID equals the captured entry's is selected. Its store
                        // iter is converted to a sortLogs iter because the tree view displays the
                        // sort model.
                        if (log.ID != connectionLogEntity?.ID)
                            continue;

                        tvLogs.Selection.SelectIter(sortLogs.ConvertChildIterToIter(iter));
                    }
                }
            }
            catch (Exception ex)
            {
                // On any failure the rows are cleared and logs is set to null, so finally reports
                // 0.
                LogManager.LogDebug(ex);
                storeLogs.Clear();
                logs = null;
                UIManager.ShowErrorMessage(ex.Message);
            }
            finally
            {
                UpdateCount(logs?.Length ?? 0);
                this.SetControlStates();
            }
        }

        private void SetControlStates()
        {
            // Both date buttons are enabled only when the filter is Range.
            this.butDateMin.Sensitive = this.butDateMax.Sensitive = this.DateFilter == DateFilter.Range;
        }

        private void UpdateCount(int count)
        {
            // For example, a count of 12 gives "12 " followed by the lblLogs text.
            this.lblNbLogs.Text = count + " " + UIResources.lblLogs;
        }

        #endregion

        #region Event

        private void OnRowChanged(object sender, EventArgs args)
        {
        }

        private void OnDateChange(object sender, EventArgs args)
        {
            try
            {
                // Range keeps the user's chosen dates. A preset gets both dates from
                // BusinessHelper, with the current time used when it returns null, and shows them
                // on the buttons. finally updates button sensitivity even on the Range return.
                var filter = this.DateFilter;

                if (filter == DateFilter.Range)
                    return;

                startDateTime = BusinessHelper.GetStartDate(filter, null) ?? DateTime.Now.ToLocalTime();
                butDateMin.Label = FormatManager.FormatDate(startDateTime, false);
                endDateTime = BusinessHelper.GetEndDate(filter, null) ?? DateTime.Now.ToLocalTime();
                butDateMax.Label = FormatManager.FormatDate(endDateTime, false);
            }
            finally
            {
                this.SetControlStates();
            }
        }

        /// <summary>
        /// Both date buttons share one popover and calendar. RelativeTo records which button opened
        /// it, and OnDaySelected reads it back.
        /// </summary>
        private void OnStartDate(object sender, EventArgs args)
        {
            calDateSelection.Date = startDateTime;
            popOverDateSelection.RelativeTo = butDateMin;
            popOverDateSelection.Popup();
        }

        private void OnEndDate(object sender, EventArgs args)
        {
            calDateSelection.Date = endDateTime;
            popOverDateSelection.RelativeTo = butDateMax;
            popOverDateSelection.Popup();
        }

        private void OnDaySelected(object sender, EventArgs args)
        {
            // Any RelativeTo other than butDateMax is treated as the start date.
            if (Equals(popOverDateSelection.RelativeTo, butDateMax))
            {
                endDateTime = calDateSelection.Date;
                butDateMax.Label = FormatManager.FormatDate(endDateTime, false);
            }
            else
            {
                startDateTime = calDateSelection.Date;
                butDateMin.Label = FormatManager.FormatDate(startDateTime, false);
            }

            popOverDateSelection.Hide();
        }

        private void OnSearch(object sender, EventArgs args)
        {
            RefreshData();

            AddLogMessageFilter();
        }

        private void OnRowActivate(object sender, RowActivatedArgs args)
        {
            // Uses the current selection instead of args.Path, and does nothing if the row holds
            // no entity.
            if (!tvLogs.Selection.GetSelected(out var iter))
                return;

            if (!(tvLogs.Model.GetValue(iter, LOGS_TV_VALUE) is ConnectionLogEntity log))
                return;

            UIManager.ShowAdministrationLogEntryView(log);
        }

        private void OnButtonRelease(object sender, ButtonReleaseEventArgs args)
        {
            // Button 3 is the right mouse button. The menu opens only when a row is selected, so
            // the menu handlers get a non-null entry.
            if (args.Event.Button != 3)
                return;

            if (CurrentConnectionLog == null)
                return;

            menuRightClick.Popup();
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            RefreshData();
        }

        private void OnViewLogEntry(object sender, EventArgs args)
        {
            UIManager.ShowAdministrationLogEntryView(CurrentConnectionLog);
        }

        #endregion
    }
}
