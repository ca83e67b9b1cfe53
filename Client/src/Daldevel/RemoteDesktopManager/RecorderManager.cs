/*
 * Keeps one session recorder per recording view controller in a shared dictionary guarded by a
 * lock, and starts, feeds and stops those recorders. StartRecording first checks the preconditions
 * for remote recording, then takes either the terminal (TRP) path or the video (WebM) path. The
 * terminal path starts a capture on the controller and may also forward raw terminal data to an
 * external server through RecordTrpData. The WebM path starts a one-second timer whose ticks
 * capture a thumbnail on the thread ThreadManager.Invoke dispatches to and pass its image to the
 * recorder. StopRecording removes the entry under the lock before ending the recorder, so pending
 * ticks find nothing to record.
 */
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Recording;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Timers;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Utils;
using Foundation;


namespace Daldevel.RemoteDesktopManager
{
    public static class RecorderManager
    {
        /// <summary>
        /// Only the external video recorder gets FRAME_RATE; both local recorders and the external
        /// terminal recorder get PLAYBACK_FRAME_RATE.
        /// </summary>
        public const int FRAME_RATE = 1;
        public const int PLAYBACK_FRAME_RATE = 5;
        /// <summary>
        /// An entry is added only after its recorder was built, and for WebM only after
        /// StartRecording succeeded; StopRecording is the only code shown that removes entries.
        /// </summary>
        public static readonly Dictionary<IRecordingViewController, ISessionRecorder> Recorders = new Dictionary<IRecordingViewController, ISessionRecorder>();
        /// <summary>
        /// Guards Recorders against the timer thread, which reads it on every tick while the UI
        /// side adds and removes entries.
        /// </summary>
        private static readonly object RecordersLock = new object();
        /// <summary>
        /// Every recorder is built at these dimensions, and InsertBlackScreen allocates its frame
        /// at the same size.
        /// </summary>
        private static readonly int WIDTH = 1024;
        private static readonly int HEIGHT = 768;

        /// <summary>
        /// Resolves the recording path, then expects the resolved string to hold exactly two
        /// non-empty parts joined by '#': a local directory and a relative path. Only the file name
        /// of the relative part is kept, so "/rec#sub/a.trp" gives "/rec/a.trp". If resolution
        /// yields nothing or the split does not give two parts, it logs, shows an error and returns
        /// an empty string, and RecordTrp passes that string on to StartCapture unchanged.
        /// </summary>
        public static string GetTerminalRecordingPath(ITrpRecordingViewController controller)
        {
            var c = controller as BaseEmbeddedViewController;

            SessionRecordingManager.ResolveSessionRecordingPath(c.Connection, c.ConnectionResult.SessionRecordingID, c.ConnectionResult.SessionRecordingFileName);

            string recordingPath = SessionRecordingManager.GetResolvedSessionRecordingPath(c.ConnectionResult.SessionRecordingID);

            if (string.IsNullOrEmpty(recordingPath))
            {
                LogManager.LogSilentError("SessionRecordingManager resolved recording path is null", true);
                UIManager.ShowErrorMessage(MsgResources.UnableToSaveSessionRecordingPleaseCheckTheApplicationLogs);
                return string.Empty;
            }

            string[] splitted = recordingPath.Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
            if (splitted.Length != 2)
            {
                LogManager.LogSilentError("Unable to parse SessionRecordingManager.GetResolvedSessionRecordingPath()", true);
                UIManager.ShowErrorMessage(MsgResources.UnableToSaveSessionRecordingPleaseCheckTheApplicationLogs);
                return string.Empty;
            }

            string localRecordingPath = splitted[0];
            string relativeRecordingPath = splitted[1];
            string fullPath = Path.Combine(localRecordingPath, Path.GetFileName(relativeRecordingPath));

            return fullPath;
        }

        /// <summary>
        /// Creates a 1024x768 context with 8 bits per component and 4 bytes per pixel, so each row
        /// is 1024 * 4 = 4096 bytes. IntPtr.Zero leaves the buffer allocation to CoreGraphics. The
        /// fill colour is set to opaque black, and the caller receives and owns the context, while
        /// the colour space is disposed when the using block ends.
        /// </summary>
        public static CGBitmapContext InsertBlackScreen()
        {
            using (var rgbColorSpace = CGColorSpace.CreateDeviceRGB())
            {
                var res = new CGBitmapContext(IntPtr.Zero, RecorderManager.WIDTH, RecorderManager.HEIGHT, 8, RecorderManager.WIDTH * 4, rgbColorSpace, CGBitmapFlags.ByteOrder32Little | CGBitmapFlags.NoneSkipFirst);
                res.SetFillColor(new CGColor(0, 0, 0, 1));
                return res;
            }
        }

