/*
 * Lists session recording episodes in a sortable grid, filtered by a date range and by either one
 * connection or the vaults in view, and lets the user play a recording, download it or jump to its
 * connection log. The constructor wires the builder widgets, shows or hides columns depending on
 * whether a connection was given, installs a chronological sort and icon renderers, then loads
 * rows through RefreshData. RefreshData builds a SessionRecordingFilter from the date combo, the
 * date selectors and the vault checkbox, refills the store and restores the previous selection.
 * Row activation dispatches by column to PlayRecording, DownloadRecording or the OnGoToLogs event,
 * and combo changes are saved into OptionManager options.
 */
using System;
using Daldevel.Drawing;
using System.IO;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.Server.Models.Shared.Enums;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System.Linq;
using Client.Helpers;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gdk;
using Action = System.Action;
using Exception = System.Exception;
using Task = System.Threading.Tasks.Task;

namespace Client.Views.DetailViews
{
    public class ConnectionRecordingListView : BaseView
    {
        /// <summary>
        /// Column indexes into storeLog; the AppendValues call in RefreshData must supply values in
        /// exactly this order, and the vault name index is also used as the tree view column index
        /// in OnShowAllVaultsToggled.
        /// </summary>
        private const int MODEL_COLUMN_ID_VAULT_NAME = 0;
        private const int MODEL_COLUMN_ID_NAME = 1;
        private const int MODEL_COLUMN_ID_GROUP = 2;
        private const int MODEL_COLUMN_ID_DATE = 3;
        private const int MODEL_COLUMN_ID_VALUE = 4;

        /// <summary>
        /// Fields marked [UI] are filled by builder.Autoconnect in the private constructor and stay
        /// null until that call.
        /// </summary>
        [UI] private readonly TreeView tvLog = null;
        [UI] private readonly TreeModelSort sortLog = null;
        [UI] private readonly ListStore storeLog = null;

        [UI] private readonly TreeViewColumn colConnectionName = null;
        [UI] private readonly TreeViewColumn colConnectionGroup = null;
        [UI] private readonly TreeViewColumn colPlayRecording = null;
        [UI] private readonly TreeViewColumn colDownloadRecording = null;
        [UI] private readonly TreeViewColumn colGoToLog = null;

        [UI] private readonly ComboBox cbDateFilter = null;
        [UI] private readonly ListStore storeDateFilter = null;
        [UI] private readonly ComboBox cbDateKind = null;
        [UI] private readonly ListStore storeDateKind = null;
        [UI] private readonly Button butRefresh = null;
        [UI] private readonly CheckButton chkShowAllVaults = null;

        /// <summary>
        /// These wrap objects fetched by name from the same builder, so they can only be created in
        /// the constructor.
        /// </summary>
        private readonly DateTimeSelector dtsStartDateTime = null;
        private readonly DateTimeSelector dtsEndDateTime = null;

        /// <summary>
        /// Null puts the view in all-connections mode; otherwise the query is limited to this
        /// connection's ID.
        /// </summary>
        private readonly Daldevel.RemoteDesktopManager.Business.Connection connectionInternal;
        /// <summary>
        /// Raised when the user activates the go-to-log cell, carrying the episode's
        /// ConnectionLogID.
        /// </summary>
        public event EventHandler<GoToLogsEventArgs> OnGoToLogs;

