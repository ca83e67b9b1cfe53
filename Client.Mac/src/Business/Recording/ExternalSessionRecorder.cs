/*
 * Streams a session's screen frames to a remote recording server through a native streamer context
 * handle. StartRecording creates the context, connects, sends client info with the data source's
 * authentication token, checks the returned status and sends session metadata. It must succeed
 * before RecordFrame sends frames. RecordFrame pads each frame onto a 1024x768 canvas when its
 * size differs and sends the raw pixels. When a send returns -1, it stops the recording and tells
 * the user. EndRecording disconnects and frees the context, and a shared lock keeps sends and
 * teardown from overlapping.
 */
using System;
using CoreGraphics;
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.ViewHelpers;
using Daldevel.Utils;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager.Business.Recording
{
    public class ExternalSessionRecorder : ISessionRecorder
    {
        /// <summary>
        /// Passed as the version argument of SendClientInfo during StartRecording.
        /// </summary>
        private const int VERSION = 147;
        private readonly string _connectionId;
        private readonly string _connectionLogId;
        private readonly int _connectionType;
        private readonly uint _frameRate;
        private readonly string _host;
        private readonly string _repoId;
        private readonly string _serverAdress;
        private readonly ushort _serverPort;

        private int _height;

        /// <summary>
        /// Guards _ptrRecorder so that a frame send in RecordFrame and the teardown in EndRecording
        /// never run at the same time.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Native streamer context created in StartRecording; IntPtr.Zero before start and after
        /// EndRecording.
        /// </summary>
        private IntPtr _ptrRecorder;
        private RecorderTimer _timer;
        private int _width;

        /// <summary>
        /// The recordingType argument is not stored; the type sent as metadata comes from
        /// connectionType.
        /// </summary>
        public ExternalSessionRecorder(RecorderTimer timer, string serverAdress, ushort serverPort,
            int width, int height, uint frameRate,
            string connectionId, string connectionLogId, string repoId, string host, int connectionType,
            SessionRecordingType recordingType)
        {
            Timer = timer;
            _serverAdress = serverAdress;
            _serverPort = serverPort;

            Width = width;
            Height = height;
            _frameRate = frameRate;

            _connectionId = connectionId;
            _connectionLogId = connectionLogId;
            _repoId = repoId;
            _host = host;
            _connectionType = connectionType;
        }

        public int Height
        {
            get => _height;
            set => _height = value;
        }

        public RecorderTimer Timer
        {
            get => _timer;
            set => _timer = value;
        }

        public int Width
        {
            get => _width;
            set => _width = value;
        }

        public void EndRecording()
        {
            lock (_lock)
            {
                // The handle is copied and the field cleared before the disconnect and free,
                // inside the lock, so a later RecordFrame no longer sees the freed handle.
                var ptr = _ptrRecorder;
                _ptrRecorder = IntPtr.Zero;
                Streamer.Disconnect(ptr);
                Streamer.ContextFree(ptr);
            }
        }

        public void RecordFrame(CGBitmapContext buffer)
        {
            CGBitmapContext resized = null;
            // Frames of any other size are redrawn onto a new 1024x768 canvas; for example, an
            // 800x600 frame is centred at offsets 112 and 84.
            if (buffer.Width != 1024 || buffer.Height != 768)
            {
                buffer = resized = ResizeBuffer(buffer);
            }


            // Byte count of the whole pixel buffer; for the 1024x768 canvas with 4096 bytes per
            // row this is 3,145,728.
            var data_size = (int)(buffer.Height * buffer.BytesPerRow);
            int sendResult;
            lock (_lock)
            {
                // Environment.TickCount is cast to uint as the frame timestamp, so a negative tick
                // count wraps to a large unsigned value.
                sendResult = Streamer.SendPayload(_ptrRecorder, (uint)Environment.TickCount, buffer.Data, data_size);
            }
            // The resized canvas is owned here and released after the send; the caller's buffer is
            // never disposed.
            resized?.Dispose();
            if (sendResult == -1)
            {
                // The send result is read outside the lock, so the stop, close and message box
                // below run without holding it.
                var conn = ConnectionManager.FindConnection(_connectionId);

                var rec = EmbeddedViewService.GetEmbeddedView(conn) as IRecordingViewController;
                if (rec != null)
                {
                    RecorderManager.StopRecording(rec);

                    // The whole connection is closed only when recording was required on
                    // connection; otherwise the session stays open unrecorded.
                    if (rec.ConnectionResult.SessionRecordingMode == SessionRecordingMode.OnConnection)
                    {
                        OpenedConnectionManager.Close(_connectionId.ToGuid());
                    }
                    LogManager.LogRemoteRecordingInterrupted(conn);
                    var result = MessageBoxService.Show(MsgResources.ConnectionToTheRecordingServerLost);
                }
            }

        }

        public StartRecordingResult StartRecording()
        {
            var result = new StartRecordingResult();

            // Offline mode fails early with a message, before any native context is created.
            if (OfflineManager.IsOffline)
            {
                result.ErrorMessage = MsgResources.UnableToStartRecordingWhileInOfflineMode;
                result.CanStartRecording = false;
                return result;
            }

            _ptrRecorder = Streamer.ContextNew();
            if (_ptrRecorder == IntPtr.Zero)
            {
                // Failures after this point, except the connect failure, return without an
                // ErrorMessage; the caller sees only CanStartRecording false.
                result.CanStartRecording = false;
                return result;
            }

            if (Streamer.Connect(_ptrRecorder, _serverAdress, _serverPort) < 0)
            {
                result.ErrorMessage = MsgResources.UnableToConnectToTheRecordingServer;
                result.CanStartRecording = false;
                return result;
            }

            if (Streamer.SendClientInfo(_ptrRecorder, _host, VERSION, DataSourceManager.DataSourceSettings.RecordingServerAuthenticationToken) < 0)
            {
                result.CanStartRecording = false;
                return result;
            }

            // Any status other than 1 after the client info is sent counts as a refused start.
            var status = Streamer.GetStatus(_ptrRecorder);
            if (status != 1)
            {
                result.CanStartRecording = false;
                return result;
            }

            //metadata
            if (Streamer.SendMetadata(_ptrRecorder, "ConnectionId", _connectionId) < 0)
            {
                result.CanStartRecording = false;
                return result;
            }
            if (Streamer.SendMetadata(_ptrRecorder, "RepositoryId", _repoId) < 0)
            {
                result.CanStartRecording = false;
                return result;
            }
            if (Streamer.SendMetadata(_ptrRecorder, "LogId", _connectionLogId) < 0)
            {
                result.CanStartRecording = false;
                return result;
            }
            if (Streamer.SendMetadata(_ptrRecorder, "SessionRecordingType", _connectionType.ToString()) < 0)
            {
                result.CanStartRecording = false;
                return result;
            }
            if (Streamer.SendMetadata(_ptrRecorder, "Width", Width.ToString()) < 0)
            {
                result.CanStartRecording = false;
                return result;
            }
            if (Streamer.SendMetadata(_ptrRecorder, "Height", Height.ToString()) < 0)
            {
                result.CanStartRecording = false;
                return result;
            }
            if (Streamer.SendMetadata(_ptrRecorder, "FrameRate", _frameRate.ToString()) < 0)
            {
                result.CanStartRecording = false;
                return result;
            }


            result.CanStartRecording = true;
            return result;
        }

        public void UpdateRecordingTime()
        {
        }

        private CGBitmapContext ResizeBuffer(CGBitmapContext buffer)
        {
            int width = 1024;
            int height = 768;
            int l = 0;
            int t = 0;

            // An offset stays 0 when the frame is as large as or larger than the canvas in that
            // dimension; the frame is then drawn from the origin and anything beyond 1024x768
            // falls outside.
            if (buffer.Width < width)
                l = (int) (width - buffer.Width) / 2;

            if (buffer.Height < height)
                t = (int) (height - buffer.Height) / 2;

            var drawingRect = new CGRect(l, t, buffer.Width, buffer.Height);
            CGBitmapContext canva;
            using (var colorSpace = CGColorSpace.CreateDeviceRGB()) {
                // 32-bit pixels with the first byte skipped and little-endian order, 4 bytes per
                // pixel, so each row is width * 4 = 4096 bytes.
                canva = new CGBitmapContext(IntPtr.Zero, width, height, 8,
                    width * 4, colorSpace, CGBitmapFlags.NoneSkipFirst | CGBitmapFlags.ByteOrder32Little);
            }
           
            using (CGImage content = buffer.ToImage())
            {
                canva.DrawImage(drawingRect, content);
            }

            return canva;
        }
    }
}