        /// <summary>
        /// Forwards terminal data only when every remote condition holds: the target is remote, the
        /// data source settings force remote recording, and the data source supports remote TRP
        /// recording. In all other cases the controller's own capture does the recording, and this
        /// method does nothing. A recorder of another type, or null or empty data, is skipped
        /// without any message.
        /// </summary>
        public static void RecordTrpData(ITrpRecordingViewController controller)
        {
            if (!Recorders.ContainsKey(controller))
                return;

            if (controller.ConnectionResult.SessionRecordingTarget == SessionRecordingTarget.Remote && ConnectionManager.DataSourceSettings.SSHSessionRecordingType == SessionRecordingType.AlwaysRemote && DataSourceManager.DataSource.SupportRemoteTRPRecording)
            {
                // External recording server
                var recorder = Recorders[controller] as TerminalPlaybackExternalSessionRecorder;
                if (recorder == null)
                    return;

                var rawData = controller.GetTerminalRecordData();

                if (rawData == null || rawData.Length == 0)
                    return;

                recorder.RecordData(rawData);
            }
        }

        /// <summary>
        /// Returns true when no recording was requested or recording started. Returns false when
        /// the controller fits neither recording interface, when a recorder fails to start, or when
        /// remote preconditions fail and the recording mode requires recording (DatasourceAssigned,
        /// plus Always for some failures in RecordTrp and RecordWebM).
        /// </summary>
        public static bool StartRecording(IRecordingViewController controller)
        {
            if (controller == null || controller.ConnectionResult == null || !controller.ConnectionResult.HasSessionRecording)
                return true;

            BaseEmbeddedViewController c = controller as BaseEmbeddedViewController;
            if (c == null)
                return true;

            // Each remote precondition failure clears HasSessionRecording, so a later
            // StopRecording returns at its first check without touching Recorders.
            if (SessionRecordingManager.ResolveSessionRecordingTarget(c.Connection) == SessionRecordingTarget.Remote)
            {
                if (OfflineManager.IsOffline)
                {
                    c.ConnectionResult.HasSessionRecording = false;
                    UIManager.ShowErrorMessage(MsgResources.RemoteSessionRecordingIsUnavailableWhileInOfflineMode);
                    return !(c.ConnectionResult.SessionRecordingMode == SessionRecordingMode.DatasourceAssigned);
                }

                if (!(DataSourceManager.DataSource is RDMSConnectionDataSource))
                {
                    c.ConnectionResult.HasSessionRecording = false;
                    UIManager.ShowErrorMessage(MsgResources.RemoteSessionRecordingIsOnlyAvailableWhileUsingADPSDataSource);
                    return !(c.ConnectionResult.SessionRecordingMode == SessionRecordingMode.DatasourceAssigned);
                }

                if (!ConnectionManager.DataSourceSettings.RecordingServerEnabled)
                {
                    c.ConnectionResult.HasSessionRecording = false;
                    UIManager.ShowErrorMessage(MsgResources.EnableRecordingServerToUseRemoteSessionRecording);
                    return !(c.ConnectionResult.SessionRecordingMode == SessionRecordingMode.DatasourceAssigned);
                }
            }

            // The TRP interface is checked first, so a controller that implements both interfaces
            // is recorded as a terminal.
            var trpController = c as ITrpRecordingViewController;
            if (trpController != null)
            {
                return RecordTrp(trpController);
            }

            var webmController = c as IWebMRecordingViewController;
            if (webmController != null)
            {
                return RecordWebM(webmController);
            }

            return false;
        }

        /// <summary>
        /// Runs on the timer's thread for each elapsed interval; the controller comes from the Data
        /// that RecordWebM set on the timer.
        /// </summary>
        private static void CallbackTimerElapsed(object sender, ElapsedEventArgs e)
        {
            var controller = ((RecorderTimer)sender).Data as IRecordingViewController;

            if (controller == null)
                return;

            // A stop that has already removed the entry turns each later tick into a no-op.
            // RecordThumbnail checks membership again because the entry can vanish between the two
            // locks.
            lock (RecordersLock)
            {
                if (!Recorders.ContainsKey(controller))
                    return;
            }

            var webmController = controller as IWebMRecordingViewController;
            if (webmController != null)
            {
                RecordThumbnail(webmController);
            }
        }

