using Client;
using Client.Interfaces;
using Client.Views;
using Client.Views.Embedded;
using Daldevel.Cadeau;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Recording;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System;
using System.Security.Cryptography.X509Certificates;
using StartRecordingResult = Daldevel.RemoteDesktopManager.Business.Recording.StartRecordingResult;

#nullable enable

namespace Daldevel.RemoteDesktopManager
{
    public class TerminalPlaybackExternalSessionRecorder : ISessionRecorder
    {
        /// <summary>
        /// The stream type is cast to DucStreamType only on the default-server path; a custom
        /// recording URL leaves it unset.
        /// </summary>
        private const int TERMINAL_PLAYBACK_STREAM_TYPE = 149;
        private readonly string connectionID;
        private readonly string connectionLogID;
        private readonly int connectionType;
        private readonly uint framerate;
        private readonly string host;
        /// <summary>
        /// The timer is created in the constructor, started only after a successful connect on a
        /// non-raw stream, and stopped and disposed in EndRecording.
        /// </summary>
        private readonly System.Timers.Timer keepAliveTimer;
        private readonly string repoId;
        private readonly string serverAddress;
        private readonly ushort serverPort;
        private Daldevel.Cadeau.DucStreamer streamer;
        private IntPtr streamCtxt;
        /// <summary>
        /// Guards every use of streamer, because the keep-alive handler runs on a timer thread
        /// while RecordData and EndRecording run on the callers' threads.
        /// </summary>
        private readonly object streamLock = new object();

        public TerminalPlaybackExternalSessionRecorder(IRecordingView view, string serverAddress, ushort serverPort, int width,
            int height, uint frameRate, string connectionId, string connectionLogId, string repoId, string host, int connectionType)
        {
            this.serverAddress = serverAddress;
            this.serverPort = serverPort;
            this.Width = width;
            this.Height = height;
            this.framerate = frameRate;
            this.connectionID = connectionId;
            this.connectionLogID = connectionLogId;
            this.repoId = repoId;
            this.host = host;
            this.connectionType = connectionType;

            // SSHView is null when the view is not an EmbeddedSshTerminalView. In that case the
            // flush in EndRecording throws inside its try block and is logged, and the shutdown
            // steps still run.
            this.SSHView = view as EmbeddedSshTerminalView;

            // start running recording activity, kept alive until closed
            keepAliveTimer = new System.Timers.Timer(TimeSpan.FromSeconds(5));
            // The handler stops the timer first and restarts it only while the streamer is
            // connected, so ticks never overlap and the timer ends on its own after a disconnect.
            // A failed SendKeepAlive is only written to the console, and the timer is still
            // restarted.
            keepAliveTimer.Elapsed += (sender, args) =>
            {
                var timer = (System.Timers.Timer)sender;
                timer.Stop();
                lock (streamLock)
                {
                    if (streamer.Connected)
                    {
                        try
                        {
                            streamer.SendKeepAlive();
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.Message);
                            // we lost the connection
                        }

                        timer.Start();
                    }
                }
            };

            // Setup Cadeau
            streamer = new DucStreamer();
            streamer.OnError += (exception) =>
            {
                LogManager.HandleException(exception);
            };
            // Accepts the certificate when application validation passes. Otherwise the user is
            // prompted, and if building the X509Certificate2 or showing the prompt throws, result
            // stays false and the certificate is rejected.
            streamer.OnValidateCertificate += (cert, chain, policies) =>
            {
                bool result = ApplicationManager.ValidateCertificate(cert, chain, false);
                if (result)
                {
                    return result;
                }
                try
                {
                    using (X509Certificate2 c = new X509Certificate2(cert))
                        result = ApplicationManager.ShowCertificatePrompt(c, chain);
                }
                catch
                {

                }
                return result;
            };
        }

        /// <summary>
        /// Only clears the view reference; the timer and the streamer connection are released in
        /// EndRecording.
        /// </summary>
        ~TerminalPlaybackExternalSessionRecorder()
        {
            SSHView = null;
        }

        public int Height { get; private set; }

        public bool IsExternalRecording => true;

        public EmbeddedSshTerminalView? SSHView { get; private set; }

        /// <summary>
        /// This recorder never supplies a local RecorderTimer.
        /// </summary>
        public RecorderTimer? Timer => null;

        public int Width { get; private set; }

