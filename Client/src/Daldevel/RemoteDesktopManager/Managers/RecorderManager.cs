/*
 * Tracks one active session recorder per recording view in a static dictionary that is only
 * touched under a lock, because timer ticks and start/stop calls can arrive from different
 * threads. StartRecording checks settings, builds a local, remote video-frame or remote
 * terminal-playback recorder, can fetch a gateway recording URL, registers the recorder and only
 * then starts a one-second timer. Each tick goes RecordFrameTick → RecordData, which sends the
 * view either to terminal byte capture or to thumbnail frame capture. StopRecording unregisters
 * the recorder first, so later ticks do nothing. It then tears down the timer, ends the recording
 * and saves it through SessionRecordingManager unless the target resolves to Remote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Timers;
using Client;
using Client.Interfaces;
using Client.Views.Embedded;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Recording;
using Gdk;
using RemoteDesktopManager.Core.Helpers;
using RemoteDesktopManager.DotNet;
using IDisposable = System.IDisposable;
using Task = System.Threading.Tasks.Task;
using Window = Gtk.Window;

namespace Daldevel.RemoteDesktopManager.Managers
{
    using BaseEmbeddedView = Client.Views.Embedded.BaseEmbeddedView;

    public static class RecorderManager
    {
        /// <summary>
        /// Capture rate passed only to the remote video-frame recorder; the 1000 ms timer interval
        /// set in StartRecording gives one tick per second, which matches this value.
        /// </summary>
        private const int FRAME_RATE = 1;
        /// <summary>
        /// Playback rate handed to all three recorder kinds built in GetSessionRecorder.
        /// </summary>
        private const int PLAYBACK_FRAME_RATE = 5;
        /// <summary>
        /// Keyed by view. An entry exists only between a successful StartRecording and the matching
        /// StopRecording. Every tick looks its view up here and drops the tick when no entry is
        /// found.
        /// </summary>
        private static readonly Dictionary<IRecordingView, ISessionRecorder> Recorders;
        /// <summary>
        /// Size used for black frames when no size is given and for every recorder built by
        /// StartRecording.
        /// </summary>
        private static readonly int defaultHeight;
        private static readonly int defaultWidth;

        static RecorderManager()
        {
            Recorders = new Dictionary<IRecordingView, ISessionRecorder>();

            defaultWidth = 1024;
            defaultHeight = 768;
        }

        /// <summary>
        /// Cached gateway token. Once set, GenerateToken returns at once, so every later view
        /// reuses it until someone assigns this property again.
        /// </summary>
        public static DaldevelRecordingToken Token { get; set; }

        public static void GenerateToken(BaseEmbeddedView view)
        {
            if (Token != null)
            {
                return;
            }

            var connection = view.Connection;
            var engine = view.Engine;
            // The gateway session ID from the connection's metadata is preferred; when that
            // metadata or its ID is null, the connection result's ID is used.
            var sessionId = connection.DaldevelGatewaySessionMetadata?.SessionID ?? view.ConnectionResult.ID;

            DaldevelRecordingToken token;

            try
            {
                (token, var error) = engine.DataSource.DaldevelGateway.GenerateRecordingToken(engine, connection, sessionId);

                if (token == null)
                {
                    UIManager.ShowErrorMessage(String.Format(Properties.MsgResources.UnableToConnectWithDaldevelGatewayX, error), null, null, false);
                    return;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                UIManager.ShowErrorMessage(String.Format(Properties.MsgResources.UnableToConnectWithDaldevelGatewayX, ex.Message), null, null, false);
                return;
            }

            Token = token;
        }

        public static void SetRecordingGatewayIds(BaseEmbeddedView view)
        {
            if (!view.ConnectionResult.HasSessionRecording)
            {
                return;
            }

            GenerateToken(view);

            // Null when no token could be generated.
            view.ConnectionResult.RecordingDaldevelGatewayId = Token?.GatewayId;
            // Same fallback as in GenerateToken, so the stored session ID matches the one the
            // token was requested for.
            view.ConnectionResult.RecordingDaldevelGatewaySessionId = view.Connection.DaldevelGatewaySessionMetadata?.SessionID ?? view.ConnectionResult.ID;
        }

        /// <summary>
        /// -1 stands for the 1024×768 defaults; any other value is used as given. For example,
        /// InsertBlackScreen(800) gives an 800×768 image.
        /// </summary>
        public static Pixbuf InsertBlackScreen(int width = -1, int height = -1)
        {
            var blankPic = new Pixbuf(Colorspace.Rgb, true, 8, width == -1 ? defaultWidth : width, height == -1 ? defaultHeight : height);

            // Pixel value 0 clears red, green, blue and the alpha channel.
            blankPic.Fill(0);

            return blankPic;
        }

        /// <summary>
        /// A connection's own non-Inherited target wins. Otherwise the inherited groups are scanned
        /// from the last array element backwards, and the first non-Inherited target is returned.
        /// If every group is Inherited too, Inherited itself comes back.
        /// </summary>
        public static SessionRecordingTarget GetInheritedSessionRecordingTarget(ConnectionEngine engine, Connection connection)
        {
            if (connection.Recording.SessionRecordingTarget != SessionRecordingTarget.Inherited)
            {
                return connection.Recording.SessionRecordingTarget;
            }

            var inheritedGroups = GroupConnectionTypeManager.GetInheritedGroups(engine, connection, true);

            for (int i = inheritedGroups.Length - 1; i >= 0; i--)
            {
                var inheritedConnection = inheritedGroups[i];

                if (inheritedConnection.Recording.SessionRecordingTarget != SessionRecordingTarget.Inherited)
                {
                    return inheritedConnection.Recording.SessionRecordingTarget;
                }
            }

            return connection.Recording.SessionRecordingTarget;
        }

        /// <summary>
        /// SSH and Telnet terminal views with a Local target, or with a Remote target while the SSH
        /// recording type is Trp or Asciicast, take the terminal-data path. All other views take
        /// the frame path. RecordTrpData returns early for a Local target, so for those views a
        /// tick records nothing there.
        /// </summary>
        public static void RecordData(IRecordingView view)
        {
            if ((view is EmbeddedSshTerminalView || view is EmbeddedTelnetTerminalView) &&
                (view.ConnectionResult.SessionRecordingTarget == SessionRecordingTarget.Local ||
                (view.ConnectionResult.SessionRecordingTarget == SessionRecordingTarget.Remote &&
                 ConnectionManager.DataSourceSettings.SSHSessionRecordingType is SessionRecordingType.Trp or SessionRecordingType.Asciicast)))
            {
                RecordTrpData(view);
            }
            else
            {
                RecordWebMData(view);
            }
        }

        /// <summary>
        /// Returns true when no recording is requested or recording started. A non-recording view
        /// or a failed gateway token returns false. A failure from CanRemoteRecord returns true
        /// unless the mode is SilentStop. Capture, recorder or start failures return true unless
        /// the mode is SilentStop or SilentStart.
        /// </summary>
        public static bool StartRecording(BaseEmbeddedView view)
        {
            if (view?.ConnectionResult == null || !view.ConnectionResult.HasSessionRecording)
            {
                return true;
            }

            if (!(view is IRecordingView embeddedView))
            {
                return false;
            }

            // The target is resolved from engine and connection here, not read from the connection
            // result. Only a false from CanRemoteRecord stops the start at this point.
            if (SessionRecordingManager.ResolveSessionRecordingTarget(view.Engine, view.Connection) == SessionRecordingTarget.Remote && !CanRemoteRecord(view))
            {
                return false;
            }

            // xterm views with Trp or Asciicast recording capture their own terminal stream. For a
            // Remote target the path is empty.
            if (view is EmbeddedXtermView xtermView && ConnectionManager.DataSourceSettings.SSHSessionRecordingType is SessionRecordingType.Trp or SessionRecordingType.Asciicast)
            {
                if (!xtermView.StartCapture(GetTerminalRecordingPath(embeddedView), view.ConnectionResult.SessionRecordingTarget))
                {
                    // Cleared so that StopRecording later returns without looking for a recorder.
                    view.ConnectionResult.HasSessionRecording = false;
                    LogManager.LogDebug("StartRecording: SSH/Telnet unable to start capture.", DebugLevel.Error);
                    UIManager.ShowErrorMessage(Properties.MsgResources.UnableToStartRecording, null, null, false);
                    return view.ConnectionResult.SessionRecordingMode != SessionRecordingMode.SilentStop && view.ConnectionResult.SessionRecordingMode != SessionRecordingMode.SilentStart;
                }
            }

            // Created before the recorder because local and video-frame recorders receive it. Data
            // links each tick back to this view, and AutoReset makes it fire every second.
            var timer = new RecorderTimer
            {
                Interval = 1000,
                Data = view,
                AutoReset = true
            };

            var recorder = GetSessionRecorder(timer, defaultWidth, defaultHeight, view);

            if (recorder == null)
            {
                UIManager.ShowErrorMessage(Properties.MsgResources.UnableToStartRecording, null, null, false);
                return view.ConnectionResult.SessionRecordingMode != SessionRecordingMode.SilentStop && view.ConnectionResult.SessionRecordingMode != SessionRecordingMode.SilentStart;
            }

            // Analytics only; targets other than Local and Remote record no event.
            switch (view.ConnectionResult.SessionRecordingTarget)
            {
                case SessionRecordingTarget.Local:
                    AnalyticsManager.AddFeatureEvent(FeatureType.SessionRecording, "Local");
                    break;
                case SessionRecordingTarget.Remote:
                    if (ConnectionManager.DataSource is RDMSConnectionDataSource ds)
                    {
                        AnalyticsManager.AddFeatureEvent(FeatureType.SessionRecording, "Remote", ConnectionManager.DataSourceSettings.DaldevelGatewayRecordingEnabled ? "BRAROVAN-GatewayRecorder" : "BRAROVAN-LegacyRecorder", "");
                    }
                    else
                    {
                        AnalyticsManager.AddFeatureEvent(FeatureType.SessionRecording, "Remote");
                    }
                    break;
            }

            // Ticks are not wired for xterm views whose terminal stream goes to a server that
            // supports remote TRP recording. StopRecording tests the same condition to decide
            // whether to tear the timer down, so the two must stay identical.
            var startTimer = !(view is EmbeddedXtermView &&
                               ConnectionManager.DataSourceSettings.SSHSessionRecordingType is SessionRecordingType.Trp or SessionRecordingType.Asciicast &&
                               ConnectionManager.DataSource.SupportRemoteTRPRecording);

            if (startTimer)
            {
                timer.Elapsed += RecordFrameTick;
            }

            string recordingUrl = null;

            // A recording URL is fetched only for remote gateway recording on an
            // RDMSConnectionDataSource; otherwise null is passed. This token is not cached in
            // Token and is requested with the connection result's ID.
            if (ConnectionManager.DataSourceSettings.DaldevelGatewayRecordingEnabled &&
                view.ConnectionResult.SessionRecordingTarget == SessionRecordingTarget.Remote &&
                ConnectionManager.DataSource is RDMSConnectionDataSource)
            {
                var connection = view.Connection;
                var sessionId = view.ConnectionResult.ID;

                DaldevelRecordingToken token;

                try
                {
                    (token, var error) = view.Engine.DataSource.DaldevelGateway.GenerateRecordingToken(view.Engine, connection, sessionId);

                    if (token == null)
                    {
                        UIManager.ShowErrorMessage(String.Format(Properties.MsgResources.UnableToConnectWithDaldevelGatewayX, error), null, null, false);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentErrorWithoutErrorHandling(ex);
                    UIManager.ShowErrorMessage(String.Format(Properties.MsgResources.UnableToConnectWithDaldevelGatewayX, ex.Message), null, null, false);
                    return false;
                }

                recordingUrl = token.RecordingUrl;
            }

            var result = recorder.StartRecording(recordingUrl);

            if (!result.CanStartRecording)
            {
                // External recorders log the interruption remotely. Their own error text is shown
                // when present; otherwise the generic message appears.
                if (recorder.IsExternalRecording)
                {
                    LogManager.LogRemoteRecordingInterrupted(view.Engine, view.Connection);
                }
                view.ConnectionResult.HasSessionRecording = false;
                LogManager.LogDebug("StartRecording: Unable to start recording.", DebugLevel.Error);

                if (recorder.IsExternalRecording && !string.IsNullOrEmpty(result.ErrorMessage))
                {
                    UIManager.ShowErrorMessage(result.ErrorMessage, null, null, false);
                }
                else
                {
                    UIManager.ShowErrorMessage(Properties.MsgResources.UnableToStartRecording, null, null, false);
                }

                if (view.ConnectionResult == null)
                {
                    return false;
                }

                return view.ConnectionResult.SessionRecordingMode != SessionRecordingMode.SilentStop && view.ConnectionResult.SessionRecordingMode != SessionRecordingMode.SilentStart;
            }

            if (view.EmbeddedContainer != null)
            {
                view.EmbeddedContainer.IsRecording = true;
            }

            // Registered only after a successful start, so ticks and StopRecording ignore failed
            // starts. Dictionary.Add throws if the same view is already registered.
            lock (Recorders)
            {
                Recorders.Add(embeddedView, recorder);
            }

            // Started last so that the first tick already finds the recorder registered.
            if (startTimer)
            {
                timer.Start();
            }

            return true;
        }

        /// <summary>
        /// Does nothing unless recording is flagged and the view has a registered recorder.
        /// </summary>
        public static void StopRecording(IRecordingView view)
        {
            if (view == null || view.ConnectionResult == null || !view.ConnectionResult.HasSessionRecording)
            {
                return;
            }

            ISessionRecorder recorder;

            lock (Recorders)
            {
                if (!Recorders.TryGetValue(view, out recorder))
                {
                    return;
                }

                // Removed inside the lock before teardown, so any tick that checks afterwards
                // finds no entry and returns.
                Recorders.Remove(view);
            }

            // Mirrors the startTimer test in StartRecording, so only timers that had
            // RecordFrameTick attached are stopped, unhooked and disposed here.
            if (!(view is EmbeddedXtermView && ConnectionManager.DataSourceSettings.SSHSessionRecordingType is SessionRecordingType.Trp or SessionRecordingType.Asciicast && ConnectionManager.DataSource.SupportRemoteTRPRecording))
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

            // The data source is looked up by the ID stored on the connection result. If it is
            // missing, the recording is ended but not saved.
            var datasource = DataSourceManager.FindDataSource(view.ConnectionResult.DataSourceID, false);

            if (datasource == null)
            {
                LogManager.LogSilentError("Unable to save the recording: Datasource is null.", true);
                UIManager.ShowErrorMessage(Properties.MsgResources.UnableToSaveSessionRecordingPleaseCheckTheApplicationLogs);
                return;
            }

            var engine = datasource.Engine;

            var connection = view.ConnectionResult.Connection;

            // A resolved Remote target means there is nothing to save locally.
            if (SessionRecordingManager.ResolveSessionRecordingTarget(engine, connection) == SessionRecordingTarget.Remote)
            {
                return;
            }
            
            if (engine.IsOffline)
            {
                // The recording is saved under the connection ID with the repository, recording
                // ID, data source and resolved upload mode.
                SessionRecordingManager.Save(connection.ID.ToString(),
                    view.ConnectionResult.RepositoryID,
                    view.ConnectionResult.SessionRecordingID,
                    datasource,
                    SessionRecordingManager.ResolveFileUploadingMode(engine, connection));
            }
            else
            {
                SessionRecordingManager.Save(connection.ID.ToString(),
                    view.ConnectionResult.RepositoryID,
                    view.ConnectionResult.SessionRecordingID,
                    datasource,
                    SessionRecordingManager.ResolveFileUploadingMode(engine, connection));
            }
        }

        /// <summary>
        /// There are three checks: the engine is offline, the data source is not an
        /// RDMSConnectionDataSource, or neither the recording server nor gateway recording is
        /// enabled. Each one clears HasSessionRecording, shows a message and returns true unless
        /// the mode is SilentStop.
        /// </summary>
        private static bool CanRemoteRecord(BaseEmbeddedView embeddedView)
        {
            if (embeddedView.Engine.IsOffline)
            {
                embeddedView.ConnectionResult.HasSessionRecording = false;
                UIManager.ShowErrorMessage(Properties.MsgResources.RemoteSessionRecordingIsUnavailableWhileInOfflineMode, null, null, false);
                return embeddedView.ConnectionResult.SessionRecordingMode != SessionRecordingMode.SilentStop;
            }

            if (!(ConnectionManager.DataSource is RDMSConnectionDataSource))
            {
                embeddedView.ConnectionResult.HasSessionRecording = false;
                UIManager.ShowErrorMessage(Properties.MsgResources.RemoteSessionRecordingIsOnlyAvailableWhileUsingADPSDataSource, null, null, false);
                return embeddedView.ConnectionResult.SessionRecordingMode != SessionRecordingMode.SilentStop;
            }

            if (!ConnectionManager.DataSourceSettings.RecordingServerEnabled && !ConnectionManager.DataSourceSettings.DaldevelGatewayRecordingEnabled)
            {
                embeddedView.ConnectionResult.HasSessionRecording = false;
                UIManager.ShowErrorMessage(Properties.MsgResources.EnableRecordingServerToUseRemoteSessionRecording, null, null, false);
                return embeddedView.ConnectionResult.SessionRecordingMode != SessionRecordingMode.SilentStop;
            }

            return true;
        }

        /// <summary>
        /// Returns an empty string for a Remote target or when path resolution fails. Otherwise it
        /// returns a free file path for local terminal capture.
        /// </summary>
        private static string GetTerminalRecordingPath(IRecordingView view)
        {
            var embeddedView = view as BaseEmbeddedView;

            if (view.ConnectionResult.SessionRecordingTarget == SessionRecordingTarget.Remote)
            {
                return string.Empty;
            }

            // Must run before GetResolvedSessionRecordingPath, which looks the result up by the
            // same recording ID. The return value is not used.
            SessionRecordingManager.ResolveSessionRecordingPath(embeddedView?.Engine, embeddedView?.Connection, embeddedView?.ConnectionResult.SessionRecordingID, embeddedView?.ConnectionResult.SessionRecordingFileName);

            var resolvedSessionRecordingPath = SessionRecordingManager.GetResolvedSessionRecordingPath(embeddedView?.ConnectionResult.SessionRecordingID);

            if (string.IsNullOrEmpty(resolvedSessionRecordingPath))
            {
                LogManager.LogSilentError("Unable to save the recording, the paths are empty.", true);
                UIManager.ShowErrorMessage(Properties.MsgResources.UnableToSaveSessionRecordingPleaseCheckTheApplicationLogs);
                return string.Empty;
            }

            // The resolved value must hold exactly two non-empty parts, a directory and a file
            // path, separated by ';'. "a;;b" still yields two parts, but "a" alone or "a;b;c"
            // fails.
            var pathComposition = resolvedSessionRecordingPath.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

            if (pathComposition.Length != 2)
            {
                LogManager.LogSilentError("Unable to save the recording, wrong path length.", true);
                UIManager.ShowErrorMessage(Properties.MsgResources.UnableToSaveSessionRecordingPleaseCheckTheApplicationLogs);
                return string.Empty;
            }

            var dirPath = pathComposition[0];
            var filePath = pathComposition[1];

            var fileName = Path.GetFileNameWithoutExtension(filePath);
            var ext = Path.GetExtension(filePath);

            // cleaning up directory (removing all already saved recordings)
            Daldevel.Hub.Interoperability.Common.FileUtils.DeleteDirectory(Path.GetDirectoryName(filePath), true, true, true, true);

            // The file name is placed in the first part's directory. The directory that was
            // deleted is the one holding the second part.
            var newFilePath = Path.Combine(dirPath, Path.GetFileName(filePath));

            var index = 1;

            // Appends _(n) until the name is free. For example, name.trp becomes name_(1).trp,
            // then name_(2).trp.
            while (File.Exists(newFilePath))
            {
                var newFileName = $"{fileName}_({index++})";
                newFilePath = Path.Combine(dirPath, newFileName + ext);
            }

            return newFilePath;
        }

        /// <summary>
        /// Remote needs RecordingServerEnabled here; without it an error is shown and null is
        /// returned, which StartRecording treats as a start failure. The port is cast to ushort, so
        /// a value above 65535 wraps unless checked arithmetic is on.
        /// </summary>
        private static ISessionRecorder GetSessionRecorder(RecorderTimer recordingTimer, int width, int height, BaseEmbeddedView view)
        {
            var connection = view.Connection;
            var sessionRecordingTarget = SessionRecordingManager.ResolveSessionRecordingTarget(view.Engine, connection);
            var dataSourceSettings = ConnectionManager.DataSourceSettings;

            if (sessionRecordingTarget == SessionRecordingTarget.Remote)
            {
                if (!dataSourceSettings.RecordingServerEnabled)
                {
                    UIManager.ShowErrorMessage(Properties.MsgResources.EnableRecordingServerToUseRemoteSessionRecording);
                    return null;
                }

                // Here the type comes from the connection, while StartRecording and RecordData
                // read SSHSessionRecordingType from the data source settings.
                var sessionRecordingType = SessionRecordingManager.ResolveSessionRecordingType(connection);

                if (sessionRecordingType is SessionRecordingType.Trp or SessionRecordingType.Asciicast &&
                    ConnectionManager.DataSource.SupportRemoteTRPRecording)
                {
                    // The terminal-playback recorder gets the view instead of the timer; its data
                    // arrives through RecordTrpData.
                    return new TerminalPlaybackExternalSessionRecorder(view as IRecordingView, dataSourceSettings.RecordingServerName, (ushort)dataSourceSettings.RecordingServerCommunicationPort, width, height, PLAYBACK_FRAME_RATE, connection.ID.ToString(), view.ConnectionResult.ID.ToString(), view.ConnectionResult.RepositoryID, connection.Host, (int)view.Connection.ConnectionType);
                }

                return new VideoFrameExternalSessionRecorder(recordingTimer, dataSourceSettings.RecordingServerName, (ushort)dataSourceSettings.RecordingServerCommunicationPort, width, height, FRAME_RATE, PLAYBACK_FRAME_RATE, connection.ID.ToString(), view.ConnectionResult.ID.ToString(), view.ConnectionResult.RepositoryID, connection.Host, (int)view.Connection.ConnectionType);
            }

            return new LocalSessionRecorder(recordingTimer, width, height, PLAYBACK_FRAME_RATE, connection, view.ConnectionResult.SessionRecordingID, view.ConnectionResult.RepositoryID, connection.Host, (int)view.Connection.ConnectionType, view.ConnectionResult.SessionRecordingFileName, SessionRecordingManager.ResolveSessionRecordingType(connection));
        }

        /// <summary>
        /// The tick is dropped when the timer carries no recording view or the view has been
        /// unregistered. The lock is released before RecordData, which looks the recorder up again.
        /// </summary>
        private static void RecordFrameTick(object sender, ElapsedEventArgs e)
        {
            var view = ((RecorderTimer)sender).Data as IRecordingView;

            if (view == null) { return; }

            lock (Recorders)
            {
                if (!Recorders.ContainsKey(view))
                {
                    return;
                }
            }

            RecordData(view);
        }

        private static void RecordTrpData(IRecordingView view)
        {
            ISessionRecorder sessionRecorder;

            lock (Recorders)
            {
                if (!Recorders.TryGetValue(view, out sessionRecorder))
                {
                    return;
                }
            }

            // Only remote Trp/Asciicast recording on a server that supports it sends terminal
            // bytes from here.
            if (view.ConnectionResult.SessionRecordingTarget != SessionRecordingTarget.Remote ||
                ConnectionManager.DataSourceSettings.SSHSessionRecordingType is not (SessionRecordingType.Trp or SessionRecordingType.Asciicast) ||
                !ConnectionManager.DataSource.SupportRemoteTRPRecording)
            {
                return;
            }

            if (!(sessionRecorder is TerminalPlaybackExternalSessionRecorder recorder))
            {
                return;
            }

            // Terminal bytes are pulled from the xterm view; a null or empty batch is skipped.
            byte[] rawData = (view as EmbeddedXtermView)?.GetTerminalRecordData();

            if (rawData == null || rawData.Length == 0)
            {
                return;
            }

            recorder.RecordData(rawData);
        }

        private static void RecordWebMData(IRecordingView view)
        {
            ISessionRecorder recorder;

            lock (Recorders)
            {
                if (!Recorders.TryGetValue(view, out recorder))
                {
                    return;
                }
            }

            if (!(view is BaseEmbeddedView embeddedView))
            {
                return;
            }

            // Recording time is updated on every tick, even when no frame is captured afterwards.
            recorder.UpdateRecordingTime();

            // The thumbnail is grabbed through ThreadManager.Invoke at the recorder's size. A null
            // image is skipped.
            ThreadManager.Invoke(() =>
            {
                var frame = embeddedView.GetThumbnail(recorder.Width, recorder.Height)?.Image;

                if (frame == null)
                {
                    return;
                }

                recorder.RecordData(frame);
            }, true, false);
        }
    }
}