        /// <summary>
        /// For a remote target, returns an external recorder that receives the timer and records at
        /// FRAME_RATE; otherwise returns a local recorder at PLAYBACK_FRAME_RATE. Returns null only
        /// when the target is remote and the recording server is disabled, and in that case this
        /// method and RecordWebM each show an error.
        /// </summary>
        private static ISessionRecorder CreateWebMSessionRecorder(RecorderTimer timer, int width, int height, BaseEmbeddedViewController controller)
        {
            SessionRecordingTarget target = SessionRecordingManager.ResolveSessionRecordingTarget(controller.Connection);
            DataSourceSettings ds = ConnectionManager.DataSourceSettings;

            if (target == SessionRecordingTarget.Remote)
            {
                // External recording server
                if (!ds.RecordingServerEnabled)
                {
                    UIManager.ShowErrorMessage(MsgResources.EnableRecordingServerToUseRemoteSessionRecording);
                    return null;
                }

                return new VideoFrameExternalSessionRecorder(timer, ds.RecordingServerName, (ushort) ds.RecordingServerCommunicationPort, width, height, FRAME_RATE, controller.Connection.ID.ToString(), controller.ConnectionResult.ID.ToString(), controller.ConnectionResult.RepositoryID, controller.Connection.Host, (int) controller.Connection.ConnectionType);
            }

            // Internal recording (within datasource)
            return new LocalSessionRecorder(timer, width, height, PLAYBACK_FRAME_RATE, controller.Connection, controller.ConnectionResult.SessionRecordingID, controller.ConnectionResult.RepositoryID, controller.Connection.Host, (int) controller.Connection.ConnectionType, controller.ConnectionResult.SessionRecordingFileName, SessionRecordingManager.ResolveSessionRecordingType(controller.Connection));
        }

        /// <summary>
        /// The entry is taken out under the lock, and the recorder is then ended outside the lock,
        /// so timer ticks and queued thumbnail captures are not blocked while it finishes. A
        /// controller that was never registered returns here untouched.
        /// </summary>
        public static void StopRecording(IRecordingViewController controller)
        {
            if (controller == null || controller.ConnectionResult == null || !controller.ConnectionResult.HasSessionRecording)
                return;

            ISessionRecorder recorder;
            lock (RecordersLock)
            {
                if (!Recorders.ContainsKey(controller))
                    return;

                recorder = Recorders[controller];
                Recorders.Remove(controller);
            }

            if (controller is ITrpRecordingViewController)
            {
                // A terminal recorder is ended here only when the same three remote conditions as
                // in RecordTrpData still hold; otherwise it is removed without EndRecording being
                // called.
                if (ConnectionManager.DataSourceSettings.SSHSessionRecordingType == SessionRecordingType.AlwaysRemote && controller.ConnectionResult.SessionRecordingTarget == SessionRecordingTarget.Remote)
                {
                    if (ConnectionManager.DataSource.SupportRemoteTRPRecording)
                    {
                        recorder.EndRecording();
                    }
                }
            }

            if (controller is IWebMRecordingViewController)
            {
                EndWebMRecording((IWebMRecordingViewController)controller, recorder);
            }

            // Clears the container flag that RecordTrp and RecordWebM set, whichever recording
            // path was used.
            if (controller.EmbeddedContainer != null)
                controller.EmbeddedContainer.IsRecording = false;
        }

        /// <summary>
        /// Updates the recording time under the lock, then queues the capture through
        /// ThreadManager.Invoke, keeping the recorder reference that was read under the lock.
        /// </summary>
        private static void RecordThumbnail(IWebMRecordingViewController controller)
        {
            ISessionRecorder recorder;
            lock (RecordersLock)
            {
                if (!Recorders.ContainsKey(controller))
                    return;

                recorder = Recorders[controller];
                recorder.UpdateRecordingTime();
            }
            ThreadManager.Invoke(() =>
            {
                // Compares references as well as membership, so a capture queued before a stop, or
                // before the controller was registered again with a new recorder, is dropped
                // rather than written to the wrong recorder.
                lock (RecordersLock)
                {
                    ISessionRecorder current;
                    if (!Recorders.TryGetValue(controller, out current) || current != recorder)
                        return;
                }

                // The thumbnail is requested at the recorder's own dimensions, which are WIDTH by
                // HEIGHT as set in RecordWebM.
                ThumbnailInfo t = controller.GetThumbnailInfo((int)recorder.Width, (int)recorder.Height);
                if (t == null)
                    return;

                // The converted image is used only to check that the thumbnail yields a CGImage
                // and is disposed afterwards; the recorder receives t.Image itself.
                var cgImage = t.Image.ToImage();
                if (cgImage == null)
                    return;

                recorder.RecordData(t.Image);

                cgImage.Dispose();
            }, false);
        }

