/*
 * Streams a terminal session's recording to a remote recording server through a DucStreamer. The
 * constructor stores the connection identity and server endpoint, wires the streamer's error and
 * certificate callbacks and creates a five-second keep-alive timer; StartRecording then connects
 * the streamer, RecordData sends each byte chunk, and EndRecording flushes remaining terminal
 * data, stops the timer and disconnects in the background. Streamer calls and the recordingEnded
 * flag are shared by the caller, the timer thread and the disconnect task, and all of them take
 * streamLock. A send failure stops the recording and, when recording is mandatory, closes the
 * connection.
 */
using System;
using Client.Interfaces;
using System.Timers;
using Client.Views.Embedded;
using Daldevel.Cadeau;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Timer = System.Timers.Timer;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using System.Threading;
using Client;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business.Recording;
using System.Threading.Tasks;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    public class TerminalPlaybackExternalSessionRecorder : ISessionRecorder
    {
        private const int TERMINAL_PLAYBACK_STREAM_TYPE = 0x95;
        private readonly string connectionID;
        private readonly string connectionLogID;
        private readonly int connectionType;
        private readonly uint framerate;
        private readonly string host;
        private readonly Timer keepAliveTimer;
        private readonly string repoId;
        private readonly string serverAddress;
        private readonly ushort serverPort;
        private readonly ConnectionEngine engine;
        private DucStreamer streamer;
        object streamLock = new object();
        private IntPtr streamCtxt;
        private bool recordingEnded;

        public TerminalPlaybackExternalSessionRecorder(ConnectionEngine engine, IRecordingView view, string serverAddress,
            ushort serverPort, int width, int height, uint frameRate, string connectionId, string connectionLogId,
            string repoId, string host, int connectionType)
        {
            this.engine = engine;
            this.serverAddress = serverAddress;
            this.serverPort = serverPort;

            Width = width;
            Height = height;
            this.framerate = frameRate;
            connectionID = connectionId;
            connectionLogID = connectionLogId;
            this.repoId = repoId;
            this.host = host;
            this.connectionType = connectionType;
            // SSHView stays null when the view is not an EmbeddedSshTerminalView; EndRecording
            // reads pending data from it.
            SSHView = view as EmbeddedSshTerminalView;

            this.keepAliveTimer = new Timer(TimeSpan.FromSeconds(5));
            this.keepAliveTimer.Elapsed += delegate (object sender, ElapsedEventArgs _)
            {
                var t = (Timer)sender;
                // Stopping first keeps ticks from overlapping; the timer restarts only while
                // recording has not ended and the streamer is connected, so the chain ends by
                // itself otherwise.
                t.Stop();

                lock (this.streamLock)
                {
                    if (!recordingEnded && streamer.Connected)
                    {
                        try
                        {
                            streamer.SendKeepAlive();
                        }
                        catch (Exception ex)
                        {
                            // A failed keep-alive is only written to the console, and the timer is
                            // still restarted.
                            Console.WriteLine(ex.Message);
                        }
                        t.Start();
                    }
                }
            };

            streamer = new DucStreamer();
            streamer.OnError += (Exception exception) => { LogManager.HandleException(exception); };
            // The streamer's certificate checks go to ApplicationManager along with this
            // recorder's engine.
            streamer.OnValidateCertificate += (sender, certificate, chain, errors) =>
                ApplicationManager.ValidateCertificateCallback(engine, sender, certificate, chain, errors);
        }


        ~TerminalPlaybackExternalSessionRecorder()
        {
            SSHView = null;
        }

        public int Height { get; private set; }

        public bool IsExternalRecording => true;

        public EmbeddedSshTerminalView SSHView { get; private set; }

        public RecorderTimer Timer => null;

        public int Width { get; private set; }

        public void EndRecording()
        {
            lock (streamLock)
            {
                try
                {
                    // Pending terminal data is sent before the end is marked; RecordData takes
                    // streamLock again, which works because Monitor locks are reentrant on the
                    // same thread.
                    var data = this.SSHView.GetTerminalRecordData();

                    if (data != null && data.Length > 0)
                    {
                        RecordData(data);
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }

                // Set under the lock, so a keep-alive tick that runs afterwards neither sends nor
                // restarts the timer.
                recordingEnded = true;
                this.keepAliveTimer.Stop();
                this.keepAliveTimer.Dispose();

                // Disconnect runs on a thread-pool task so EndRecording does not wait; the task
                // needs streamLock, so it proceeds only after this lock is released, and the token
                // cancels after 3 seconds, with that cancellation ignored and other errors logged.
                _ = Task.Run(() =>
                {
                    try
                    {
                        var cts = new CancellationTokenSource();
                        cts.CancelAfter(TimeSpan.FromSeconds(3));
                        lock (streamLock)
                        {
                            streamer.Disconnect(cts.Token);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex);
                    }
                });
            }
        }

        public void RecordData(object data)
        {
            if (data == null) return;

            lock (streamLock)
            {
                // Data that is not a byte array is dropped without any report.
                if (!(data is byte[] bytes)) return;

                bool result = true;
                // Raw streams get the bytes as they are; other streams get a payload stamped with
                // DateTime.Now.
                if (streamer.IsRawData)
                {
                    result = streamer.SendRawData(bytes, 0, bytes.Length);
                }
                else
                {
                    result = streamer.SendPayload(DateTime.Now, bytes);
                }

                if (!result)
                {
                    // On a failed send the connection is found by parsing connectionID as a Guid,
                    // and its embedded view's recording is stopped.
                    var connection = OpenedConnectionManager.Find(new Guid(this.connectionID))?.ConnectionResult?.Connection;
                    var view = EmbeddedViewManager.GetEmbeddedView(connection);

                    RecorderManager.StopRecording(view as EmbeddedSshTerminalView);

                    // Only SessionRecordingMode.Mandatory closes the opened connection; in every
                    // case the interruption is logged and an error message is shown.
                    if (((ConnectionResult)view?.ConnectionResult)?.SessionRecordingMode == SessionRecordingMode.Mandatory)
                    {
                        OpenedConnectionManager.Close(engine, this.connectionID.ToGuid());
                    }

                    LogManager.LogRemoteRecordingInterrupted(engine, connection);
                    UIManager.ShowErrorMessage(Properties.MsgResources.ConnectionToTheRecordingServerLost);
                }
            }
        }

        public StartRecordingResult StartRecording(string recordingUrl)
        {
            var retVal = new StartRecordingResult();

            // An offline engine refuses the recording before the streamer is touched.
            if (engine.IsOffline)
            {
                retVal.ErrorMessage = Properties.MsgResources.UnableToStartRecordingWhileInOfflineMode;
                retVal.CanStartRecording = false;
                return retVal;
            }

            // Set before the URL is built, so a supplied URL gets it as a parameter ending in
            // &fileType=trp; the & means the supplied URL must already carry a query string.
            streamer.FileType = "trp";

            string url;
            if (!string.IsNullOrEmpty(recordingUrl))
            {
                url = recordingUrl + "&fileType=" + streamer.FileType;
            }
            else
            {
                url = $"tls://{this.serverAddress}:{this.serverPort}";
                var token = ConnectionManager.DataSourceSettings.RecordingServerAuthenticationToken;
                streamer.AuthToken = token;
                streamer.TargetHost = this.host;

                streamer.streamType = (DucStreamType)TERMINAL_PLAYBACK_STREAM_TYPE;
                streamer.metadata.Add("ConnectionID", connectionID);
                streamer.metadata.Add("RepositoryID", repoId);
                streamer.metadata.Add("ConnectionLogID", connectionLogID);
                streamer.metadata.Add("ConnectionType", connectionType.ToString());
            }

            // A failed connect returns the error result without starting the keep-alive timer.
            if (!streamer.ConnectUrl(url))
            {
                retVal.ErrorMessage = Properties.MsgResources.UnableToConnectToTheRecordingServer;
                retVal.CanStartRecording = false;
                return retVal;
            }

            // Keep-alive ticks are scheduled only for non-raw streams.
            if (!streamer.IsRawData)
            {
                keepAliveTimer.Start();
            }

            retVal.CanStartRecording = true;
            return retVal;
        }

        public void UpdateRecordingTime()
        {
        }
    }
}
