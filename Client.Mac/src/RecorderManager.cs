/*
 * Keeps one session recorder per recording view controller in a lock-guarded table and drives it
 * for the controller's lifetime. StartRecording checks offline, data-source and recording-server
 * restrictions, starts SSH or Telnet capture, picks a local, video-frame or terminal-playback
 * recorder, registers it, records a blank first frame and may start a one-second timer. Each tick
 * calls RecordData, which either forwards raw terminal bytes or records a thumbnail of the view.
 * StopRecording removes the entry first, so later ticks and queued captures stop themselves, then
 * ends the recorder and saves recordings not sent to a remote server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client;
using CoreGraphics;
using Core;
using Debug = Daldevel.RemoteDesktopManager.Managers.LogManager;
using System.Threading;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using IO = System.IO;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business.Recording;
using StartRecordingResult = Daldevel.RemoteDesktopManager.Business.Recording.StartRecordingResult;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    public static class RecorderManager
    {
        /// <summary>
        /// Frame rate given only to the video-frame remote recorder; one frame per second lines up
        /// with the 1000 ms timer interval used in StartRecording.
        /// </summary>
        public const int FRAME_RATE = 1;
        /// <summary>
        /// Frame rate given to the local and terminal-playback recorders. Thumbnails are still
        /// taken once per 1000 ms tick, so this is not the capture rate.
        /// </summary>
        public const int PLAYBACK_FRAME_RATE = 5;
        /// <summary>
        /// Active recorder per controller, present from a successful StartRecording until
        /// StopRecording. Every read and write in this class takes RecordersLock, and the other
        /// methods treat a missing or replaced entry as the signal to stop.
        /// </summary>
        public static readonly Dictionary<IRecordingViewController, ISessionRecorder> Recorders = new Dictionary<IRecordingViewController, ISessionRecorder>();
        private static readonly object RecordersLock = new object();
        /// <summary>
        /// Builds the opening frame handed to a new recorder: 1024 x 768, 8 bits per component and
        /// 4 bytes per pixel, so 4096 bytes per row, with memory allocated by CoreGraphics because
        /// the data pointer is zero. The fill colour is set to black. The context is returned
        /// undisposed, so the caller owns it, while the colour space is released when the using
        /// block ends.
        /// </summary>
        public static CGBitmapContext InsertBlackScreen()
        {
            using (CGColorSpace colorSpace = CoreGraphics.CGColorSpace.CreateDeviceRGB())
            {
                var frame = new CGBitmapContext(IntPtr.Zero, FrameWidth, FrameHeight, 8, FrameWidth * 4, colorSpace, CGBitmapFlags.ByteOrder32Little | CGBitmapFlags.NoneSkipFirst);
                frame.SetFillColor(new CGColor(0, 0, 0, 256));
                return frame;
            }
        }

        /// <summary>
        /// Frame size used for the opening frame and for every recorder created in StartRecording;
        /// 0x400 is 1024, giving 1024 x 768.
        /// </summary>
        static readonly int FrameHeight = 768;
        static readonly int FrameWidth = 0x400;

        /// <summary>
        /// Runs on each timer tick for a registered controller and returns at once when the
        /// controller has no recorder. SSH or Telnet terminals recording TRP to a remote server
        /// that supports it send raw terminal bytes and return early. Every other case samples a
        /// thumbnail at the recorder's own width and height.
        /// </summary>
        public static void RecordData(IRecordingViewController controller)
        {
            ISessionRecorder recorderBase;
            lock (RecordersLock)
            {
                if (!Recorders.TryGetValue(controller, out recorderBase))
                {
                    return;
                }
            }

            if (controller is EmbeddedSshTerminalViewController || controller is EmbeddedTelnetTerminalViewController)
            {
                if (controller.ConnectionResult.SessionRecordingTarget == SessionRecordingTarget.RemoteServer)
                {
                    if (ConnectionManager.DataSourceSettings.SSHSessionRecordingType == SessionRecordingType.Trp)
                    {
                        if (DataSourceManager.DataSource.SupportRemoteTRPRecording)
                        {
                            // Only the terminal-playback recorder accepts raw terminal bytes; with
                            // any other recorder type nothing is recorded on this tick.
                            if (!(recorderBase is TerminalPlaybackExternalSessionRecorder recorder))
                            {
                                return;
                            }

                            byte[] terminalData = null;

                            if (controller is EmbeddedSshTerminalViewController sshTerminalViewController)
                            {
                                terminalData = sshTerminalViewController.GetTerminalRecordData();
                            }

                            if (controller is EmbeddedTelnetTerminalViewController telnetTerminalViewController)
                            {
                                terminalData = telnetTerminalViewController.GetTerminalRecordData();
                            }

                            // A null or empty buffer writes nothing to the recorder.
                            if (terminalData == null || terminalData.Length == 0)
                            {
                                return;
                            }

                            recorder.RecordData(terminalData);

                            return;
                        }
                    }
                }
            }

            // Re-checks under the lock that the same recorder is still registered, because
            // StopRecording may have removed it, or a new StartRecording replaced it, since the
            // first lookup. Only then is the recording time advanced.
            lock (RecordersLock)
            {
                if (!Recorders.TryGetValue(controller, out var current) || current != recorderBase)
                {
                    return;
                }
                recorderBase.UpdateRecordingTime();
            }

            // The capture goes through ThreadManager.Invoke, so by the time it runs the entry may
            // be gone; the lambda checks the registration once more before touching the view.
            ThreadManager.Invoke(() =>
             {
                 lock (RecordersLock)
                 {
                     if (!Recorders.TryGetValue(controller, out var current) || current != recorderBase)
                     {
                         return;
                     }
                 }

                 var image = controller.GetThumbnailInfo(recorderBase.Width, recorderBase.Height);
                 if (image == null)
                 {
                     return;
                 }

                 // The converted CGImage only confirms that the thumbnail can become an image. The
                 // recorder receives image.Image, and the CGImage is disposed right after.
                 CGImage cgImage = image.Image.ToImage();
                 if (cgImage == null)
                 {
                     return;
                 }

                 recorderBase.RecordData(image.Image);
                 cgImage.Dispose();
             }, false, false
             );
        }

        /// <summary>
        /// Keeps only the file-name part of SessionRecordingFileName and joins it to the folder
        /// from GetRecordingDestination, so '/a/b/rec.trp' with destination '/rec' gives
        /// '/rec/rec.trp'. The controller must be a BaseEmbeddedViewController; otherwise the cast
        /// yields null and the property access throws.
        /// </summary>
        public static string GetTerminalRecordingPath(IDaldevelTerminalViewController controller)
        {
            var baseEmbeddedViewController = controller as BaseEmbeddedViewController;
            var recordingFileName = System.IO.Path.GetFileName((controller as BaseEmbeddedViewController).ConnectionResult.SessionRecordingFileName);
            var sessionRecordingDestination = GetRecordingDestination(baseEmbeddedViewController.Connection);

            return System.IO.Path.Combine(sessionRecordingDestination, recordingFileName);
        }

        /// <summary>
        /// Starts recording for a controller and reports a bool. Controllers without session
        /// recording, or not derived from BaseEmbeddedViewController, return true and nothing else
        /// happens. Each failed check clears HasSessionRecording, shows a message and returns a
        /// value computed from SessionRecordingMode.
        /// </summary>
        public static bool StartRecording(IRecordingViewController controller)
        {
            if (controller == null || controller.ConnectionResult == null || !controller.ConnectionResult.HasSessionRecording)
            {
                return true;
            }

            if (!(controller is BaseEmbeddedViewController baseEmbeddedViewController))
            {
                return true;
            }

            #region Check restrictions

            // Offline, a connection set up for remote-server recording cannot record; the result
            // is false only when the mode is Optional.
            if (OfflineManager.IsOffline)
            {
                if (baseEmbeddedViewController.Connection.Recording.SessionRecordingTarget == SessionRecordingTarget.RemoteServer)
                {
                    baseEmbeddedViewController.ConnectionResult.HasSessionRecording = false;
                    LogDlg.Current.ShowErrorMessage(MsgResources.RemoteSessionRecordingIsUnavailableWhileInOfflineMode);
                    return baseEmbeddedViewController.ConnectionResult.SessionRecordingMode != SessionRecordingMode.Optional;
                }
            }

            // Remote-server recording needs an RDMSConnectionDataSource; the result follows the
            // same rule as the offline case.
            if (baseEmbeddedViewController.Connection.Recording.SessionRecordingTarget == SessionRecordingTarget.RemoteServer)
            {
                if (!(DataSourceManager.DataSource is RDMSConnectionDataSource))
                {
                    baseEmbeddedViewController.ConnectionResult.HasSessionRecording = false;
                    LogDlg.Current.ShowErrorMessage(MsgResources.RemoteSessionRecordingIsOnlyAvailableWhileUsingADPSDataSource);
                    return baseEmbeddedViewController.ConnectionResult.SessionRecordingMode != SessionRecordingMode.Optional;
                }
            }

            // This check reads the target from ConnectionResult, while the two checks above read
            // it from the connection's Recording settings.
            if (baseEmbeddedViewController.ConnectionResult.SessionRecordingTarget == SessionRecordingTarget.RemoteServer)
            {
                if (!ConnectionManager.DataSourceSettings.RecordingServerEnabled)
                {
                    baseEmbeddedViewController.ConnectionResult.HasSessionRecording = false;
                    LogDlg.Current.ShowErrorMessage(MsgResources.EnableRecordingServerToUseRemoteSessionRecording);
                    return baseEmbeddedViewController.ConnectionResult.SessionRecordingMode != SessionRecordingMode.Optional;
                }
            }

            var sshControler = baseEmbeddedViewController as EmbeddedSshTerminalViewController;
            var telnetControler = baseEmbeddedViewController as EmbeddedTelnetTerminalViewController;

            // Only SSH and Telnet controllers start a capture. For any other controller both casts
            // give null, so captureFailed stays false.
            bool captureFailed = (sshControler != null && !sshControler.StartCapture(sshControler.ConnectionResult.SessionRecordingFileName, sshControler.ConnectionResult.SessionRecordingTarget))
                || (telnetControler != null && !telnetControler.StartCapture(telnetControler.ConnectionResult.SessionRecordingFileName, telnetControler.ConnectionResult.SessionRecordingTarget));

            if (captureFailed)
            {
                baseEmbeddedViewController.ConnectionResult.HasSessionRecording = false;
                Debug.LogDebug("Unable to start terminal recording", DebugLevel.Debug);
                LogDlg.Current.ShowErrorMessage(MsgResources.UnableToStartRecording);
                // Unlike the checks above, a capture failure returns true only when the mode is
                // neither Optional nor Mandatory.
                return baseEmbeddedViewController.ConnectionResult.SessionRecordingMode != SessionRecordingMode.Optional
                       && baseEmbeddedViewController.ConnectionResult.SessionRecordingMode != SessionRecordingMode.Mandatory;
            }

            #endregion

            // The timer ticks every 1000 ms and repeats. Data carries the controller so
            // timer_Elapsed can find its recorder.
            var timer = new RecorderTimer
            {
                Interval = 1000,
                Data = controller,
                AutoReset = true
            };
            ISessionRecorder recorder = GetSessionRecorder(timer, FrameWidth, FrameHeight, baseEmbeddedViewController);
            // True for every non-terminal controller, and for SSH or Telnet only when recording to
            // a remote server whose data source supports TRP. Only then is the tick handler
            // attached and the timer started; other terminal recordings get no ticks from this
            // class.
            bool isRecordingSshOrTelnet = !(controller is EmbeddedSshTerminalViewController) && !(controller is EmbeddedTelnetTerminalViewController) || (controller.ConnectionResult.SessionRecordingTarget == SessionRecordingTarget.RemoteServer && DataSourceManager.DataSource.SupportRemoteTRPRecording);
            if (isRecordingSshOrTelnet)
            {
                timer.Elapsed += timer_Elapsed;
            }

            // On refusal the recorder is never registered and HasSessionRecording is cleared, so a
            // later StopRecording returns early. Remote recorders log the interruption and show
            // the server's message when one is given.
            StartRecordingResult canStart = recorder.StartRecording();
            if (!canStart.CanStartRecording)
            {
                if(recorder.IsExternalRecording)
                {
                    LogManager.LogRemoteRecordingInterrupted(baseEmbeddedViewController.Connection);
                }

                controller.ConnectionResult.HasSessionRecording = false;
                Debug.LogDebug("Unable to start recording", DebugLevel.Debug);

                if (recorder.IsExternalRecording && !string.IsNullOrEmpty(canStart.ErrorMessage))
                {
                    LogDlg.Current.ShowErrorMessage(canStart.ErrorMessage);
                }
                else
                {
                    LogDlg.Current.ShowErrorMessage(MsgResources.UnableToStartRecording);
                }
                return controller.ConnectionResult.SessionRecordingMode != SessionRecordingMode.Optional;
            }

            // Registration must come before timer.Start, because a tick that finds no entry stops
            // and disposes its timer. Dictionary.Add throws if the controller is already
            // registered.
            lock (RecordersLock)
            {
                Recorders.Add(controller, recorder);
            }

            // The blank 1024 x 768 frame is recorded first, before any thumbnail.
            recorder.RecordData(InsertBlackScreen());

            if (controller.EmbeddedContainer != null)
            {
                controller.EmbeddedContainer.IsRecording = true;
            }

            if (isRecordingSshOrTelnet)
            {
                timer.Start();
            }

            return true;
        }

        /// <summary>
        /// Picks the recording folder from the connection's DirectoryMode. New uses the root
        /// connection's destination only when the root is in Override mode with a non-empty
        /// destination. Override uses the connection's own non-empty destination. The inherited
        /// modes search the groups. When nothing is found, the first recording data directory is
        /// used, and if there is none the result is an empty string.
        /// </summary>
        private static string GetRecordingDestination(Connection controllerConnection)
        {
            string directory = string.Empty;
            Connection mainConnection = RootConnectionManager.RootConnection;

            switch (controllerConnection.Recording.DirectoryMode)
            {
                case SessionRecordingDirectoryMode.New:
                    if (mainConnection.Recording.DirectoryMode == SessionRecordingDirectoryMode.Override)
                    {
                        if (!string.IsNullOrEmpty(mainConnection.Recording.Destination))
                        {
                            directory = mainConnection.Recording.Destination;
                        }
                    }
                    break;
                case SessionRecordingDirectoryMode.NewOrInherited:
                case SessionRecordingDirectoryMode.OverrideOrInherited:
                    var parentGroup = GroupConnectionTypeManager.GetInheritedGroups(controllerConnection, true);

                    var stop = false;
                    // Groups are scanned from the last element to the first, and nulls are
                    // skipped. The first group in Override mode wins with its destination even
                    // when that is empty, the first in New mode falls back to the root rule, and
                    // groups in any other mode are passed over. For example, scanning [G1 Override
                    // '/x', G2 inherited] checks G2, moves on, then takes '/x' from G1.
                    for (int i = parentGroup.Length - 1; i > -1; i--)
                    {
                        var group = parentGroup[i];

                        if (group == null)
                        {
                            continue;
                        }

                        switch (group.Recording.DirectoryMode)
                        {
                            case SessionRecordingDirectoryMode.Override:
                                directory = group.Recording.Destination;

                                stop = true;
                                break;
                            case SessionRecordingDirectoryMode.New:
                                if (mainConnection.Recording.DirectoryMode == SessionRecordingDirectoryMode.Override)
                                {
                                    if (!string.IsNullOrEmpty(mainConnection.Recording.Destination))
                                    {
                                        directory = mainConnection.Recording.Destination;
                                    }
                                }

                                stop = true;
                                break;
                        }

                        if (stop)
                        {
                            break;
                        }
                    }

                    break;
                case SessionRecordingDirectoryMode.Override:
                    if (!string.IsNullOrEmpty(controllerConnection.Recording.Destination))
                    {
                        directory = controllerConnection.Recording.Destination;
                    }
                    break;
            }

            // Any empty result falls back here, including an empty Override destination taken from
            // a group.
            if (string.IsNullOrEmpty(directory))
            {
                string[] directories = Kernel.FileService.RecordingDataDirectories.ToArray();
                if (!ArrayUtils.IsNullOrEmpty(directories))
                {
                    directory = directories[0];
                }
            }

            return directory;
        }

        /// <summary>
        /// Chooses the recorder kind from the resolved target and type. A remote-server target
        /// needs the recording server enabled; otherwise a message is shown and null is returned.
        /// Remote TRP with data-source support gets a terminal-playback recorder built from the
        /// controller rather than the timer. Other remote targets get a video-frame recorder at
        /// FRAME_RATE, and everything else records locally to SessionRecordingFileName. The server
        /// port is narrowed to ushort, so it must lie in 0 to 65535.
        /// </summary>
        private static ISessionRecorder GetSessionRecorder(RecorderTimer timer, int width, int height, BaseEmbeddedViewController controller)
        {
            var target = SessionRecordingManager.ResolveSessionRecordingTarget(controller.Connection);
            var dataSource = ConnectionManager.DataSourceSettings;

            if (target == SessionRecordingTarget.RemoteServer)
            {
                if (!dataSource.RecordingServerEnabled)
                {
                    LogDlg.Current.ShowErrorMessage(MsgResources.EnableRecordingServerToUseRemoteSessionRecording);
                    return null;
                }
            }

            if (target == SessionRecordingTarget.RemoteServer)
            {
                if (SessionRecordingManager.ResolveSessionRecordingType(controller.Connection) == SessionRecordingType.Trp)
                {
                    if (DataSourceManager.DataSource.SupportRemoteTRPRecording)
                    {
                        return new TerminalPlaybackExternalSessionRecorder(controller,
                                                                           dataSource.RecordingServerName,
                                                                           (ushort)dataSource.RecordingServerCommunicationPort,
                                                                           width,
                                                                           height,
                                                                           // We must force video update to playback speed in order to match the thumbnail. RDM-8026
                                                                           PLAYBACK_FRAME_RATE,
                                                                           controller.Connection.ID.ToString(),
                                                                           controller.ConnectionResult.ID.ToString(),
                                                                           controller.ConnectionResult.RepositoryID,
                                                                           controller.Connection.Host,
                                                                           (int)controller.Connection.ConnectionType);
                    }
                }

                return new VideoFrameExternalSessionRecorder(timer,
                                                             dataSource.RecordingServerName,
                                                             (ushort)dataSource.RecordingServerCommunicationPort,
                                                             width,
                                                             height,
                                                             FRAME_RATE,
                                                             controller.Connection.ID.ToString(),
                                                             controller.ConnectionResult.ID.ToString(),
                                                             controller.ConnectionResult.RepositoryID,
                                                             controller.Connection.Host,
                                                             (int)controller.Connection.ConnectionType);
            }

            return new LocalSessionRecorder(timer, 
                                            width, 
                                            height,
                                            // We must force video update to playback speed in order to match the thumbnail. RDM-8026
                                            PLAYBACK_FRAME_RATE,
                                            controller.Connection.ID.ToString(),
                                            controller.ConnectionResult.SessionRecordingID, 
                                            controller.ConnectionResult.RepositoryID, 
                                            controller.Connection.Host, 
                                            (int)controller.Connection.ConnectionType, 
                                            controller.ConnectionResult.SessionRecordingFileName,
                                            SessionRecordingManager.ResolveSessionRecordingType(controller.Connection));
        }

        /// <summary>
        /// Tears down a recording started by StartRecording. The entry is removed under the lock
        /// first, so pending ticks and queued captures see it missing and stop. The timer is
        /// stopped, unhooked and disposed unless the controller is SSH or Telnet and the data
        /// source supports remote TRP.
        /// </summary>
        public static void StopRecording(IRecordingViewController controller)
        {
            if (controller == null || controller.ConnectionResult == null || !controller.ConnectionResult.HasSessionRecording)
            {
                return;
            }

            ISessionRecorder recorder;
            lock (RecordersLock)
            {
                if (!(Recorders.ContainsKey(controller)))
                {
                    return;
                }

                recorder = Recorders[controller];
                Recorders.Remove(controller);
            }

            if (!(controller is EmbeddedSshTerminalViewController) && !(controller is EmbeddedTelnetTerminalViewController) || !DataSourceManager.DataSource.SupportRemoteTRPRecording)
            {
                recorder.Timer.Stop();
                recorder.Timer.Elapsed -= timer_Elapsed;
                recorder.Timer.Dispose();
            }

            // The recorder is ended before the data source lookup, so if the data source is
            // missing the recording is still closed, but saving is skipped and IsRecording is left
            // unchanged.
            recorder.EndRecording();

            var dataSource = DataSourceManager.FindDataSource(controller.ConnectionResult.DataSourceID);

            if (dataSource == null)
            {
                LogManager.LogSilentError("Data source not found", true);
                Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToSaveSessionRecordingPleaseCheckTheApplicationLogs, false);
                return;
            }

            // Only recordings not sent to a remote server are saved here, keyed by connection ID,
            // repository ID and recording ID.
            if (SessionRecordingManager.ResolveSessionRecordingTarget(controller.ConnectionResult.Connection) is SessionRecordingTarget target)
            {
                if (target != SessionRecordingTarget.RemoteServer)
                {
                    if (OfflineManager.IsOffline)
                    {
                        SessionRecordingManager.Save(controller.ConnectionResult.Connection.ID.ToString(), controller.ConnectionResult.RepositoryID, controller.ConnectionResult.SessionRecordingID, dataSource);
                    }
                    else
                    {
                        SessionRecordingManager.Save(controller.ConnectionResult.Connection.ID.ToString(), controller.ConnectionResult.RepositoryID, controller.ConnectionResult.SessionRecordingID, dataSource);
                    }
                }
            }

            if (controller.EmbeddedContainer != null)
            {
                controller.EmbeddedContainer.IsRecording = false;
            }
        }

        /// <summary>
        /// Tick handler attached in StartRecording; unexpected senders or data are ignored. If the
        /// controller is no longer registered, the timer stops, detaches this handler and disposes
        /// itself, which also covers timers that StopRecording left running. Otherwise the tick
        /// becomes one RecordData call.
        /// </summary>
        private static void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (!(sender is RecorderTimer timer))
            {
                return;
            }

            if (!(timer.Data is IRecordingViewController controller))
            {
                return;
            }

            lock (RecordersLock)
            {
                if (!(Recorders.ContainsKey(controller)))
                {
                    timer.Stop();
                    timer.Elapsed -= timer_Elapsed;
                    timer.Dispose();
                    return;
                }
            }

            RecordData(controller);
        }
    }
}