        /// <summary>
        /// The capture starts before the recorder is created. If the capture fails,
        /// HasSessionRecording is cleared, and the method returns false for the DatasourceAssigned
        /// and Always modes.
        /// </summary>
        private static bool RecordTrp(ITrpRecordingViewController controller)
        {
            var embeddedController = controller as BaseEmbeddedViewController;
            if (embeddedController == null)
                return false;

            var recordingPath = GetTerminalRecordingPath(controller); //Start capture

            if (!controller.StartCapture(recordingPath, controller.ConnectionResult.SessionRecordingTarget))
            {
                controller.ConnectionResult.HasSessionRecording = false;
                LogManager.LogDebug("Unable to start RDM TRP recording", DebugLevel.Critical);
                UIManager.ShowErrorMessage(MsgResources.UnableToStartRecording);
                return !(controller.ConnectionResult.SessionRecordingMode == SessionRecordingMode.DatasourceAssigned || controller.ConnectionResult.SessionRecordingMode == SessionRecordingMode.Always);
            }

            // A null recorder gives the same return value as a failed capture, but
            // HasSessionRecording is left set and no entry is added, so StopRecording finds
            // nothing to remove.
            ISessionRecorder recorder = CreateTerminalSessionRecorder(WIDTH, HEIGHT, embeddedController); //TRP data receiving
            if (recorder == null)
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToStartRecording);
                return !(controller.ConnectionResult.SessionRecordingMode == SessionRecordingMode.DatasourceAssigned || controller.ConnectionResult.SessionRecordingMode == SessionRecordingMode.Always);
            }
            // Registering the recorder is what makes RecordTrpData and StopRecording act on this
            // controller.
            lock (RecordersLock)
                Recorders.Add(controller, recorder);

            if (controller.EmbeddedContainer != null)
                controller.EmbeddedContainer.IsRecording = true;