        public void EndRecording()
        {
            lock (streamLock)
            {
                try
                {
                    // Flush the last of the terminal data before ending the recording
                    byte[] terminalData = SSHView.GetTerminalRecordData();

                    if (terminalData != null && terminalData.Length > 0)
                    {
                        RecordData(terminalData);
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex, false, true);
                }

                // The timer is stopped under the lock before disconnecting. A keep-alive handler
                // already waiting on the lock then finds Connected false and does not restart the
                // timer.
                this.keepAliveTimer.Stop();
                this.keepAliveTimer.Dispose();
                streamer.Disconnect();
            }
        }

        public void RecordData(object? data)
        {
            if (data == null)
                return;

            lock (streamLock)
            {
                // Data that is not a byte array is ignored without any error.
                if (!(data is byte[] bytes))
                    return;

                bool result = true;
                // Raw streams send the bytes unchanged, while other streams wrap each chunk with
                // the current local time.
                if (streamer.IsRawData)
                    result = streamer.SendRawData(bytes, 0, bytes.Length);
                else
                    result = streamer.SendPayload(DateTime.Now, bytes);

                // A failed send starts the shutdown: the connection is found by its stored ID,
                // recording is stopped for its SSH view, and then the interruption is logged and
                // shown to the user.
                if (result == false)
                {
                    // Disconnect, and close everything gracefully
                    Connection connection = EngineCurrencyManager.DataSourceEngine.FindConnection(this.connectionID);
                    IEmbeddedView embeddedView = EmbeddedViewManager.GetEmbeddedView(connection);
                    RecorderManager.StopRecording(embeddedView as EmbeddedSshTerminalView);
                    // The connection itself is closed only in Remote recording mode. A null
                    // embedded view or result makes the comparison false, so nothing is closed.
                    if (((ConnectionResult)embeddedView?.ConnectionResult)?.SessionRecordingMode == SessionRecordingMode.Remote)
                    {
                        OpenedConnectionManager.Close(connectionID.ToGuid());
                    }
                    LogManager.LogRemoteRecordingInterrupted(connection);
                    UIManager.ShowErrorMessage(Properties.MsgResources.ConnectionToTheRecordingServerLost, null, null);
                }
            }
        }

        public StartRecordingResult StartRecording(string recordingUrl)
        {
            StartRecordingResult result = new StartRecordingResult();
            // The offline check comes before any streamer setup, so in offline mode no connection
            // attempt is made.
            if (OfflineManager.IsOffline)
            {
                result.ErrorMessage = Properties.MsgResources.UnableToStartRecordingWhileInOfflineMode;
                result.CanStartRecording = false;
                return result;
            }

            // The file type is set on both paths. The custom URL also carries it as a query
            // parameter; for example, a URL ending in ?id=1 becomes ?id=1&fileType=trp.
            streamer.FileType = "trp";

            string fullyQualifiedServerAddress;
            if (!string.IsNullOrEmpty(recordingUrl))
            {
                // Custom source
                fullyQualifiedServerAddress = recordingUrl + "&fileType=" + streamer.FileType;
            }
            else
            {
                fullyQualifiedServerAddress = $"tls://{this.serverAddress}:{this.serverPort}";
                string sessionRecordingAuthenticationToken = ConnectionManager.DataSourceSettings.RecordingServerAuthenticationToken;
                streamer.AuthToken = sessionRecordingAuthenticationToken;

                streamer.TargetHost = this.host;
                streamer.streamType = (DucStreamType)TERMINAL_PLAYBACK_STREAM_TYPE;

                streamer.metadata.Add("ConnectionID", this.connectionID);
                streamer.metadata.Add("RepositoryID", this.repoId);
                streamer.metadata.Add("ConnectionLogID", this.connectionLogID);
                streamer.metadata.Add("ConnectionType", this.connectionType.ToString());
            }

            bool connected = streamer.ConnectUrl(fullyQualifiedServerAddress);

            // On a failed connect the keep-alive timer is never started, and the result carries
            // the error message.
            if (!connected)
            {
                result.ErrorMessage = Properties.MsgResources.UnableToConnectToTheRecordingServer;
                result.CanStartRecording = false;
                return result;
            }

            // Raw streams get no keep-alive, so the timer stays stopped for them.
            if (!streamer.IsRawData)
            {
                keepAliveTimer.Start();
            }

            result.CanStartRecording = true;
            return result;
        }

        public void UpdateRecordingTime()
        {
        }
    }
}
