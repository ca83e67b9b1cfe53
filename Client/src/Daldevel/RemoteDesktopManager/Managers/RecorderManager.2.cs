/*
 * Drives session recording for embedded connection views. StartRecording picks a recorder through
 * GetSessionRecorder and adds it to the Recorders map keyed by view. For frame-based capture it
 * also subscribes a timer whose ticks go RecordFrameTick, then RecordData, then either
 * RecordTrpData (raw terminal bytes) or RecordWebMData (thumbnail images). StopRecording removes
 * the view from the map, tears the timer down, ends the recorder and saves recordings whose target
 * is not the recording server. The map is shared between these calls and the timer handler, so
 * every access takes a lock on it. Token is a static gateway token cached by GenerateToken.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Recording;
using Daldevel.Utils;
using Gdk;
using Service = Daldevel.RemoteDesktopManager.Business.Service;
using Client;
using Client.Interfaces;
using Client.Views.Embedded;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class RecorderManager
    {
        /// <summary>
        /// Holds one active recorder per view. An entry is added only after recorder.StartRecording
        /// succeeds and is removed in StopRecording, and the frame handlers do nothing for a view
        /// without an entry. Every read and write locks the dictionary because the timer's Elapsed
        /// handler also reads it.
        /// </summary>
        static readonly Dictionary<IRecordingView, ISessionRecorder> Recorders = new Dictionary<IRecordingView, ISessionRecorder>();

        /// <summary>
        /// Filled at most once by GenerateToken, which returns early while it is non-null, so every
        /// later view reuses the same token.
        /// </summary>
        public static DaldevelRecordingToken Token { get; set; }

        /// <summary>
        /// Capture rate in frames per second; the timer interval is 1000.0 / FRAME_RATE, so 1000 ms
        /// at a rate of 1.
        /// </summary>
        const int FRAME_RATE = 1;
        /// <summary>
        /// Rate passed to every recorder for playback, separate from the capture rate above.
        /// </summary>
        const int PLAYBACK_FRAME_RATE = 5;

        /// <summary>
        /// The default size is used both as the fallback in InsertBlackScreen and as the capture
        /// size that StartRecording hands to every recorder.
        /// </summary>
        static readonly int defaultHeight;
        static readonly int defaultWidth;

        static RecorderManager()
        {
            defaultWidth = 1024;
            defaultHeight = 768;
        }
        
        /// <summary>
        /// Asks the gateway of an RDMS data source for a recording token, but only when none is
        /// cached. With a non-RDMS data source it returns silently and Token stays null. When the
        /// gateway returns no token or throws, it shows an error and leaves Token null, so the next
        /// call tries again.
        /// </summary>
        public static void GenerateToken(BaseEmbeddedView view)
        {
            if (Token != null)
            {
                return;
            }
            
            RDMSConnectionDataSource rdmsDataSource = ConnectionManager.DataSource as RDMSConnectionDataSource;
            DaldevelRecordingToken token;
            Connection connection = view.Connection;
            // Prefers the gateway session ID from the connection's metadata and falls back to the
            // connection result's ID; SetRecordingGatewayIds uses the same fallback.
            var sessionId = connection.DaldevelGatewaySessionMetadata?.SessionID ?? view.ConnectionResult.ID ;
            
            try
            {
                if (rdmsDataSource == null)
                {
                    return;
                }

                (token, string error) = rdmsDataSource.DaldevelGateway.GenerateRecordingToken(connection, sessionId);
            
                if (token == null)
                {
                    UIManager.ShowErrorMessage(string.Format(Properties.MsgResources.UnableToConnectWithDaldevelGatewayX, error));
                    return;
                }
            }
            catch (Exception e)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(e);
                UIManager.ShowErrorMessage(string.Format(Properties.MsgResources.UnableToConnectWithDaldevelGatewayX, e.Message));
                return;
            }
     
            // Reached only on the success path, so a failed request never replaces a null Token
            // with anything.
            Token = token;
        }
        
        /// <summary>
        /// Does nothing unless recording is enabled. It ensures a token exists, then stamps the
        /// gateway ID and session ID onto the connection result. The gateway ID becomes null
        /// whenever no token could be obtained.
        /// </summary>
        public static void SetRecordingGatewayIds(BaseEmbeddedView view)
        {
            if (!view.ConnectionResult.HasSessionRecording)
            {
                return;
            }
            
            GenerateToken(view);
            
            view.ConnectionResult.RecordingDaldevelGatewayId = Token?.GatewayId;
            view.ConnectionResult.RecordingDaldevelGatewaySessionId = view.Connection.DaldevelGatewaySessionMetadata?.SessionID ?? view.ConnectionResult.ID;
        }
        
        /// <summary>
        /// Creates an 8-bit RGBA pixbuf and zeroes every channel. A value of -1 selects the
        /// default, so InsertBlackScreen() gives 1024x768 and InsertBlackScreen(800) gives 800x768.
        /// </summary>
        public static Gdk.Pixbuf InsertBlackScreen(int width = -1, int height = -1)
        {
            Gdk.Pixbuf pixbuf = new Gdk.Pixbuf(Colorspace.Rgb, true, 8, width == -1 ? defaultWidth : width, height == -1 ? defaultHeight : height);
            pixbuf.Fill(0);
            return pixbuf;
        }

        /// <summary>
        /// An explicit setting on the connection wins. Otherwise it scans the inherited groups from
        /// the last array element toward the first and returns the first non-Inherit target. If
        /// every level inherits, the connection's own Inherit value is returned.
        /// </summary>
        public static SessionRecordingTarget GetInheritedSessionRecordingTarget(Connection connection)
        {
            if (connection.Recording.SessionRecordingTarget != SessionRecordingTarget.Inherit)
            {
                return connection.Recording.SessionRecordingTarget;
            }

            Connection[] groups = GroupConnectionTypeManager.GetInheritedGroups(connection);

            for (int i = groups.Length - 1; i >= 0; i--)
            {
                Connection group = groups[i];

                if (group.Recording.SessionRecordingTarget != SessionRecordingTarget.Inherit)
                {
                    return group.Recording.SessionRecordingTarget;
                }
            }

            return connection.Recording.SessionRecordingTarget;
        }
        
        /// <summary>
        /// Terminal data is recorded as raw bytes only for SSH or Telnet terminal views, and only
        /// when the target is Local, or RecordingServer with a TRP recording type. For example, a
        /// Telnet view sent to the recording server with any other recording type falls through to
        /// image capture like a graphical session.
        /// </summary>
        public static void RecordData(IRecordingView view)
        {
            bool isTRPSupported = view is EmbeddedSshTerminalView || view is EmbeddedTelnetTerminalView;

            if (isTRPSupported)
            {
                isTRPSupported = view.ConnectionResult.SessionRecordingTarget == SessionRecordingTarget.Local;

                if (!isTRPSupported) 
                {
                    isTRPSupported = view.ConnectionResult.SessionRecordingTarget == SessionRecordingTarget.RecordingServer &&
                                     (ConnectionManager.DataSourceSettings.SSHSessionRecordingType == SessionRecordingType.TrpDynamic ||
                                      ConnectionManager.DataSourceSettings.SSHSessionRecordingType == SessionRecordingType.TrpStatic);
                }
            }

            if (isTRPSupported)
            {
                RecordTrpData(view);
            }
            else
            {
                RecordWebMData(view);
            }
        }
        
        /// <summary>
        /// Returns whether the connection may proceed. True means either that recording started or
        /// that it could be skipped. False means recording is mandatory and could not start, or the
        /// view cannot be recorded at all.
        /// </summary>
        public static bool StartRecording(BaseEmbeddedView view)
        {
            // No recording was requested, so the session proceeds untouched.
            if (view?.ConnectionResult == null || !view.ConnectionResult.HasSessionRecording) 
                return true;

            IRecordingView recordingView = view as IRecordingView;

            // Recording is requested but the view has no recording support, so the connection is
            // refused.
            if (recordingView == null)
                return false;

            // This test reads the connection's own target setting, not the resolved one;
            // CanRemoteRecord returns false only in Obligatory mode.
            if (view.Connection.Recording.SessionRecordingTarget == SessionRecordingTarget.RecordingServer && !CanRemoteRecord(view))
            {
                return false;
            }

            // CanRemoteRecord may have cleared HasSessionRecording and still returned true for a
            // non-obligatory mode; this line lets such a session continue unrecorded.
            if (!view.ConnectionResult.HasSessionRecording)
                return true;

            // With a TRP recording type, xterm views start their own capture. The file path is
            // empty when the target is the recording server. On failure, recording is switched off
            // for the session.
            if (ConnectionManager.DataSourceSettings.SSHSessionRecordingType == SessionRecordingType.TrpDynamic
                || ConnectionManager.DataSourceSettings.SSHSessionRecordingType == SessionRecordingType.TrpStatic)
            {
                EmbeddedXtermView xtermView = view as EmbeddedXtermView;

                if (xtermView != null && !xtermView.StartCapture(GetTerminalRecordingPath(recordingView), view.ConnectionResult.SessionRecordingTarget))
                {
                    view.ConnectionResult.HasSessionRecording = false;
                    LogManager.LogDebug("StartRecording: SSH/Telnet unable to start capture.");
                    UIManager.ShowErrorMessage(Properties.MsgResources.UnableToStartRecording);
                    // Failing to record blocks the session only when the mode is Obligatory or
                    // RemoteOnly; any other mode lets it continue unrecorded.
                    return view.ConnectionResult.SessionRecordingMode != SessionRecordingMode.Obligatory && view.ConnectionResult.SessionRecordingMode != SessionRecordingMode.RemoteOnly;
                }
            }

            // The timer carries the view in Data so that RecordFrameTick can look up the view's
            // recorder.
            RecorderTimer timer = new RecorderTimer
            {
                    Interval = 1000.0 / FRAME_RATE,
                    Data = view,
                    AutoReset = true
            };

            // Null only when the resolved target is the recording server and neither the recording
            // server nor gateway recording is enabled.
            ISessionRecorder recorder = GetSessionRecorder(timer, defaultWidth, defaultHeight, view);

            if (recorder == null)
            {
                UIManager.ShowErrorMessage(Properties.MsgResources.UnableToStartRecording);
                return view.ConnectionResult.SessionRecordingMode != SessionRecordingMode.Obligatory && view.ConnectionResult.SessionRecordingMode != SessionRecordingMode.RemoteOnly;
            }

            // Records analytics only; targets other than Local and RecordingServer log nothing
            // here.
            switch (view.ConnectionResult.SessionRecordingTarget)
            {
                case (SessionRecordingTarget.Local):
                    AnalyticsManager.AddFeatureEvent(FeatureType.SessionRecording, "Local");
                    break;
                case (SessionRecordingTarget.RecordingServer):
                    if (ConnectionManager.DataSource is RDMSConnectionDataSource)
                    {
                        AnalyticsManager.AddFeatureEvent(FeatureType.SessionRecording, "Remote",
                            ConnectionManager.DataSourceSettings.DaldevelGatewayRecordingEnabled
                                ? "BRAROVAN-GatewayRecorder"
                                : "BRAROVAN-LegacyRecorder");
                    }
                    else
                    {
                        AnalyticsManager.AddFeatureEvent(FeatureType.SessionRecording, "Remote");
                    }

                    break;
            }

            // When this is true and the data source supports remote TRP recording, the timer is
            // neither subscribed nor started. StopRecording repeats the same test to skip tearing
            // it down, so the conditions here, at the start and in StopRecording must stay
            // identical.
            bool usesSSHTRPRecording = view is EmbeddedXtermView && (ConnectionManager.DataSourceSettings.SSHSessionRecordingType == SessionRecordingType.TrpDynamic || ConnectionManager.DataSourceSettings.SSHSessionRecordingType == SessionRecordingType.TrpStatic);

            if (!usesSSHTRPRecording || !ConnectionManager.DataSource.SupportRemoteTRPRecording) 
                timer.Elapsed += RecordFrameTick;

            string uploadUrl = null;
            
            // Gateway recording requests a fresh token for each start, keyed by the connection
            // result's ID. Unlike GenerateToken, this token is not cached in Token. Its
            // RecordingUrl becomes the upload URL, and a failure refuses the connection whatever
            // the recording mode.
            if (ConnectionManager.DataSourceSettings.DaldevelGatewayRecordingEnabled
                && view.ConnectionResult.SessionRecordingTarget == SessionRecordingTarget.RecordingServer
                && ConnectionManager.DataSource is RDMSConnectionDataSource rdms)
            {
                Connection connection = view.Connection;
                var id = view.ConnectionResult.ID;
                
                DaldevelRecordingToken token;
            
                try
                {
                    (token, string error) = rdms.DaldevelGateway.GenerateRecordingToken(connection, id);
            
                    if (token == null)
                    {
                        UIManager.ShowErrorMessage(
                            string.Format(Properties.MsgResources.UnableToConnectWithDaldevelGatewayX, error));
                        return false;
                    }
                }
                catch (Exception e)
                {
                    LogManager.LogSilentErrorWithoutErrorHandling(e);
                    UIManager.ShowErrorMessage(
                        string.Format(Properties.MsgResources.UnableToConnectWithDaldevelGatewayX, e.Message));
                    return false;
                }

                uploadUrl = token.RecordingUrl;
            }

            // uploadUrl stays null unless gateway recording applies.
            var result = recorder.StartRecording(uploadUrl);
            
            // For external recorders, the interruption is logged and the recorder's own error text
            // is shown when it has one; otherwise a generic message is shown.
            if (!result.CanStartRecording)
            {
                if (recorder.IsExternalRecording)
                {
                    LogManager.LogRemoteRecordingInterrupted(view.Connection);
                }

                view.ConnectionResult.HasSessionRecording = false;
                LogManager.LogDebug("StartRecording: Unable to start recording.");
                if (recorder.IsExternalRecording && !string.IsNullOrEmpty(result.ErrorMessage))
                {
                    UIManager.ShowErrorMessage(result.ErrorMessage);
                }
                else
                {
                    UIManager.ShowErrorMessage(Properties.MsgResources.UnableToStartRecording);
                }

                // Applies the same Obligatory/RemoteOnly rule as above, with an extra null check
                // on the connection result.
                return view.ConnectionResult != null && view.ConnectionResult.SessionRecordingMode != SessionRecordingMode.Obligatory && view.ConnectionResult.SessionRecordingMode != SessionRecordingMode.RemoteOnly;
            }

            if (view.EmbeddedContainer != null)
            {
                view.EmbeddedContainer.IsRecording = true;
            }

            // The view is registered before the timer starts, so the first Elapsed tick finds an
            // entry instead of returning early.
            lock (Recorders)
            {
                Recorders.Add(recordingView, recorder);
            }

            if (!usesSSHTRPRecording || !ConnectionManager.DataSource.SupportRemoteTRPRecording)
                timer.Start();

            return true;
        }

        /// <summary>
        /// Does nothing for views without an active recording or without a registered recorder, so
        /// a second call returns early. The entry is removed first, which makes later timer ticks
        /// skip the view. The timer is then stopped, unsubscribed and disposed, and the recorder is
        /// ended before any save.
        /// </summary>
        public static void StopRecording(IRecordingView view)
        {
            if (view?.ConnectionResult == null || !view.ConnectionResult.HasSessionRecording) 
                return;

            ISessionRecorder recorder;

            lock (Recorders)
            {
                if (!Recorders.TryGetValue(view, out recorder)) 
                    return;

                Recorders.Remove(view);
            }

            bool usesSSHTRPRecording = view is EmbeddedXtermView && (ConnectionManager.DataSourceSettings.SSHSessionRecordingType == SessionRecordingType.TrpDynamic || ConnectionManager.DataSourceSettings.SSHSessionRecordingType == SessionRecordingType.TrpStatic);

            if (!usesSSHTRPRecording || !ConnectionManager.DataSource.SupportRemoteTRPRecording)
            {
                recorder.Timer.Stop();
                recorder.Timer.Elapsed -= RecordFrameTick;
                recorder.Timer.Dispose();
            }

            recorder.EndRecording();

            if (view.EmbeddedContainer != null)
            {
                view.EmbeddedContainer.IsRecording = false;
            }

            // When the data source cannot be found, the recording has already ended, but it is not
            // saved and an error is shown.
            BaseConnectionDataSource dataSource = DataSourceManager.FindDataSource(view.ConnectionResult.DataSourceID, false);

            if (dataSource == null)
            {
                LogManager.LogSilentError("Unable to save the recording: Datasource is null.", true);
                UIManager.ShowErrorMessage(Properties.MsgResources.UnableToSaveSessionRecordingPleaseCheckTheApplicationLogs);
                return;
            }

            // Saving happens only when the resolved target is not the recording server, so local
            // recordings are saved through SessionRecordingManager.
            if (SessionRecordingManager.ResolveSessionRecordingTarget(view.ConnectionResult.Connection) != SessionRecordingTarget.RecordingServer)
            {
                if (OfflineManager.IsOffline)
                {
                    SessionRecordingManager.Save(view.ConnectionResult.Connection.ID.ToString(), view.ConnectionResult.RepositoryID, view.ConnectionResult.SessionRecordingID, dataSource, SessionRecordingManager.ResolveFileUploadingMode(view.ConnectionResult.Connection));
                }
                else
                {
                    SessionRecordingManager.Save(view.ConnectionResult.Connection.ID.ToString(), view.ConnectionResult.RepositoryID, view.ConnectionResult.SessionRecordingID, dataSource, SessionRecordingManager.ResolveFileUploadingMode(view.ConnectionResult.Connection));
                }
            }
        }

        /// <summary>
        /// Checks that remote recording is possible: the client must be online, the data source
        /// must be RDMS, and either the recording server or gateway recording must be enabled. Each
        /// failed check clears HasSessionRecording, shows a reason and returns false only in
        /// Obligatory mode; RemoteOnly still returns true here.
        /// </summary>
        static bool CanRemoteRecord(BaseEmbeddedView embeddedView)
        {
            if (OfflineManager.IsOffline)
            {
                embeddedView.ConnectionResult.HasSessionRecording = false;
                UIManager.ShowErrorMessage(Properties.MsgResources.RemoteSessionRecordingIsUnavailableWhileInOfflineMode);
                return embeddedView.ConnectionResult.SessionRecordingMode != SessionRecordingMode.Obligatory;
            }

            if (!(ConnectionManager.DataSource is RDMSConnectionDataSource))
            {
                embeddedView.ConnectionResult.HasSessionRecording = false;
                UIManager.ShowErrorMessage(Properties.MsgResources.RemoteSessionRecordingIsOnlyAvailableWhileUsingADPSDataSource);
                return embeddedView.ConnectionResult.SessionRecordingMode != SessionRecordingMode.Obligatory;
            }
            
            if (ConnectionManager.DataSourceSettings.RecordingServerEnabled 
                || ConnectionManager.DataSourceSettings.DaldevelGatewayRecordingEnabled)
            {
                return true;
            }

            embeddedView.ConnectionResult.HasSessionRecording = false;
            UIManager.ShowErrorMessage(Properties.MsgResources.EnableRecordingServerToUseRemoteSessionRecording);
            return embeddedView.ConnectionResult.SessionRecordingMode != SessionRecordingMode.Obligatory;
        }

        /// <summary>
        /// Returns an empty string for the recording server target and on any error. Otherwise it
        /// expects the resolved path as "directory;fileName", splits out the two entries and builds
        /// a file name that does not exist yet.
        /// </summary>
        static string GetTerminalRecordingPath(IRecordingView view)
        {
            BaseEmbeddedView embeddedView = view as BaseEmbeddedView;

            if (view.ConnectionResult.SessionRecordingTarget == SessionRecordingTarget.RecordingServer)
            {
                return string.Empty;
            }

            SessionRecordingManager.ResolveSessionRecordingPath(embeddedView?.Connection, embeddedView?.ConnectionResult.SessionRecordingID, embeddedView?.ConnectionResult.SessionRecordingFileName);
            string paths = SessionRecordingManager.GetResolvedSessionRecordingPath(embeddedView?.ConnectionResult.SessionRecordingID);

            if (String.IsNullOrEmpty(paths))
            {
                LogManager.LogSilentError("Unable to save the recording, the paths are empty.", true);
                UIManager.ShowErrorMessage(Properties.MsgResources.UnableToSaveSessionRecordingPleaseCheckTheApplicationLogs);
                return string.Empty;
            }

            var paths2 = paths.Split(new[] {";"}, StringSplitOptions.RemoveEmptyEntries);

            // Empty entries are dropped before this count, so "dir;;name" still yields two parts,
            // while a value without a separator is rejected.
            if (paths2.Length != 2)
            {
                LogManager.LogSilentError("Unable to save the recording, wrong path length.", true);
                UIManager.ShowErrorMessage(Properties.MsgResources.UnableToSaveSessionRecordingPleaseCheckTheApplicationLogs);
                return string.Empty;
            }

            string directory = paths2[0];
            string fileName = paths2[1];

            string xmlName = System.IO.Path.GetFileNameWithoutExtension(fileName);
            string extension = System.IO.Path.GetExtension(fileName);

            // Deletes the folder given by the directory part of the second entry before the name
            // is chosen.
            FileUtils.DeleteDirectory(System.IO.Path.GetDirectoryName(fileName), true, true, true, true);

            string filePath = System.IO.Path.Combine(directory, System.IO.Path.GetFileName(fileName));

            // Appends a counter until the name is free. For example, when rec.trp exists it tries
            // rec_(1).trp, then rec_(2).trp, and so on, always inside the first entry's directory.
            for (int i = 1; System.IO.File.Exists(filePath); i++)
            {
                string tempFileName = $"{xmlName}_({i})";
                filePath = System.IO.Path.Combine(directory, tempFileName + extension);
            }

            return filePath;
        }

        /// <summary>
        /// Uses the resolved, inherited target. Remote targets get a terminal-playback recorder
        /// when the recording type is TRP and the data source supports remote TRP; that recorder is
        /// given the view instead of the timer. Other remote cases get a timer-driven video-frame
        /// recorder, and every other target gets a local recorder.
        /// </summary>
        static ISessionRecorder GetSessionRecorder(RecorderTimer recordingTimer, int width, int height, BaseEmbeddedView view)
        {
            switch (SessionRecordingManager.ResolveSessionRecordingTarget(view.Connection))
            {
                case (SessionRecordingTarget.RecordingServer):
                {
                    DataSourceSettings dataSourceSettings = ConnectionManager.DataSourceSettings;

                    if (!dataSourceSettings.RecordingServerEnabled && !dataSourceSettings.DaldevelGatewayRecordingEnabled)
                    {
                        UIManager.ShowErrorMessage(Properties.MsgResources.EnableRecordingServerToUseRemoteSessionRecording);
                        return null;
                    }

                    SessionRecordingType sessionRecordingType = SessionRecordingManager.ResolveSessionRecordingType(view.Connection);

                    if ((sessionRecordingType == SessionRecordingType.TrpStatic
                         || sessionRecordingType == SessionRecordingType.TrpDynamic) && ConnectionManager.DataSource.SupportRemoteTRPRecording)
                    {
                        // The port is cast to ushort, so a configured value above 65535 wraps
                        // around.
                        return new TerminalPlaybackExternalSessionRecorder(view as IRecordingView, dataSourceSettings.RecordingServerName, (ushort)dataSourceSettings.RecordingServerCommunicationPort, width, height, PLAYBACK_FRAME_RATE, view.Connection.ID.ToString(), view.ConnectionResult.ID.ToString(), view.ConnectionResult.RepositoryID, view.Connection.Host, (int)view.Connection.ConnectionType);

                    }
            
                    return new VideoFrameExternalSessionRecorder(recordingTimer, dataSourceSettings.RecordingServerName, (ushort)dataSourceSettings.RecordingServerCommunicationPort, width, height, FRAME_RATE, PLAYBACK_FRAME_RATE, view.Connection.ID.ToString(), view.ConnectionResult.ID.ToString(), view.ConnectionResult.RepositoryID, view.Connection.Host, (int)view.Connection.ConnectionType);
                }
            }

            return new LocalSessionRecorder(recordingTimer, width, height, PLAYBACK_FRAME_RATE, view.Connection, view.ConnectionResult.SessionRecordingID, view.ConnectionResult.RepositoryID, view.Connection.Host, (int)view.Connection.ConnectionType, view.ConnectionResult.SessionRecordingFileName, SessionRecordingManager.ResolveSessionRecordingType(view.Connection));
        }

        /// <summary>
        /// Handles each timer tick for a view. It stops when the view is no longer registered,
        /// which covers ticks that arrive after StopRecording has removed the entry.
        /// </summary>
        static void RecordFrameTick(object sender, ElapsedEventArgs e)
        {
            IRecordingView view = ((RecorderTimer) sender).Data as IRecordingView;
            
            if (view == null) 
                return;

            lock (Recorders)
            {
                if (!Recorders.ContainsKey(view))
                    return;
            }

            RecordData(view);
        }

        /// <summary>
        /// Pushes data only for remote TRP recording with a terminal-playback recorder. For a Local
        /// target nothing is sent from here, and an empty or missing buffer from the xterm view is
        /// skipped.
        /// </summary>
        static void RecordTrpData(IRecordingView view)
        {
            ISessionRecorder sessionRecorder;

            lock (Recorders)
            {
                if (!Recorders.TryGetValue(view, out sessionRecorder)) 
                    return;
            }

            if (view.ConnectionResult.SessionRecordingTarget != SessionRecordingTarget.RecordingServer
                || (ConnectionManager.DataSourceSettings.SSHSessionRecordingType != SessionRecordingType.TrpDynamic
                    && ConnectionManager.DataSourceSettings.SSHSessionRecordingType != SessionRecordingType.TrpStatic)
                || !ConnectionManager.DataSource.SupportRemoteTRPRecording) 
                return;

            TerminalPlaybackExternalSessionRecorder recorder = sessionRecorder as TerminalPlaybackExternalSessionRecorder;

            if (recorder == null)
                return;

            byte[] data = (view as EmbeddedXtermView)?.GetTerminalRecordData();

            if (data == null || data.Length == 0)
                return;

            recorder.RecordData(data);
        }

        /// <summary>
        /// The recording time is updated on the tick's thread. Thumbnail capture at the recorder's
        /// size is passed to ThreadManager.Invoke, and a null image records nothing.
        /// </summary>
        static void RecordWebMData(IRecordingView view)
        {
            ISessionRecorder sessionRecorder;

            lock (Recorders)
            {
                if (!Recorders.TryGetValue(view, out sessionRecorder))
                    return;
            }
            
            BaseEmbeddedView embeddedView = view as BaseEmbeddedView;
            
            if(embeddedView==null)
                return;

            ISessionRecorder recorder = sessionRecorder;
            recorder.UpdateRecordingTime();

            ThreadManager.Invoke((Action)(() =>
            {

                Gdk.Pixbuf image = embeddedView.GetThumbnail(recorder.Width, recorder.Height)?.Image;

                if (image == null) 
                    return;
                
                recorder.RecordData(image);
            }));
        }
    }
}
