/*
 * Records a session locally into a file through an XmfRecorder, then registers the finished
 * recording with its hash. The caller must call StartRecording first to set the file name, frame
 * size and rate. Each RecordData call then pushes a Pixbuf frame, and UpdateRecordingTime is
 * called repeatedly to count the duration. EndRecording closes the recorder and writes the
 * recording info. For connection types 77 and 74 the recorder is never configured or closed, and
 * no recording info is written.
 */
using System.IO;
using System.Security.Cryptography;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Cadeau;
using Gdk;
using Client.Utils;

namespace Client
{
    public class LocalSessionRecorder : ISessionRecorder
    {
        private readonly Connection connection;
        private readonly int connectionType;
        private readonly string fileName;
        private readonly uint frameRate;
        private readonly string host;
        private readonly string logID;
        private readonly XmfRecorder recorder;
        private readonly string repoId;
        /// <summary>
        /// Counts the UpdateRecordingTime calls since construction, starts at 0, and is reported as
        /// the duration when the recording ends.
        /// </summary>
        private int recordingTime;


        public LocalSessionRecorder(RecorderTimer timer, int width, int height, uint frameRate, Connection connection, string logID, string repoId, string host, int connectionType, string fileName, Daldevel.RemoteDesktopManager.SessionRecordingType recordingType)
        {
            this.Timer = timer;
            this.recorder = new XmfRecorder();
            this.Width = width;
            this.Height = height;
            this.frameRate = frameRate;
            this.recordingTime = 0;
            this.connection = connection;
            this.logID = logID;
            this.repoId = repoId;
            this.host = host;
            this.connectionType = connectionType;
            this.recordingType = recordingType;
            this.fileName = fileName;
        }
        public Daldevel.RemoteDesktopManager.SessionRecordingType recordingType { get; }

        public int Height { get; }

        public bool IsExternalRecording => false;

        public RecorderTimer Timer { get; }

        public int Width { get; }

        public void EndRecording()
        {
            // The recorder is uninitialised before the file is hashed, so the hash reads what is
            // on disk after the recorder has finished with it. The start time is always passed as
            // 0.
            if (this.connectionType != 77 && this.connectionType != 74)
            {
                recorder.Uninit();
                WriteRecordingInfo(this.connection.ID.ToString(), this.logID, this.repoId, 0, this.recordingTime, this.fileName, this.host, this.connectionType, this.recordingType);
            }
        }

        public void RecordData(object data)
        {
            // Any data that is not a Pixbuf is dropped silently.
            if (!(data is Pixbuf pixbuf))
                return;
            // The red and blue channels are swapped in place, through ref, before the pixels go to
            // the recorder.
            PixbufUtils.SwitchRedAndBlue(ref pixbuf);
            // The row stride assumes 4 bytes per pixel, so a frame 1920 pixels wide gives a stride
            // of 7680. The frame is always written at offset 0,0.
            this.recorder.UpdateFrame(pixbuf.Pixels, 0, 0, (ushort) pixbuf.Width, (ushort) pixbuf.Height, (uint) (pixbuf.Width * 4));
        }

        public Daldevel.RemoteDesktopManager.Business.Recording.StartRecordingResult StartRecording(string recordingUrl)
        {
            var result = new Daldevel.RemoteDesktopManager.Business.Recording.StartRecordingResult();

            // A null or whitespace file name refuses the start and logs an error, so nothing else
            // is set up.
            if (string.IsNullOrWhiteSpace(this.fileName))
            {
                LogManager.LogDebug("SessionRecorder.StartRecording: File is empty.", DebugLevel.Error);
                result.CanStartRecording = false;
                return result;
            }

            // For connection types 77 and 74 the recorder is left unconfigured, yet the method
            // still resolves the path and reports success.
            if (this.connectionType != 77 && this.connectionType != 74)
            {
                this.recorder.SetFileName(this.fileName);
                this.recorder.SetFrameSize((uint) this.Width, (uint) this.Height);
                this.recorder.SetFrameRate(this.frameRate);
            }

            SessionRecordingManager.ResolveSessionRecordingPath(this.connection, this.logID, Path.GetDirectoryName(this.fileName), EngineCurrencyManager.FromConnection(this.connection));

            result.CanStartRecording = true;
            return result;
        }

        public void UpdateRecordingTime()
        {
            this.recordingTime++;
        }

        /// <summary>
        /// Reads the whole file and returns its SHA-512 digest. It throws if the file cannot be
        /// opened.
        /// </summary>
        private static byte[] ComputeHash(string filename)
        {
            using var sha512 = new SHA512CryptoServiceProvider();
            using var fileStream = File.OpenRead(filename);
            return sha512.ComputeHash(fileStream);
        }

        private static void WriteRecordingInfo(string connectionId, string logID, string repoId, int startTime, int duration, string filename, string host, int connectionType, Daldevel.RemoteDesktopManager.SessionRecordingType recordingType)
        {
            SessionRecordingManager.CreateRecordingInfo(connectionId, repoId, logID, recordingType, filename, startTime, duration, ComputeHash(filename), host, connectionType);
        }
    }
}