            return true;
        }

        /// <summary>
        /// A remote target needs both an enabled recording server and data source support for
        /// remote TRP recording, and each failure shows its own message before returning null. The
        /// local recorder gets a null timer, because terminal data is not sampled by a timer.
        /// </summary>
        private static ISessionRecorder CreateTerminalSessionRecorder(int width, int height, BaseEmbeddedViewController controller)
        {
            SessionRecordingTarget target = SessionRecordingManager.ResolveSessionRecordingTarget(controller.Connection);
            DataSourceSettings ds = ConnectionManager.DataSourceSettings;

            if (target == SessionRecordingTarget.Remote)
            {
                // External recording server
                if (!ds.RecordingServerEnabled)
                {
                    UIManager.ShowErrorMessage(MsgResources.EnableRecordingServerToUseRemoteSessionRecording);
                    return null;
                }
                else if (!DataSourceManager.DataSource.SupportRemoteTRPRecording)
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToConnectToTheRecordingServer);
                    return null;
                }
                else
                {
                    return new TerminalPlaybackExternalSessionRecorder(controller, ds.RecordingServerName, (ushort) ds.RecordingServerCommunicationPort, width, height, PLAYBACK_FRAME_RATE, controller.Connection.ID.ToString(), controller.ConnectionResult.ID.ToString(), controller.ConnectionResult.RepositoryID, controller.Connection.Host, (int) controller.Connection.ConnectionType);
                }
            }

            // Internal recording (within datasource)
            return new LocalSessionRecorder(null, width, height, PLAYBACK_FRAME_RATE, controller.Connection, controller.ConnectionResult.SessionRecordingID, controller.ConnectionResult.RepositoryID, controller.Connection.Host, (int) controller.Connection.ConnectionType, controller.ConnectionResult.SessionRecordingFileName, SessionRecordingManager.ResolveSessionRecordingType(controller.Connection));
        }

        /// <summary>
        /// A timer that fires every 1000 ms and resets itself drives thumbnail capture. Data
        /// carries the controller so CallbackTimerElapsed can find its recorder.
        /// </summary>
        private static bool RecordWebM(IWebMRecordingViewController controller)
        {
            BaseEmbeddedViewController embeddedController = controller as BaseEmbeddedViewController;
            if (embeddedController == null)
                return false;

            var timer = new RecorderTimer();
            timer.Interval = 1000;
            timer.Data = controller;
            timer.AutoReset = true;


            ISessionRecorder recorder = CreateWebMSessionRecorder(timer, WIDTH, HEIGHT, embeddedController);
            if (recorder == null)
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToStartRecording);
                return !(controller.ConnectionResult.SessionRecordingMode == SessionRecordingMode.DatasourceAssigned || controller.ConnectionResult.SessionRecordingMode == SessionRecordingMode.Always);
            }

            // The handler is attached before StartRecording, but the timer is started only after
            // the recorder is registered and the black frame is written, so the first tick always
            // finds a registered entry.
            timer.Elapsed += CallbackTimerElapsed;

            // When the recorder refuses to start and recording is external, the interruption is
            // logged for the connection, and the recorder's own error message is shown if it has
            // one. Unlike RecordTrp, only the DatasourceAssigned mode makes this return false.
            StartRecordingResult recResult = recorder.StartRecording();
            if (!recResult.CanStartRecording)
            {
                if (recorder.IsExternalRecording)
                    LogManager.LogRemoteRecordingInterrupted(embeddedController.Connection);

                controller.ConnectionResult.HasSessionRecording = false;
                LogManager.LogDebug("Unable to start RDM WebM recording", DebugLevel.Critical);
                if (recorder.IsExternalRecording && !string.IsNullOrEmpty(recResult.ErrorMessage))
                    UIManager.ShowErrorMessage(recResult.ErrorMessage);
                else
                    UIManager.ShowErrorMessage(MsgResources.UnableToStartRecording);
                return !(controller.ConnectionResult.SessionRecordingMode == SessionRecordingMode.DatasourceAssigned);
            }
            lock (RecordersLock)
                Recorders.Add(controller, recorder);

            // The black frame is the first frame the recorder receives, written before any
            // thumbnail.
            recorder.RecordData(InsertBlackScreen());

            if (controller.EmbeddedContainer != null)
                controller.EmbeddedContainer.IsRecording = true;

            timer.Start();

            return true;
        }

        /// <summary>
        /// Ends the recorder first, then looks up the data source by the result's ID; if none is
        /// found, it logs and shows an error and skips saving. Saving happens only for a non-remote
        /// target, and the same Save call with the same arguments runs whether the application is
        /// offline or online.
        /// </summary>
        private static void EndWebMRecording(IWebMRecordingViewController controller, ISessionRecorder recorder)
        {
            recorder.EndRecording();
            BaseConnectionDataSource ds = DataSourceManager.FindDataSource(controller.ConnectionResult.DataSourceID);
            if (ds == null)
            {
                LogManager.LogSilentError("Unable to find DataSource of recording", true);
                Kernel.UIService.ShowErrorMessage(MsgResources.UnableToSaveSessionRecordingPleaseCheckTheApplicationLogs, false);
                return;
            }

            if (SessionRecordingManager.ResolveSessionRecordingTarget(controller.ConnectionResult.Connection) != SessionRecordingTarget.Remote) //Otherwise uploaded via. external recording
            {
                if (OfflineManager.IsOffline)
                {
                    SessionRecordingManager.Save(controller.ConnectionResult.Connection.ID.ToString(), controller.ConnectionResult.RepositoryID, controller.ConnectionResult.SessionRecordingID, ds);
                }
                else
                {
                    SessionRecordingManager.Save(controller.ConnectionResult.Connection.ID.ToString(), controller.ConnectionResult.RepositoryID, controller.ConnectionResult.SessionRecordingID, ds);
                }
            }
        }
    }

    #region SessionRecordingFileNamePromptView

    /// <summary>
    /// Registers the class with the Objective-C runtime under this name, so native code and
    /// interface files can create it by that name.
    /// </summary>
    [RegisterAttribute("SessionRecordingFileNamePromptView")]
    public class SessionRecordingFileNamePromptView : BaseView
    {
        /// <summary>
        /// Used when the runtime wraps a native instance that already exists.
        /// </summary>
        public SessionRecordingFileNamePromptView(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Used when the view is unarchived, for example loaded from an interface file.
        /// </summary>
        [ExportAttribute("initWithCoder:")]
        public SessionRecordingFileNamePromptView(Foundation.NSCoder coder) : base(coder)
        {
        }
    }
    #endregion
}