        public ConnectionRecordingListView(ConnectionEngine engine, Daldevel.RemoteDesktopManager.Business.Connection connection) : this(engine, connection, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect must run before any [UI] field is read, since every later step of the
        /// constructor uses those fields.
        /// </summary>
        private ConnectionRecordingListView(ConnectionEngine engine, Daldevel.RemoteDesktopManager.Business.Connection connection, Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(ConnectionRecordingListView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            dtsStartDateTime = new DateTimeSelector(builder.GetRawOwnedObject("dtsStartDate"));
            dtsEndDateTime = new DateTimeSelector(builder.GetRawOwnedObject("dtsEndDate"));

            this.connectionInternal = connection;

            // Without a connection the vault checkbox and the name and group columns are shown and
            // the go-to-log column is hidden; with a connection it is the reverse.
            var showAllVaults = this.connectionInternal == null;
            chkShowAllVaults.Visible = showAllVaults;
            colConnectionName.Visible = showAllVaults;
            colConnectionGroup.Visible = showAllVaults;

            colGoToLog.Visible = !showAllVaults;

            // All three icon columns share one cell data function, which chooses the icon from the
            // column it is called for.
            colPlayRecording.SetCellDataFunc(colPlayRecording.Cells[0], TreeCellDataFunc);
            colDownloadRecording.SetCellDataFunc(colDownloadRecording.Cells[0], TreeCellDataFunc);
            colGoToLog.SetCellDataFunc(colGoToLog.Cells[0], TreeCellDataFunc);

            // Sorts on the stored entities' CreationDate rather than on the formatted date text,
            // so order is chronological whatever the display format; a row without an entity
            // counts as DateTime.MinValue and sorts first when ascending.
            sortLog.SetSortFunc(MODEL_COLUMN_ID_DATE, (m, iter1, iter2) =>
            {
                var d1 = (m.GetValue(iter1, MODEL_COLUMN_ID_VALUE) as SessionRecordingEpisodeEntity)?.CreationDate ?? DateTime.MinValue;
                var d2 = (m.GetValue(iter2, MODEL_COLUMN_ID_VALUE) as SessionRecordingEpisodeEntity)?.CreationDate ?? DateTime.MinValue;

                return d1.CompareTo(d2);
            });
            
            // Seeds both selectors with the last seven days before the combos are filled, so a
            // Custom filter starts with a usable range.
            SetLastWeekFilter();

            // The combos are preselected from the values saved in options by the change handlers.
            cbDateFilter.PopulateLocalized<DateFilter>(value => value == OptionManager.Options.LogConnectionDateFilter);
            cbDateKind.PopulateLocalized(value => value == OptionManager.Options.FreConnectionLogListGridDateKind, new[] { ConnectionLogGridDateKind.Session });

            // Handlers are attached only after the combos are populated, so presetting their
            // selection does not fire them.
            this.cbDateFilter.Changed += OnDateFilterChange;
            this.cbDateKind.Changed += OnDateKindChange;

            SetDateFilterValues();
            RefreshData();

            // Newest recordings appear first by default.
            sortLog.SetSortColumnId(MODEL_COLUMN_ID_DATE, SortType.Descending);
            // Column 0 is the vault name column, shown only while the checkbox is active.
            tvLog.Columns[0].Visible = chkShowAllVaults.Active;
        }

        public SessionRecordingEpisodeEntity CurrentEpisode => tvLog.GetSelectedValue<SessionRecordingEpisodeEntity>(MODEL_COLUMN_ID_VALUE);

        /// <summary>
        /// Both bounds come from the selected DateFilter applied to the selector's date;
        /// SetDateFilterValues copies non-null results back into the selectors.
        /// </summary>
        private DateTime? EndDate => this.cbDateFilter.GetSelectedValue<DateFilter>().GetEndDate(this.dtsEndDateTime.Date);

        private DateTime? StartDate => this.cbDateFilter.GetSelectedValue<DateFilter>().GetStartDate(this.dtsStartDateTime.Date);

        public void RefreshData()
        {
            try
            {
                // The selected recording is remembered by id, since Clear invalidates its iter.
                var selectedId = CurrentEpisode?.ID;

                storeLog.Clear();

                // With the checkbox active no RepositoriesID restriction is set, so all vaults are
                // queried; otherwise the query is limited to the engine's own repository.
                // ConnectionID is null in all-connections mode.
                var filter = chkShowAllVaults.Active
                    ? new SessionRecordingFilter
                    {
                        ConnectionID = this.connectionInternal?.ID,
                        StartDate = this.StartDate,
                        EndDate = this.EndDate
                    }
                    : new SessionRecordingFilter
                    {
                        ConnectionID = this.connectionInternal?.ID,
                        StartDate = this.StartDate,
                        EndDate = this.EndDate,
                        RepositoriesID = new[] { this.Engine.RepositoryID }
                    };

                // Times the recording query under a debug label.
                using (DebugStopwatchManager.Create($"{nameof(Connection)}.GetRecording"))
                {
                    foreach (var item in this.Engine.DataSource.Log.GetRecordingEpisodes(filter))
                    {
                        // The assignment also stores the resolved repository name on the entity,
                        // so the object kept in the value column carries it. The date column holds
                        // formatted text for display only; sorting uses the entity through the
                        // sort function.
                        storeLog.AppendValues(
                            item.RepositoryName = GetRepositoryName(item),
                             item.ConnectionName,
                             item.ConnectionGroup,
                             item.CreationDate.ToString(FormatManager.GetDateTimeFormat(false)),
                             item);
                    }
                }

                // Restoring happens after the refill; if the recording is no longer in the
                // results, nothing is selected.
                if (selectedId.HasValue)
                {
                    SelectRecordingById(selectedId.Value);
                }

                // Sensitivity depends on the data source and the selected date filter, so it is
                // recomputed after each load.
                SetControlStates();
            }
            catch (Exception ex)
            {
                // On failure the grid is left empty and the error is only logged at debug level,
                // with no message to the user.
                storeLog.Clear();
                LogManager.LogDebug(ex);
            }
        }

        public void SelectRecordingById(Guid id)
        {
            // Foreach stops at the first callback that returns true, so with duplicate IDs the
            // first matching row is selected and later rows are not visited.
            tvLog.Model.Foreach((model, _, iter) =>
            {
                if (model.GetValue(iter, MODEL_COLUMN_ID_VALUE) is not SessionRecordingEpisodeEntity item)
                {
                    return false;
                }

                if (item.ID != id)
                {
                    return false;
                }

                tvLog.Selection.SelectIter(iter);
                return true;
            });
        }

        /// <summary>
        /// Gateway recordings are downloaded from their URL straight into the file the user picks;
        /// other recordings are fetched into memory first and written after the save dialog. Files
        /// other than trp are opened once saved.
        /// </summary>
        private void DownloadRecording(SessionRecordingEpisodeEntity entity)
        {
            if (entity == null)
            {
                return;
            }

            // The offline case gets a message, while a data source of another type below returns
            // silently.
            if (Engine.IsOffline)
            {
                UIManager.ShowErrorMessage(MsgResources.RecordingsCannotBeDownloadedWhileInOfflineMode);
                return;
            }

            if (Engine.DataSource is not RDMSConnectionDataSource rdmsDataSource)
            {
                return;
            }

            try
            {
                // The default file name is the view's connection name, or the episode's own
                // connection name in all-connections mode.
                var defaultFilename = this.connectionInternal?.Name ?? entity.ConnectionName;
                string recordingUrl;
                RecordingSessionType type;
                
                try
                {
                    // The wait indicator is hidden in finally, so an exception from the URL lookup
                    // does not leave it showing; the outer catch then reports it.
                    UIManager.ShowWaitProgress(MsgResources.DownloadingRecording);
                    (recordingUrl, type) = Engine.DataSource.DaldevelGateway.GetRecordingUrl(entity.ID);
                }
                finally
                {
                    UIManager.HideWaitProgress();
                }

                if (string.IsNullOrEmpty(recordingUrl))
                {
                    UIManager.ShowErrorMessage(MsgResources.RecordingFileNotFound);
                    return;
                }

                // The extension is taken from the last path segment of the URL; for example a path
                // ending in "rec.cast" gives "cast" and the asciicast filter, while any extension
                // other than trp or cast falls back to the webm filter.
                if (type == RecordingSessionType.Gateway)
                {
                    var uri = new Uri(recordingUrl);
                    var filename = System.IO.Path.GetFileName(uri.AbsolutePath);
                    var extension = System.IO.Path.GetExtension(filename).TrimStart('.');
                    var filter = extension switch
                    {
                        "trp" => FilterConsts.TERMINAL_PLAYBACK_TRP_FILTER,
                        "cast" => FilterConsts.ASCIICAST_FILTER,
                        _ => FilterConsts.VIDEO_FILTER_WEBM
                    };

                    // The download happens inside the save callback, so nothing is fetched until
                    // the user has chosen a target path.
                    UIManager.ShowSavePanel(filter, defaultFilename, recordingFilePath =>
                    {
                        try
                        {
                            UIManager.ShowWaitProgress(MsgResources.DownloadingRecording);
                            using var client = new System.Net.WebClient();
                            client.DownloadFile(recordingUrl, recordingFilePath);
                        }
                        finally
                        {
                            UIManager.HideWaitProgress();
                        }

                        // trp recordings are only saved; other types are opened with the system
                        // handler after the download.
                        if (extension != "trp")
                        {
                            ProcessManager.Start(recordingFilePath);
                        }
                    }, OptionManager.Options.DownloadRecordingPath);
                    
                    return;
                }

                (byte[]? Buffer, string Extension) recording;
                // Non-gateway recordings are fetched as bytes with their extension through the
                // data source before the save dialog is shown.
                try
                {
                    UIManager.ShowWaitProgress(MsgResources.DownloadingRecording);
                    recording = rdmsDataSource.DownloadRecording(entity.ID);
                }
                finally
                {
                    UIManager.HideWaitProgress();
                }

                // A null buffer is treated as a missing recording file.
                if (recording.Buffer == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.RecordingFileNotFound);
                    return;
                }

                // Here only trp gets its own filter; every other extension uses the webm filter.
                UIManager.ShowSavePanel(recording.Extension == "trp" ? FilterConsts.TERMINAL_PLAYBACK_TRP_FILTER : FilterConsts.VIDEO_FILTER_WEBM, defaultFilename, filename =>
                {
                    // An empty file name means no path was chosen, so nothing is written.
                    if (string.IsNullOrEmpty(filename))
                    {
                        return;
                    }

                    File.WriteAllBytes(filename, recording.Buffer);

                    if (recording.Extension != "trp")
                    {
                        ProcessManager.Start(filename);
                    }
                }, OptionManager.Options.DownloadRecordingPath);
            }
            catch (Exception exception)
            {
                // Errors are logged and shown to the user.
                LogManager.LogSilentErrorWithoutErrorHandling(exception);
                UIManager.ShowErrorMessage(exception.Message);
            }
        }

        /// <summary>
        /// Resolves a display name in three steps: the context's name for the episode's repository;
        /// else the repository of the matching connection in Engine.Connections, by its
        /// DisplayName; else an empty string when neither the connection nor its repository is
        /// found.
        /// </summary>
        private string GetRepositoryName(SessionRecordingEpisodeEntity episode)
        {
            var repositoryName = this.Engine.Context.GetRepositoryName(episode.RepositoryID);
            if (!string.IsNullOrEmpty(repositoryName))
            {
                return repositoryName;
            }

            var connection = this.Engine.Connections.FirstOrDefault(c => c.ID == episode.ConnectionID);
            if (connection == null)
            {
                return string.Empty;
            }

            var repository = this.Engine.Context.GetRepository(connection?.RepositoryID.ToGuid());
            if (repository == null)
            {
                return string.Empty;
            }

            return repository.DisplayName;
        }

        /// <summary>
        /// Re-evaluates control sensitivity whenever the grid selection changes.
        /// </summary>
        private void OnLogSelectionChange(object? sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Syncs the selectors to the new preset first, so SetControlStates sees the updated state.
        /// </summary>
        private void OnDateFilterChange(object? sender, EventArgs args)
        {
            SetDateFilterValues();

            // Saved so the constructor preselects this filter the next time the view opens.
            OptionManager.Options.LogConnectionDateFilter = (DateFilter)this.cbDateFilter.GetSelectedValue<DateFilter>();
            OptionManager.SaveOptions();

            SetControlStates();
        }

        private void OnDateKindChange(object? sender, EventArgs args)
        {
            // Reloads the grid before persisting the new date kind.
            RefreshData();

            OptionManager.Options.FreConnectionLogListGridDateKind = (ConnectionLogGridDateKind)this.cbDateKind.GetSelectedValue<ConnectionLogGridDateKind>();
            OptionManager.SaveOptions();
        }

        /// <summary>
        /// Tooltips appear only over the three icon cells of rows holding an entity; setting RetVal
        /// to false suppresses the tooltip everywhere else.
        /// </summary>
        private void OnQueryTooltip(object sender, QueryTooltipArgs args)
        {
            // Tooltip coordinates are relative to the widget, while GetPathAtPos and GetCellArea
            // work in bin window coordinates, so they are converted first.
            this.tvLog.ConvertWidgetToBinWindowCoords(args.X, args.Y, out var x, out var y);
            if (!this.tvLog.GetPathAtPos(x, y, out var path))
            {
                args.RetVal = false;
                return;
            }

            if (!this.tvLog.Model.GetIter(out var selectedRow, path))
            {
                args.RetVal = false;
                return;
            }

            if (this.tvLog.Model.GetValue(selectedRow, MODEL_COLUMN_ID_VALUE) is not SessionRecordingEpisodeEntity)
            {
                args.RetVal = false;
                return;
            }

            var playRecordingCellArea = tvLog.GetCellArea(path, this.colPlayRecording);
            var downloadRecordingCellArea = tvLog.GetCellArea(path, this.colDownloadRecording);
            var goToLogCellArea = tvLog.GetCellArea(path, this.colGoToLog);

            // Each hit test is inclusive on all four edges of the cell area.
            if (x >= playRecordingCellArea.X && x <= playRecordingCellArea.X + playRecordingCellArea.Width && y >= playRecordingCellArea.Y && y <= playRecordingCellArea.Y + playRecordingCellArea.Height)
            {
                args.Tooltip.Text = UIResources.lblPlayRecording;
            }
            else if (x >= downloadRecordingCellArea.X && x <= downloadRecordingCellArea.X + downloadRecordingCellArea.Width && y >= downloadRecordingCellArea.Y && y <= downloadRecordingCellArea.Y + downloadRecordingCellArea.Height)
            {
                args.Tooltip.Text = UIResources.lblDownloadRecording;
            }
            else if (x >= goToLogCellArea.X && x <= goToLogCellArea.X + goToLogCellArea.Width && y >= goToLogCellArea.Y && y <= goToLogCellArea.Y + goToLogCellArea.Height)
            {
                args.Tooltip.Text = UIResources.lblGoToLog;
            }
            else
            {
                args.RetVal = false;
                return;
            }

            args.RetVal = true;
        }

        private void OnRefresh(object? sender, EventArgs args)
        {
            RefreshData();
        }

        /// <summary>
        /// Rows without an entity are ignored, as is activation on any column other than the three
        /// icon columns.
        /// </summary>
        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            if (!this.tvLog.Model.GetIter(out var iter, args.Path) || this.tvLog.Model.GetValue(iter, MODEL_COLUMN_ID_VALUE) is not SessionRecordingEpisodeEntity value)
            {
                return;
            }

            if (args.Column == this.colPlayRecording)
            {
                PlayRecording(value);
                return;
            }

            if (args.Column == this.colDownloadRecording)
            {
                DownloadRecording(value);
                return;
            }

            if (args.Column == this.colGoToLog)
            {
                // This column is visible only when the view was opened for a single connection.
                OnGoToLogs?.Invoke(this, new GoToLogsEventArgs(value.ConnectionLogID));
            }
        }

        private void OnShowAllVaultsToggled(object sender, EventArgs args)
        {
            this.RefreshData();

            // Uses the same column index 0 that the constructor hides or shows.
            this.tvLog.Columns[MODEL_COLUMN_ID_VAULT_NAME].Visible = this.chkShowAllVaults.Active;
        }

        /// <summary>
        /// Both the data source check and the URL lookup must succeed before the player opens; only
        /// the URL part of the lookup result is used here.
        /// </summary>
        private void PlayRecording(SessionRecordingEpisodeEntity entity)
        {
            if (entity == null)
            {
                return;
            }

            if (Engine.DataSource is not RDMSConnectionDataSource rdmsDataSource)
            {
                return;
            }

            var recordingUrl = rdmsDataSource.DaldevelGateway.GetRecordingUrl(entity.ID).Item1;

            if (string.IsNullOrEmpty(recordingUrl))
            {
                UIManager.ShowErrorMessage(MsgResources.RecordingFileNotFound);
                return;
            }

            if (!Uri.TryCreate(recordingUrl, UriKind.Absolute, out var uri))
            {
                UIManager.ShowErrorMessage(String.Format(MsgResources.CouldNotParseTheURLX, recordingUrl));
                return;
            }

            var pullIndex = uri.AbsolutePath.IndexOf("/pull/", StringComparison.InvariantCulture);
            if (pullIndex < 0 || uri.AbsolutePath.IndexOf('/', pullIndex + 6) < 0 || uri.Query.Length < 2)
            {
                UIManager.ShowErrorMessage(String.Format(MsgResources.CouldNotParseTheURLX, recordingUrl));
                return;
            }

            // Builds the player address from the download address by swapping the
            // "/pull/<session>/…" part for "/play/index.html". For example, path "/a/pull/S/f"
            // with query "?t=1" gives base "/a", session "S" and token text "t=1". The 6 skips the
            // length of "/pull/". Addresses whose path lacks "/pull/" followed by a segment that
            // ends in "/", or whose query is empty, are rejected above.
            var sessionId = uri.AbsolutePath[(uri.AbsolutePath.IndexOf("/pull/", StringComparison.InvariantCulture) + 6)..];
            sessionId = sessionId[..sessionId.IndexOf('/')];
            var tokenQueryString = uri.Query[1..];
            var baseUrl = uri.AbsolutePath[..uri.AbsolutePath.IndexOf("/pull/", StringComparison.InvariantCulture)];
            // The port is always written out, so a default port also appears, for example ":443"
            // for an https address; the episode ID goes in as recordingId, followed by the
            // original query text.
            var newUri = $"{uri.Scheme}://{uri.Host}:{uri.Port}{baseUrl}/play/index.html?recordingId={entity.ID}&sessionId={sessionId}&{tokenQueryString}";

            // Opens the embedded player as a main tab, with the session recording icon.
            EmbeddedViewManager.Open(this.Engine, null, new EmbeddedRecordingPlayerView(this.CurrentEpisode, new Uri(newUri)), false, OpenConnectionMode.MainTab, false, ImageResources.GetSvgLargeImage(SvgNames.SessionRecording));
        }

        /// <summary>
        /// Reads the global ConnectionManager data source. The date filter combo needs session
        /// recording support, the other controls need log support, and the date selectors are
        /// editable only when Custom is selected.
        /// </summary>
        private void SetControlStates()
        {
            var dataSource = ConnectionManager.DataSource;

            cbDateFilter.Sensitive = dataSource != null && SessionRecordingManager.IsSupported(dataSource);
            cbDateKind.Sensitive = dataSource != null && dataSource.Log.IsSupported;
            butRefresh.Sensitive = dataSource != null && dataSource.Log.IsSupported;
            tvLog.Sensitive = dataSource != null && dataSource.Log.IsSupported;
            dtsStartDateTime.Sensitive = dtsEndDateTime.Sensitive = (DateFilter)(this.cbDateFilter.GetSelectedValue<DateFilter>()) == DateFilter.Custom;
        }

        /// <summary>
        /// For a preset filter the computed bounds are copied into the selectors so they show the
        /// active range; choosing Custom resets both selectors to the last seven days.
        /// </summary>
        private void SetDateFilterValues()
        {
            if (StartDate is not null)
            {
                dtsStartDateTime.Date = (DateTime)StartDate;
            }

            if (EndDate is not null)
            {
                dtsEndDateTime.Date = (DateTime)EndDate;
            }

            if ((DateFilter)this.cbDateFilter.GetSelectedValue<DateFilter>() == DateFilter.Custom)
            {
                SetLastWeekFilter();
            }
        }

        /// <summary>
        /// Uses local time, read twice, so the end can be a few ticks later than exactly seven days
        /// after the start.
        /// </summary>
        private void SetLastWeekFilter()
        {
            dtsStartDateTime.Date = DateTime.Now.AddDays(-7);
            dtsEndDateTime.Date = DateTime.Now;
        }

        /// <summary>
        /// Only pixbuf renderers are changed, and the icon depends on the column alone, so every
        /// row shows the same icon in a given column.
        /// </summary>
        private void TreeCellDataFunc(TreeViewColumn column, CellRenderer cell, ITreeModel model, TreeIter iter)
        {
            if (cell is not CellRendererPixbuf pixbuf)
            {
                return;
            }

            Daldevel.Drawing.Image? image = null;
            if (column == this.colPlayRecording)
            {
                image = ImageResources.GetSvgSmallImage(SvgNames.OpenedSessions);
            }
            else if (column == this.colDownloadRecording)
            {
                image = ImageResources.GetSvgSmallImage(SvgNames.Download);
            }
            else if (column == this.colGoToLog)
            {
                image = ImageResources.GetSvgSmallImage(SvgNames.Log);
            }
            else
            {
                return;
            }

            pixbuf.Pixbuf = (Pixbuf)image;
        }
    }

    /// <summary>
    /// Event payload naming the connection log to open.
    /// </summary>
    public class GoToLogsEventArgs : EventArgs
    {
        public GoToLogsEventArgs(Guid logId)
        {
            LogId = logId;
        }

        public Guid LogId { get; set; }
    }
}
