/*
 * Shows the log of one connection in a Gtk tree view backed by a list store. The list holds either
 * the connection's live opened sessions or its historical entries, filtered by a date range and a
 * time-zone kind. The constructor wires builder widgets, decides which check boxes are visible and
 * creates a timer, then LoadSettings fills the combos and loads once. Every reload goes through
 * RefreshData, which pauses the timer while it rebuilds the store and restarts it afterwards. One
 * calendar popover serves both date buttons; its RelativeTo marks which date is being edited.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using Button = Gtk.Button;

namespace Client.Views
{
    public class ConnectionLogListView : Frame
    {
        /// <summary>
        /// The combo box string column
        /// </summary>
        private const int COMBO_BOX_STRING = 0;
        /// <summary>
        /// The combo box enum column
        /// </summary>
        private const int COMBO_BOX_ENUM = 1;

        /// <summary>
        /// The logs tv entity
        /// </summary>
        private const int LOGS_TV_ENTITY = 12;

        //The Builder always use the name of the variable and not the Id of the XML element
        [Builder.ObjectAttribute]
        readonly Label lblTo;
        [Builder.ObjectAttribute]
        readonly ComboBox cbTimeFrame;
        [Builder.ObjectAttribute]
        readonly ListStore storeTimeFrame;
        [Builder.ObjectAttribute]
        readonly Button butDateMin;
        [Builder.ObjectAttribute]
        readonly Button butDateMax;
        [Builder.ObjectAttribute]
        readonly ComboBox cbTimeZone;
        [Builder.ObjectAttribute]
        readonly ListStore storeTimeZone;
        [Builder.ObjectAttribute]
        readonly CheckButton chkShowLiveSession;
        [Builder.ObjectAttribute]
        readonly CheckButton chkShowUserSpecificSettingsLogs;
        [Builder.ObjectAttribute]
        readonly TreeView tvLogs;
        [Builder.ObjectAttribute]
        readonly TreeModelFilter filterLogs;
        [Builder.ObjectAttribute]
        readonly ListStore storeLogs;
        [Builder.ObjectAttribute]
        readonly Popover popOverDateSelection;
        [Builder.ObjectAttribute]
        readonly Calendar calDateSelection;
        [Builder.ObjectAttribute]
        readonly SizeGroup sgDate;

        private readonly Connection connection;
 
        /// <summary>
        /// The timer refresh
        /// </summary>
        private readonly System.Timers.Timer timerRefresh;

        /// <summary>
        /// The selected log entity
        /// </summary>
        private ConnectionLogEntity SelectedLogEntity
        {
            get
            {
                // Yields null when no row is selected or when the entity column does not hold a
                // ConnectionLogEntity.
                return tvLogs.Selection.GetSelected(out var model, out var iter) ? model.GetValue(iter, LOGS_TV_ENTITY) as ConnectionLogEntity : null;
            }
        }


        /// <summary>
        /// The selected log date kind
        /// </summary>
        private ConnectionLogGridDateKind SelectedLogDateKind
        {
            get
            {
                // Column 1 of the time-zone store is read as the enum value. When nothing is
                // active, Local is used.
                return !cbTimeZone.GetActiveIter(out var iter) ? ConnectionLogGridDateKind.Local : (ConnectionLogGridDateKind)storeTimeZone.GetValue(iter, 1);
            }
        }

        private DateFilter SelectedDateFilter
        {
            get
            {
                // Same pattern as the time-zone kind; no active row means DateFilter.All.
                return !cbTimeFrame.GetActiveIter(out var iter) ? DateFilter.All : (DateFilter)storeTimeFrame.GetValue(iter, 1);
            }
        }

        /// <summary>
        /// The end date time
        /// </summary>
        DateTime endDateTime;
        /// <summary>
        /// The start date time
        /// </summary>
        DateTime startDateTime;

        public ConnectionLogListView(Connection connection) : this(connection, BuilderHelper.CreateBuilder()) { }

        /// <summary>
        /// The base wraps the builder's "MainWidget"; Autoconnect must run before any attributed
        /// field is touched.
        /// </summary>
        private ConnectionLogListView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.connection = connection;
            // Every text cell is ellipsized at its end and given a width of 25 characters, so long
            // values are cut off instead of widening their column.
            foreach (TreeViewColumn col in this.tvLogs.Columns)
            {
                foreach (CellRenderer tmpCellRenderer in col.Cells)
                {
                    if (tmpCellRenderer is CellRendererText cellRenderer)
                    {
                        cellRenderer.Ellipsize = Pango.EllipsizeMode.End;
                        cellRenderer.WidthChars = 25;
                    }
                }
            }
            butDateMax.Name = UIResources.gbEndDateOnly;
            butDateMin.Name = UIResources.gbStartDateOnly;

            // The live-session box appears only when the connection type reports a known
            // close-logging mode for how it opens. Embedded connections are checked with
            // SupportLogCloseEmbedded, external ones with SupportLogCloseExternal, and
            // Undetermined hides the box.
            chkShowLiveSession.Visible = this.connection.OpenEmbedded && ConnectionTypeService.SupportLogCloseEmbedded(this.connection.ConnectionType, this.connection.ConnectionSubType) != Daldevel.RemoteDesktopManager.ConnectionLogCloseMode.Undetermined || 
                                         !this.connection.OpenEmbedded && ConnectionTypeService.SupportLogCloseExternal(this.connection.ConnectionType, this.connection.ConnectionSubType) != ExternalConnectionLogCloseMode.Undetermined;
            // User-specific log entries can only be toggled when overrides are enabled and the
            // data source allows user-specific settings.
            chkShowUserSpecificSettingsLogs.Visible = ConnectionOverrideManager.ConnectionUserOverrideEnabled && ConnectionManager.DataSourceSettings.AllowUserSpecificSettings;
            // The timer is created stopped with 2000 ms. RefreshData's finally block later starts
            // it and replaces the interval with the one from the options.
            timerRefresh = new System.Timers.Timer(2000); 
            timerRefresh.Elapsed += TimerRefresh_Tick;

            LoadSettings();
        }

        
        private void LoadSettings()
        {
            // Both range ends start at the current moment, and each button label shows only the
            // short date.
            this.startDateTime = DateTime.Now;
            this.endDateTime = DateTime.Now;
            this.butDateMin.Label = this.startDateTime.ToShortDateString();
            this.butDateMax.Label = this.endDateTime.ToShortDateString();
            
            // Today is preselected in the time-frame combo and Local in the time-zone combo before
            // the first load.
            EnumHelper.PopulateLocalized<DateFilter>(this.cbTimeFrame, value => value == DateFilter.Today);
            EnumHelper.PopulateLocalized(this.cbTimeZone, value => value == ConnectionLogGridDateKind.Local, new[] { ConnectionLogGridDateKind.All });
            this.RefreshData();
        }

        /// <summary>
        /// Refreshes the data.
        /// </summary>
        private void RefreshData()
        {
            // Disabling the timer first stops a tick from triggering another reload while this one
            // rebuilds the store. The finally block turns it back on even after the early return
            // or an exception.
            this.timerRefresh.Enabled = false;
            try
            {
                this.storeLogs.Clear();

                // With no connection the store stays empty. The return still passes through
                // finally, so the timer restarts.
                if (this.connection == null)
                {
                    return;
                }

                List<ConnectionLogEntity> list;
                // Live mode asks only for opened-session info and ignores the selected date range
                // and time-zone kind.
                if (this.chkShowLiveSession.Active)
                {
                    list = new List<ConnectionLogEntity>(ConnectionService.DataSource.Log.GetOpenedConnectionInfo(this.connection.ID));
                }
                else
                {
                    // All four date bounds start as null, so any kind that sets none of them
                    // leaves the query unbounded.
                    var filter = new LogFilter
                    {
                        ConnectionID = this.connection.ID,
                        StartDate = null,
                        EndDate = null,
                        StartDateUTC = null,
                        EndDateUTC = null
                    };
                    // ServerLocalTime puts the range in the non-UTC fields unchanged. Local
                    // converts the range from local time to UTC. Server passes the same values
                    // into the UTC fields without conversion. All adds no bounds.
                    switch (this.SelectedLogDateKind)
                    {
                        case ConnectionLogGridDateKind.ServerLocalTime:
                            filter.StartDate = BusinessHelper.GetStartDate(this.SelectedDateFilter, this.startDateTime);
                            filter.EndDate = BusinessHelper.GetEndDate(this.SelectedDateFilter, this.endDateTime);
                            break;
                        case ConnectionLogGridDateKind.Local:
                        {
                            filter.StartDateUTC = DateUtils.ConvertLocalTimeToUtc(BusinessHelper.GetStartDate(this.SelectedDateFilter, this.startDateTime));
                            filter.EndDateUTC = DateUtils.ConvertLocalTimeToUtc(BusinessHelper.GetEndDate(this.SelectedDateFilter, this.endDateTime));
                            break;
                        }
                        case ConnectionLogGridDateKind.Server:
                        {
                            filter.StartDateUTC = BusinessHelper.GetStartDate(this.SelectedDateFilter, this.startDateTime);
                            filter.EndDateUTC = BusinessHelper.GetEndDate(this.SelectedDateFilter, this.endDateTime);
                            break;
                        }
                        case ConnectionLogGridDateKind.All:
                            break;
                    }

                    list = new List<ConnectionLogEntity>(ConnectionService.DataSource.Log.GetLog(filter));
                }

                // When the box is unchecked, entries whose MessageType equals UserOverrideOpen or
                // UserOverrideClose are dropped; the check on Count skips this for an empty list.
                if (list.Count > 0 && this.chkShowUserSpecificSettingsLogs.Active == false)
                {
                    list = list.Where((c) => c.MessageType != (int) ConnectionManager.LogAction.UserOverrideOpen && c.MessageType != (int)ConnectionManager.LogAction.UserOverrideClose).ToList();
                }

                list.ForEach(entity =>
                {
                    // Values go in column order starting at 0. Message is column 0 and the entity
                    // itself is column 12, which matches LOGS_TV_ENTITY. A missing RecordingID
                    // becomes an empty string.
                    this.storeLogs.AppendValues(entity.Message, entity.Prompt, entity.StartDateTime.ToText(), entity.EndDateTime.ToText(), (entity.RecordingID?.ToString() ?? string.Empty), entity.ActiveTime, entity.DurationText, entity.ClosePrompt, entity.LoggedUserName, entity.Username, entity.MachineName, entity.ConnectionTypeName, entity, entity.TicketNumber, entity.ConnectionUsername);
                });
            }
            catch (Exception ex)
            {
                // Clearing again drops any rows appended before the failure. A
                // TryGoOfflineException returns without logging; any other exception is logged
                // silently.
                this.storeLogs.Clear();

                if (ex is TryGoOfflineException)
                {
                    return;
                }

                LogManager.LogSilentError(ex);
            }
            finally
            {
                // The configured auto-refresh interval replaces the initial 2000 ms from the first
                // load onward.
                this.timerRefresh.Interval = OptionManager.Options.OpenedConnectionAutoRefreshInterval;
                this.timerRefresh.Enabled = true;
            }
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            this.RefreshData();
        }

        private void OnEditLogEntry(object sender, RowActivatedArgs args)
        {
            // Row activation opens the viewer for the selected entity, taken through
            // SelectedLogEntity.
            LogActions.ViewLogEntry(this.SelectedLogEntity);
        }

        private void OnButtonReleased(object sender, ButtonReleaseEventArgs arg)
        {
            // Only the right mouse button, button 3 in GDK, opens the context menu.
            if (arg.Event.Button != 3)
            {
                return;
            }

            if (this.tvLogs.Selection.GetSelected(out var model, out var iter))
            {
                var connectionLogEntity = model.GetValue(iter, LOGS_TV_ENTITY) as ConnectionLogEntity;
                if (connectionLogEntity != null)
                {
                    // Giving the menu RefreshData as its Refresh lets the menu's actions reload
                    // this grid.
                    var logEntityMenu = new LogEntityMenu(connectionLogEntity, this.tvLogs);
                    logEntityMenu.Refresh = RefreshData;
                    logEntityMenu.Popup();
                }
            }
        }

        private void OnDateChanged(object sender, EventArgs args)
        {
            // Without an active time frame there is no filter to apply, so the dates stay as they
            // are.
            if (!this.cbTimeFrame.GetActiveIter(out var iter))
            {
                return;
            }

            var dateFilter = (DateFilter)this.storeTimeFrame.GetValue(iter, 1);

            // The date buttons and the "to" label are editable only for Custom, and Custom keeps
            // whatever dates the user picked.
            this.lblTo.Sensitive = this.butDateMin.Sensitive = this.butDateMax.Sensitive = dateFilter == DateFilter.Custom;

            if (dateFilter == DateFilter.Custom)
            {
                return;
            }

            // Preset frames recompute both ends from BusinessHelper, falling back to the current
            // time when it returns null. The list itself is not reloaded here.
            this.startDateTime = BusinessHelper.GetStartDate(dateFilter) ?? DateTime.Now.ToLocalTime();
            this.butDateMin.Label = this.startDateTime.ToShortDateString();

            this.endDateTime = BusinessHelper.GetEndDate(dateFilter) ?? DateTime.Now.ToLocalTime();
            this.butDateMax.Label = this.endDateTime.ToShortDateString();
        }

        private void OnShowLiveSessionToggle(object sender, EventArgs args)
        {
            // Each widget in the sgDate size group is disabled while live mode is on and enabled
            // again when it is turned off.
            this.sgDate.Widgets.ForEach(widget =>
            {
                widget.Sensitive = !this.chkShowLiveSession.Active; 
            });
            
            // Dates are recomputed from the preset only when the time-frame combo is sensitive,
            // and the list is then reloaded in the newly chosen mode.
            if (this.cbTimeFrame.Sensitive)
            {
                this.OnDateChanged(sender, EventArgs.Empty);
            }
            this.RefreshData();
        }
        private void OnShowUserSpecificSettingsLogs(object sender, EventArgs args)
        {
            // Reloading applies or removes the user-override filter in RefreshData.
            this.RefreshData();
        }
        private void OnStartDate(object sender, EventArgs args)
        {
            // The shared calendar starts at the current start date, and anchoring the popover to
            // butDateMin records which end is being edited.
            this.calDateSelection.Date = this.startDateTime;
            this.popOverDateSelection.RelativeTo = this.butDateMin;
            this.popOverDateSelection.Show();
        }

        private void OnEndDate(object sender, EventArgs args)
        {
            // Same as OnStartDate, but for the end date, anchored to butDateMax.
            this.calDateSelection.Date = this.endDateTime;
            this.popOverDateSelection.RelativeTo = this.butDateMax;
            this.popOverDateSelection.Show();
        }

        private void OnDaySelected(object sender, EventArgs args)
        {
            // Any anchor other than butDateMax is treated as the start date.
            if (this.popOverDateSelection.RelativeTo == this.butDateMax)
            {
                this.endDateTime = this.calDateSelection.Date;
                this.butDateMax.Label = this.endDateTime.ToShortDateString();
            }
            else
            {
                this.startDateTime = this.calDateSelection.Date;
                this.butDateMin.Label = this.startDateTime.ToShortDateString();
            }

            // Hiding the popover completes one pick; the list is not reloaded until a refresh is
            // requested.
            this.popOverDateSelection.Hide();
        }
        private void TimerRefresh_Tick(object sender, EventArgs args)
        {
            // Ticks reload only in live mode; historical lists change only on a manual or
            // toggle-driven refresh.
            if (this.chkShowLiveSession.Active == false)
            {
                return;
            }

            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the reload is handed
            // to ThreadManager.Invoke instead of touching Gtk widgets directly.
            ThreadManager.Invoke(this.RefreshData, false);
        }
    }
}
