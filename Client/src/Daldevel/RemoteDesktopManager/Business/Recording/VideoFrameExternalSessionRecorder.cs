/*
 * Streams a session view's frames to a recording server through a DucStreamer, in one of two
 * modes: it either encodes frames locally and sends the resulting bytes, or sends each frame's
 * pixels as a payload. StartRecording configures and connects the streamer. It then either builds
 * an XmfRecorder that writes into the bip buffer of an XmfMkvStream, or starts a five-second
 * keep-alive timer. RecordData pushes each frame, and EndRecording finishes the output and
 * disconnects in the background. Every access to the streamer, recorder and stream goes through
 * streamLock because the timer fires on another thread.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using Gdk;
using Daldevel.Cadeau;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Interfaces;
using Client.Utils;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Recording
{
    /// <summary>
    /// Session recorder that relay data to the RecorderProxy.
    /// <para/>
    /// The RecorderProxy will insert this data into recording files or live stream it
    /// to let the user watch or take control of the remote computer.
    /// </summary>
    public class VideoFrameExternalSessionRecorder : ISessionRecorder
    {
        private readonly string
            connectionID,     // ID of the tab associated with the recording
            connectionLogID,  // ID of the log associated with the recording
            host;

        private readonly int connectionType;

        /// <summary>
        /// Runs only in payload mode; the handler stops and restarts it, so ticks never overlap.
        /// </summary>
        private readonly System.Timers.Timer keepAliveTimer;

        private readonly string repoId;

        private readonly string serverAddress;
        private readonly ushort serverPort;
        private readonly uint
            captureFrameRate,
            playbackFrameRate;
        // most interface client must be locked before access Stream because the keepAlive timer will access stream as well from different thread.
        private readonly object streamLock = new object();
        /// <summary>
        /// Set only by EndRecording in payload mode, so a keep-alive tick that was already waiting
        /// on the lock sends nothing after the end.
        /// </summary>
        private bool recordingEnded;

        private readonly ConnectionEngine engine;

        /// <summary>
        /// captureTime is the timestamp handed to the recorder for the next frame, and
        /// captureInterval is added after each frame.
        /// </summary>
        private ulong captureTime,
            captureInterval;

        /// <summary>
        /// recorder and mkvStream exist only after StartRecording has connected in raw-data mode.
        /// </summary>
        DucStreamer streamer;
        XmfRecorder recorder;
        XmfMkvStream mkvStream;
        public VideoFrameExternalSessionRecorder(ConnectionEngine engine, RecorderTimer timer,
            string serverAddress, ushort serverPort,
            int width, int height,
            uint captureFrameRate, uint playbackFrameRate,
            string connectionId, string connectionLogId, string repoId,
            string host, int connectionType)
        {
            this.engine = engine;

            Timer = timer;

            this.serverAddress = serverAddress;
            this.serverPort = serverPort;

            Width = width;
            Height = height;

            this.captureFrameRate = captureFrameRate;
            this.playbackFrameRate = playbackFrameRate;

            this.connectionID = connectionId;
            this.connectionLogID = connectionLogId;
            this.repoId = repoId;
            this.host = host;
            this.connectionType = connectionType;

            this.keepAliveTimer = new System.Timers.Timer(5000);
            this.keepAliveTimer.Elapsed += KeepAliveTimer_Elapsed;

            this.streamer = new DucStreamer();
            this.streamer.OnValidateCertificate += (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) =>
            {
                return ApplicationManager.ValidateCertificateCallback(this.engine, sender, certificate, chain, errors);
            };

        }

        public int Height { get; private set; }

        public bool IsExternalRecording => true;

        public RecorderTimer Timer { get; private set; }

        public int Width { get; private set; }

        public void EndRecording()
        {
            lock (this.streamLock)
            {
                // In raw-data mode, the time advances one more step before Uninit, and whatever
                // the bip buffer still holds is sent to the server before the disconnect.
                if(streamer.IsRawData)
                {
                    recorder.SetCurrentTime(captureTime);
                    captureTime += captureInterval;
                    recorder.Uninit(); 
                    FlushRawOutputData();
                }
                else
                {
                    recordingEnded = true;
                    this.keepAliveTimer.Stop();
                    this.keepAliveTimer.Elapsed -= KeepAliveTimer_Elapsed;
                    this.keepAliveTimer.Dispose();
                }

                // The disconnect runs on a background task limited to three seconds. That task
                // takes streamLock again, so it waits until this method releases its lock, and a
                // timeout is silently ignored.
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        using (var cts = new System.Threading.CancellationTokenSource())
                        {
                            cts.CancelAfter(TimeSpan.FromSeconds(3));
                            lock (this.streamLock)
                            {
                                this.streamer.Disconnect(cts.Token);
                            }
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception e)
                    {
                        LogManager.LogDebug(e);
                    }
                });
            }
        }

        public bool FlushRawOutputData()
        {
            bool ok = true;
            if (!streamer.IsRawData)
                return false;

            // The used size of the bip buffer is the number of encoded bytes waiting; when it is
            // zero, nothing is sent and the method reports success.
            int length = (int)mkvStream.bb.GetUsedSize();

            if(length > 0)
            {
                byte[] res = new byte[length];
                if(mkvStream.Read(res, 0, length) > 0)
                    ok = streamer.SendRawData(res, 0, res.Length);
            }
            return ok;
        }

        public void RecordData(object data)
        {
            lock (this.streamLock)
            {
                // Frames that arrive while not connected, or that are not Pixbufs, are dropped
                // without error.
                if (!this.streamer.Connected)
                {
                    return;
                }

                var pixbuf = data as Pixbuf;
                if (pixbuf == null)
                {
                    return;
                }
                bool ok = false;

                // Red and blue are swapped before either mode encodes or sends the pixels.
                PixbufUtils.SwitchRedAndBlue(ref pixbuf);

                if (streamer.IsRawData)
                {
                    uint frameWidth = (uint)pixbuf.Width;
                    uint frameHeight = (uint)pixbuf.Height;
                    // Four bytes per pixel; for example, a frame 1920 wide gives 7680 bytes per
                    // row.
                    uint frameStride = frameWidth * 4;
                    IntPtr frameData = pixbuf.Pixels;
                    // Each frame is stamped, encoded and sent before the time advances, so a send
                    // failure shows up on the frame that caused it.
                    recorder.SetCurrentTime(captureTime);
                    recorder.UpdateFrame(frameData, 0, 0, frameWidth, frameHeight, frameStride);
                    recorder.Timeout();
                    captureTime += captureInterval;
                    ok =  FlushRawOutputData();
                }
                else
                {
                    ok = streamer.SendPayload(DateTime.Now, pixbuf.Pixels, (int)pixbuf.ByteLength);
                }

                // something wrong happened. notify the user that the recording is no longer functional.
                if ( !ok ) 
                {
                    // The view is found through the opened connection with this tab's ID; if it is
                    // not a recording view, nothing more happens apart from disposing the frame.
                    var eConnection = OpenedConnectionManager.Find(new System.Guid(this.connectionID))?.ConnectionResult?.Connection;
                    var eView = EmbeddedViewManager.GetEmbeddedView(eConnection);
                    if(eView is IRecordingView recordingView)
                    {
                        // stop recording. this also change the state of the record button.
                        RecorderManager.StopRecording(recordingView);

                        // close
                        var mode = ((ConnectionResult)eView.ConnectionResult).SessionRecordingMode;
                        // Only the two real-time modes close the session; in other modes the
                        // session stays open after recording stops.
                        bool shouldClose = mode == SessionRecordingMode.RealTime || mode == SessionRecordingMode.RealTimeAndRecording;
                        if ( shouldClose )
                            OpenedConnectionManager.Close(engine, connectionID.ToGuid());

                        LogManager.LogRemoteRecordingInterrupted(engine, eConnection);

                        UIManager.ShowErrorMessage(MsgResources.ConnectionToTheRecordingServerLost);
                    }
                }

                // Each frame that passed the checks is disposed here, after it has been encoded or
                // sent.
                pixbuf.Dispose();
            }
        }

        public StartRecordingResult StartRecording(string recordingUrl )
        {
            StartRecordingResult result = new StartRecordingResult();

            if (engine.IsOffline)
            {
                result.ErrorMessage = MsgResources.UnableToStartRecordingWhileInOfflineMode;
                result.CanStartRecording = false;
                return result;
            }

            uint width = (uint)this.Width;
            uint height = (uint)this.Height;

            streamer.FileType = "webm";

            streamer.FrameWidth = width;
            streamer.FrameHeight = height;
            streamer.FrameRate = playbackFrameRate;

            string serverUrl;
            if ( !string.IsNullOrEmpty( recordingUrl ) )
            {
                // A URL supplied by the caller gets the file type appended as a query parameter,
                // so it must already contain a query string; the token, target host and metadata
                // are not set on this path.
                serverUrl = recordingUrl + "&fileType=" + streamer.FileType;
            }
            else
            {
                // Otherwise the URL is built from the server address and port over TLS, and the
                // server token and metadata identify the connection, repository, log and
                // connection type.
                serverUrl = $"tls://{serverAddress}:{serverPort}";

                var recServerAuth = ConnectionManager.DataSourceSettings.RecordingServerAuthenticationToken;

                streamer.AuthToken = recServerAuth;
                streamer.TargetHost = host;
                streamer.streamType = DucStreamType.StreamRawWebm;

                streamer.metadata.Add("ConnectionID", connectionID);
                streamer.metadata.Add("RepositoryID", repoId);
                streamer.metadata.Add("ConnectionLogID", connectionLogID);
                streamer.metadata.Add("ConnectionType", connectionType.ToString());
            }
            
            if (!streamer.ConnectUrl(serverUrl))
            {
                result.ErrorMessage = MsgResources.UnableToConnectToTheRecordingServer;
                result.CanStartRecording = false;
                return result;
            }

            captureTime = 0ul;
            // Integer division: 30 frames per second gives 33, and 25 gives 40.
            captureInterval = 1000 / playbackFrameRate;

            // IsRawData is read only after the connection succeeds. In raw-data mode, the recorder
            // writes into the stream's bip buffer through its handle; in payload mode, the
            // keep-alive timer starts instead.
            if(streamer.IsRawData )
            { 
                mkvStream = new XmfMkvStream();
                var bbHandle = mkvStream.bb.Handle;

                recorder = new XmfRecorder();
                recorder.SetBipBuffer(bbHandle);
                recorder.SetFrameSize(width, height);
                recorder.SetFrameRate(playbackFrameRate);
                recorder.SetCurrentTime(captureTime);
                recorder.Init();
            }
            else
            { 
                keepAliveTimer.Start();
            }

            result.CanStartRecording = true;
            return result;
        }

        public void UpdateRecordingTime()
        {
        }

        private void KeepAliveTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first keeps a slow lock wait or send from letting ticks pile up. The timer
            // restarts only while recording continues and the streamer is connected, so a tick
            // that finds the streamer disconnected ends keep-alives for good.
            var timer = (System.Timers.Timer)sender;
            timer.Stop();

            lock(this.streamLock)
            {
                if(!recordingEnded && this.streamer.Connected)
                {
                    try
                    {
                        this.streamer.SendKeepAlive();
                    }
                    catch (Exception ex)
                    {
                        // A failed keep-alive is written to the console and does not stop the
                        // timer.
                        Console.WriteLine(ex.Message);
                    }

                    timer.Start();
                }
            }
        }
    }
}
