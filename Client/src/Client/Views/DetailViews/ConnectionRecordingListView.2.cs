/*
 * Shows session recording episodes in a sortable GTK list, filtered by a date range and, when a
 * connection is given, limited to that connection. Each row offers play, download and go-to-log
 * actions. The constructor wires the builder widgets, sets which columns are visible, installs a
 * date sort function, fills the two date combos and loads the first page of data. RefreshData
 * rebuilds the store from the data source's log and keeps the previous selection by id. Row
 * activation and tooltips both work out which icon column was hit and dispatch on it, while
 * date-filter changes are written to the saved options.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using Client.Utils;
using Gtk;
using Gdk;
using Daldevel.Server.Models.Shared.Enums;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Helpers;
using Client.Views.Controls;
using Client.Views.Embedded;

namespace Client.Views.DetailViews
{
    /// <summary>
    /// Carries the id of a recording to navigate to.
    /// </summary>
    public class GoToRecordingsEventArgs : EventArgs
    {
        public GoToRecordingsEventArgs(Guid recordingId)
        {
            RecordingId = recordingId;
        }

        public Guid RecordingId { get; set; }
    }

    /// <summary>
    /// Carries the connection log id of an episode; OnRowActivated raises it through OnGoToLogs.
    /// </summary>
    public class GoToLogsEventArgs : EventArgs
    {
        public GoToLogsEventArgs(Guid logId)
        {
            LogId = logId;
        }

        public Guid LogId { get; set; }
    }

    public class ConnectionRecordingListView : Container
    {
        /// <summary>
        /// Indices into storeLog: name, group, date text, and at index 3 the episode entity itself,
        /// which every lookup, sort and action reads.
        /// </summary>
        const int MODEL_COLUMN_ID_NAME = 0;
        const int MODEL_COLUMN_ID_GROUP = 1;
        const int MODEL_COLUMN_ID_DATE = 2;
        const int MODEL_COLUMN_ID_VALUE = 3;

        /// <summary>
        /// Raised when a row's go-to-log cell is activated, with that episode's ConnectionLogID.
        /// </summary>
        public event EventHandler<GoToLogsEventArgs> OnGoToLogs;

        /// <summary>
        /// Null means recordings of all connections; the name and group columns are then shown and
        /// the go-to-log column hidden.
        /// </summary>
        private readonly Connection connectionInternal;
        /// <summary>
        /// Range pickers that can be edited only while the Custom filter is selected, as set in
        /// SetControlStates.
        /// </summary>
        private readonly DateTimeSelector dtsStartDateTime;
        private readonly DateTimeSelector dtsEndDateTime;

        /// <summary>
        /// Every [UI] field is filled by builder.Autoconnect in the constructor from the builder
        /// definition and is null before that call.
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

        /// <summary>
        /// Creates the builder first so the private constructor's base call can take the root
        /// widget out of it.
        /// </summary>
        public ConnectionRecordingListView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionRecordingListView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("ConnectionRecordingListView"))
        {
            // Must run before anything below, since all [UI] fields used here are null until it
            // does.
            builder.Autoconnect(this);
            this.Translate();
            
            this.dtsStartDateTime = new DateTimeSelector(builder.GetRawOwnedObject("dtsStartDate"));
            this.dtsEndDateTime = new DateTimeSelector(builder.GetRawOwnedObject("dtsEndDate"));

            this.connectionInternal = connection;

            // A per-connection view hides the name and group, which would be the same on every
            // row, and shows the jump to the log instead.
            var isConnectionNull = this.connectionInternal == null;
            this.colConnectionName.Visible = isConnectionNull;
            this.colConnectionGroup.Visible = isConnectionNull;
            this.colGoToLog.Visible = !isConnectionNull;

            // All three icon columns share one data function, which picks the icon by column.
            this.colPlayRecording.SetCellDataFunc(this.colPlayRecording.Cells[0], this.TreeCellDataFunc);
            this.colDownloadRecording.SetCellDataFunc(this.colDownloadRecording.Cells[0], this.TreeCellDataFunc);
            this.colGoToLog.SetCellDataFunc(this.colGoToLog.Cells[0], this.TreeCellDataFunc);
            
            // The date column sorts by the entity's CreationDate rather than the formatted text at
            // column 2, so the order is chronological and not alphabetical; a row without an
            // entity counts as DateTime.MinValue, the oldest possible date.
            this.sortLog.SetSortFunc(MODEL_COLUMN_ID_DATE, (model, iter1, iter2) =>
            {
                var entity1 = model.GetValue(iter1, MODEL_COLUMN_ID_VALUE) as SessionRecordingEpisodeEntity;
                var entity2 = model.GetValue(iter2, MODEL_COLUMN_ID_VALUE) as SessionRecordingEpisodeEntity;

                var value1 = entity1?.CreationDate ?? DateTime.MinValue;
                var value2 = entity2?.CreationDate ?? DateTime.MinValue;

                return value1.CompareTo(value2);
            });

            // Seeds the pickers with the last seven days before the combos are filled.
            this.SetLastWeekFilter();
            
            this.cbDateFilter.PopulateLocalized(value => value == OptionManager.Options.LogConnectionDateFilter);
            this.cbDateKind.PopulateLocalized(value => value == OptionManager.Options.FreConnectionLogListGridDateKind, new[] { ConnectionLogGridDateKind.UpdateDate });
            // Handlers are attached only after both combos are populated, so any Changed raised
            // while filling neither saves options nor refreshes.
            this.cbDateFilter.Changed += this.OnDateFilterChange;
            this.cbDateKind.Changed += this.OnDateKindChange;
            // Copies the selected preset's range into the pickers before the first load.
            this.SetDateFilterValues();

            this.RefreshData();
            // Newest recordings first; set after loading so the rows are already in the store.
            this.sortLog.SetSortColumnId(MODEL_COLUMN_ID_DATE, SortType.Descending);
        }

        /// <summary>
        /// The episode entity of the selected row, read from the value column; null when nothing is
        /// selected.
        /// </summary>
        public SessionRecordingEpisodeEntity CurrentEpisode
        {
            get
            {
                return this.tvLog.GetSelectedValue<SessionRecordingEpisodeEntity>(MODEL_COLUMN_ID_VALUE);
            }
        }

        /// <summary>
        /// Recomputed on every read from the selected DateFilter and the end picker's date; a null
        /// result leaves the end picker unchanged in SetDateFilterValues.
        /// </summary>
        private DateTime? EndDate
        {
            get
            {
                return this.cbDateFilter.GetSelectedValue<DateFilter>().GetEndDate(this.dtsEndDateTime.Date);
            }
        }

        /// <summary>
        /// Same as EndDate, using the start picker's date.
        /// </summary>
        private DateTime? StartDate
        {
            get
            {
                return this.cbDateFilter.GetSelectedValue<DateFilter>().GetStartDate(this.dtsStartDateTime.Date);
            }
        }

        /// <summary>
        /// Reloads every episode that matches the current connection and dates, then selects the
        /// same recording again if it is still listed.
        /// </summary>
        public void RefreshData()
        {
            try
            {
                // The selected recording's id is taken before Clear and selected again by id
                // after refilling.
                var selectedId = this.CurrentEpisode?.ID;
                this.storeLog.Clear();

                // With no connection the ConnectionID is null.
                var filter = new SessionRecordingFilter() { ConnectionID = this.connectionInternal?.ID, StartDate = this.StartDate, EndDate = this.EndDate };

                using (DebugStopwatchManager.Create("Connection.GetRecording"))
                {
                    var episodeEntities = ConnectionManager.DataSource.Log.GetRecordingEpisodes(filter);

                    foreach (var episode in episodeEntities)
                    {
                        // Name and group come from ConnectionManager.Connections by ConnectionID;
                        // an episode whose connection is not found gets empty strings for both.
                        episode.ConnectionName = ConnectionManager.Connections.FirstOrDefault(c => c.ID == episode.ConnectionID)?.Name ?? string.Empty;
                        episode.ConnectionGroup = ConnectionManager.Connections.FirstOrDefault(c => c.ID == episode.ConnectionID)?.GetGroupNameFormatted() ?? string.Empty;
                        // The date text uses FormatManager's format only for display; the sort
                        // function reads the entity instead.
                        storeLog.AppendValues(episode.ConnectionName, episode.ConnectionGroup, episode.CreationDate.ToString(FormatManager.GetDateTimeFormat(false, false)), episode);
                    }
                }

                // If the previously selected recording is no longer in the results, nothing is
                // selected.
                if (selectedId.HasValue)
                {
                    this.SelectRecordingById(selectedId.Value);
                }

                this.SetControlStates();
            }
            catch (Exception e)
            {
                // On any failure the store is emptied so no partial list is left, then the error
                // is logged and shown to the user.
                this.storeLog.Clear();
                LogManager.LogDebug(e);
                UIManager.ShowErrorMessage(e.Message);
            }
        }

        /// <summary>
        /// Walks tvLog.Model in its current order; returning false moves on to the next row, and
        /// true stops after selecting the first row whose entity has this id.
        /// </summary>
        public void SelectRecordingById(Guid id)
        {
            this.tvLog.Model.Foreach((model, _, iter) =>
            {
                if (model.GetValue(iter, MODEL_COLUMN_ID_VALUE) is not SessionRecordingEpisodeEntity recording)
                {
                    return false;
                }

                if (recording.ID != id)
                {
                    return false;
                }

                this.tvLog.Selection.SelectIter(iter);
                return true;
            });
        }

        /// <summary>
        /// Builds the web player address from the recording's pull URL and opens it in an embedded
        /// view.
        /// </summary>
        private void PlayRecording(SessionRecordingEpisodeEntity entity)
        {
            if (entity is null)
            {
                return;
            }

            // Only RDMSConnectionDataSource provides recording URLs; with any other data source
            // nothing happens.
            if (ConnectionManager.DataSource is not RDMSConnectionDataSource dataSource)
            {
                return;
            }

            // Only the URL of the returned pair is used here.
            string url = dataSource.GetRecordingUrl(entity.ID).Item1;

            if (String.IsNullOrEmpty(url))
            {
                UIManager.ShowErrorMessage(MsgResources.RecordingFileNotFound);
                return;
            }

            if (!System.Uri.TryCreate(url, System.UriKind.Absolute, out var rawUriDetails))
            {
                UIManager.ShowErrorMessage(String.Format(MsgResources.CouldNotParseTheURLX, url));
                return;
            }

            // The session id is the path segment right after "/pull/" up to the next slash, e.g.
            // "/tenant/pull/abc/file" gives "abc"; the +6 skips the six characters of "/pull/". A
            // URL without "/pull/" is reported as unparsable; without a slash after the id the
            // rest of the path is the id.
            var pullIndex = rawUriDetails.AbsolutePath.IndexOf("/pull/", StringComparison.InvariantCulture);
            if (pullIndex < 0)
            {
                UIManager.ShowErrorMessage(String.Format(MsgResources.CouldNotParseTheURLX, url));
                return;
            }

            var sessionId = rawUriDetails.AbsolutePath.Substring(pullIndex + 6);
            var slashIndex = sessionId.IndexOf('/');
            if (slashIndex >= 0)
            {
                sessionId = sessionId.Substring(0, slashIndex);
            }
            // Query drops its leading '?' so the rest can be appended after '&'; an empty query
            // stays empty.
            var query = rawUriDetails.Query.TrimStart('?');
            // Everything before "/pull/", "/t1" in the example; it is empty when the path starts
            // with "/pull/".
            var tenantName = rawUriDetails.AbsolutePath.Substring(0, rawUriDetails.AbsolutePath.IndexOf("/pull/", StringComparison.InvariantCulture));
            var recordingAccessPath = $"{rawUriDetails.Scheme}://{rawUriDetails.Host}:{rawUriDetails.Port}{tenantName}/play/index.html?recordingId={entity.ID}&sessionId={sessionId}&{query}";
            
            // Opens the player as a new embedded view.
            EmbeddedViewManager.Open(null, new EmbeddedRecordingPlayerView(this.CurrentEpisode, new Uri(recordingAccessPath)), false, OpenConnectionMode.New, false, ImageResources.GetSvgLargeImage(SvgNames.SessionRecording));
        }

        /// <summary>
        /// Downloads a recording in one of two ways: server recordings are fetched from their URL
        /// once the user has chosen a file, while other types are fetched as bytes first and
        /// written to the chosen file.
        /// </summary>
        private void DownloadRecording(SessionRecordingEpisodeEntity entity)
        {
            if (entity is null)
            {
                return;
            }

            // Checked before any data source call, since nothing can be fetched while offline.
            if (OfflineManager.IsOffline)
            {
                UIManager.ShowErrorMessage(MsgResources.RecordingsCannotBeDownloadedWhileInOfflineMode);
                return;
            }

            if (ConnectionManager.DataSource is not RDMSConnectionDataSource dataSource)
            {
                return;
            }

            try
            {
                // The save dialog suggests the name of the episode's own connection.
                var recordingConnectionName = entity.ConnectionName;
                string recordingUrl;
                string recordingFileExt;
                RecordingSessionType recordingFileType;

                // The progress indicator is hidden in finally even when the call throws; the outer
                // catch then logs the error and shows it.
                try
                {
                    UIManager.ShowWaitProgress(MsgResources.DownloadingRecording);
                    (recordingUrl, recordingFileType) = dataSource.GetRecordingUrl(entity.ID);
                }
                finally
                {
                    UIManager.HideWaitProgress();
                }

                if (String.IsNullOrEmpty(recordingUrl))
                {
                    UIManager.ShowErrorMessage(MsgResources.RecordingFileNotFound);
                    return;
                }

                // The save filter follows the URL's file extension: ".../rec.cast" gives "cast"
                // and the asciicast filter, "trp" the terminal playback filter, and any other
                // extension the WebM filter.
                if (recordingFileType == RecordingSessionType.Server)
                {
                    var fileUri = new Uri(recordingUrl);
                    var fileName = Path.GetFileName(fileUri.AbsolutePath);

                    recordingFileExt = Path.GetExtension(fileName).TrimStart('.');

                    string[] filters = recordingFileExt switch
                    {
                        "trp" => FilterConsts.TERMINAL_PLAYBACK_TRP_FILTER,
                        "cast" => FilterConsts.ASCIICAST_FILTER,
                        _ => FilterConsts.VIDEO_FILTER_WEBM,
                    };

                    // Save callback that downloads to the chosen path after the user confirms, so
                    // the transfer starts only once a target exists.
                    void DownloadRecording(string recordingFilePath)
                    {
                        try
                        {
                            UIManager.ShowWaitProgress(MsgResources.DownloadingRecording);

                            using WebClient wc = new WebClient();
                            wc.DownloadFile(recordingUrl, recordingFilePath);
                        }
                        finally
                        {
                            UIManager.HideWaitProgress();
                        }

                        // Every type except trp is opened after the download.
                        if (recordingFileExt != "trp")
                        {
                            ProcessManager.Start(recordingFilePath, "", true);
                        }
                    }

                    UIManager.ShowSavePanel(filters, recordingConnectionName, DownloadRecording, OptionManager.Options.DownloadRecordingPath);
                    // Returns so the byte-download path below does not also run.
                    return;
                }


                (byte[] Bytes, string FileExt) recording;
                try
                {
                    UIManager.ShowWaitProgress(MsgResources.DownloadingRecording);
                    // For other types the bytes are fetched before the dialog, so a failed fetch
                    // is reported as not found without first asking for a path.
                    recording = dataSource.DownloadRecording(entity.ID);
                }
                finally
                {
                    UIManager.HideWaitProgress();
                }

                if (recording.Bytes is null)
                {
                    UIManager.ShowErrorMessage(MsgResources.RecordingFileNotFound);
                    return;
                }

                // Only "trp" changes the filter; any other extension is offered as WebM.
                var filter = recording.FileExt == "trp" ? FilterConsts.TERMINAL_PLAYBACK_TRP_FILTER : FilterConsts.VIDEO_FILTER_WEBM;

                UIManager.ShowSavePanel(filter, recordingConnectionName, filename =>
                {
                    // An empty filename writes nothing.
                    if (string.IsNullOrEmpty(filename))
                    {
                        return;
                    }

                    File.WriteAllBytes(filename, recording.Bytes);

                    if (recording.FileExt != "trp")
                    {
                        ProcessManager.Start(filename, "", true);
                    }
                }, OptionManager.Options.DownloadRecordingPath);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                UIManager.ShowErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Enables the date filter only if the data source supports session recording; the kind
        /// combo, refresh and list also need log support. The pickers are enabled only for the
        /// Custom filter.
        /// </summary>
        private void SetControlStates()
        {
            var dataSource = ConnectionManager.DataSource;
            this.cbDateFilter.Sensitive = dataSource != null && SessionRecordingManager.IsSupported(dataSource);
            this.cbDateKind.Sensitive = dataSource != null && dataSource.Log.IsSupported;
            this.butRefresh.Sensitive = dataSource != null && dataSource.Log.IsSupported;
            this.tvLog.Sensitive = dataSource != null && dataSource.Log.IsSupported;
            this.dtsStartDateTime.Sensitive = this.dtsEndDateTime.Sensitive = this.cbDateFilter.GetSelectedValue<DateFilter>() == DateFilter.Custom;
        }

        /// <summary>
        /// Copies the preset's computed range into the pickers. When Custom is selected it then
        /// resets them to the last week, overriding those values.
        /// </summary>
        private void SetDateFilterValues()
        {
            if (this.StartDate.HasValue)
            {
                this.dtsStartDateTime.Date = this.StartDate.Value;
            }

            if (this.EndDate.HasValue)
            {
                this.dtsEndDateTime.Date = this.EndDate.Value;
            }

            // If filter is updated to custom, set last week date range by default.
            if (this.cbDateFilter.GetSelectedValue<DateFilter>() == DateFilter.Custom)
            {
                SetLastWeekFilter();
            }
        }

        private void SetLastWeekFilter()
        {
            // Covers now minus seven days up to now, including the time of day, e.g. from the 3rd
            // at 14:05 to the 10th at 14:05.
            this.dtsStartDateTime.Date = DateTime.Now.AddDays(-7);
            this.dtsEndDateTime.Date = DateTime.Now;
        }

        /// <summary>
        /// Selection changes can affect control states, so they are recomputed.
        /// </summary>
        private void OnLogSelectionChange(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        /// <summary>
        /// Sets the same icon on every row of a column; the row contents are not read. Renderers
        /// that are not pixbufs and columns other than the three action columns are left untouched.
        /// </summary>
        private void TreeCellDataFunc(TreeViewColumn column, CellRenderer cell, ITreeModel model, TreeIter iter)
        {
            if (cell is not CellRendererPixbuf pixbuf)
            {
                return;
            }

            Daldevel.Drawing.Image img = null;
            
            if(column == this.colPlayRecording)
            {
                img = ImageResources.GetSvgSmallImage(SvgNames.OpenedSessions);
            }
            else if (column == this.colDownloadRecording)
            {
                img = ImageResources.GetSvgSmallImage(SvgNames.Download);
            }
            else if (column == this.colGoToLog)
            {
                img = ImageResources.GetSvgSmallImage(SvgNames.Log);
            }
            else
            {
                return;
            }

            pixbuf.Pixbuf = (Pixbuf)img;
        }

        /// <summary>
        /// Changing the filter updates the pickers, the saved option and the control states but
        /// does not reload; the list changes on Refresh or when the date kind changes.
        /// </summary>
        private void OnDateFilterChange(object sender, EventArgs args)
        {
            this.SetDateFilterValues();
            OptionManager.Options.LogConnectionDateFilter = this.cbDateFilter.GetSelectedValue<DateFilter>();
            OptionManager.SaveOptions(); // must be saved here
            this.SetControlStates();
        }

        private void OnDateKindChange(object sender, EventArgs args)
        {
            // The list is reloaded before the new kind is saved.
            this.RefreshData();
            OptionManager.Options.FreConnectionLogListGridDateKind = this.cbDateKind.GetSelectedValue<ConnectionLogGridDateKind>();
            OptionManager.SaveOptions(); // must be saved here
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            this.RefreshData();
        }

        /// <summary>
        /// Activation acts according to the clicked column; activating any other column does
        /// nothing.
        /// </summary>
        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            if (!this.tvLog.Model.GetIter(out var iter, args.Path))
            {
                return;
            }

            if (this.tvLog.Model.GetValue(iter, MODEL_COLUMN_ID_VALUE) is not SessionRecordingEpisodeEntity recordingEpisode)
            {
                return;
            }

            if(args.Column == this.colPlayRecording)
            {
                this.PlayRecording(recordingEpisode);
                return;
            }

            if (args.Column == this.colDownloadRecording)
            {
                this.DownloadRecording(recordingEpisode);
                return;
            }

            if (args.Column == this.colGoToLog)
            {
                this.OnGoToLogs?.Invoke(this, new GoToLogsEventArgs(recordingEpisode.ConnectionLogID));
            }
        }

        private void OnQueryTooltip(object sender, QueryTooltipArgs args)
        {
            // GetPathAtPos and GetCellArea work in bin-window coordinates, so the pointer position
            // is converted from widget coordinates first.
            this.tvLog.ConvertWidgetToBinWindowCoords(args.X, args.Y, out int x, out int y);

            if (!this.tvLog.GetPathAtPos(x, y, out var path))
            {
                args.RetVal = false;
                return;
            }

            if (!this.tvLog.Model.GetIter(out var iter, path))
            {
                args.RetVal = false;
                return;
            }

            if (this.tvLog.Model.GetValue(iter, MODEL_COLUMN_ID_VALUE) is not SessionRecordingEpisodeEntity recordingEpisode)
            {
                args.RetVal = false;
                return;
            }

            var cellRectPlayRecording = this.tvLog.GetCellArea(path, this.colPlayRecording);
            var cellRectDownloadRecording = this.tvLog.GetCellArea(path, this.colDownloadRecording);
            var cellRectGoToLog = this.tvLog.GetCellArea(path, this.colGoToLog);

            // The bounds are inclusive, so a point on an edge shared by two cells gets the tooltip
            // of the earlier check. Setting RetVal to true shows the tooltip, and false suppresses
            // it.
            if (x >= cellRectPlayRecording.X && x <= (cellRectPlayRecording.X + cellRectPlayRecording.Width) && y >= cellRectPlayRecording.Y && y <= (cellRectPlayRecording.Y + cellRectPlayRecording.Height))
            {
                args.Tooltip.Text = UIResources.lblPlayRecording;
            }
            else if (x >= cellRectDownloadRecording.X && x <= (cellRectDownloadRecording.X + cellRectDownloadRecording.Width) && y >= cellRectDownloadRecording.Y && y <= (cellRectDownloadRecording.Y + cellRectDownloadRecording.Height))
            {
                args.Tooltip.Text = UIResources.lblDownloadRecording;
            }
            else if (x >= cellRectGoToLog.X && x <= (cellRectGoToLog.X + cellRectGoToLog.Width) && y >= cellRectGoToLog.Y && y <= (cellRectGoToLog.Y + cellRectGoToLog.Height))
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
    }
}
