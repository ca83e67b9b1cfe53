/*
 * LocalSessionRecorder records a session to a local file through DucRecorder, which holds a native
 * encoder handle, and then registers the finished file with SessionRecordingManager. The calls
 * must come in order: StartRecording checks the path, opens the encoder and resolves the recording
 * directory. RecordData then feeds bitmap frames and UpdateRecordingTime counts ticks.
 * EndRecording closes the encoder, removes its ".tmp" file and creates the recording info with a
 * SHA-512 checksum of the output. Connection types 77 and 74 skip the encoder entirely but still
 * go through path resolution and recording info.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using System.IO;
using System.Security.Cryptography;
using Daldevel.RemoteDesktopManager.Managers;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business.Recording;
using StartRecordingResult = Daldevel.RemoteDesktopManager.Business.Recording.StartRecordingResult;

namespace Client
{
    public class LocalSessionRecorder : ISessionRecorder
    {
        readonly string currentConnectionId;
        readonly int currentConnectionType;
        readonly string filename;
        readonly uint frameRate;
        readonly string host;
        readonly string logID;
        readonly string repoId;
        /// <summary>
        /// Only opened and closed for connection types other than 77 and 74; for those two it is
        /// created but never begun.
        /// </summary>
        readonly DucRecorder ducRecorder;

        int timeCount;
        public int Height { get; private set; }
        public bool IsExternalRecording { get { return false; } }
        public SessionRecordingType recordingType { get; private set; }

        public RecorderTimer Timer { get; private set; }
        public int Width { get; private set; }

        public LocalSessionRecorder(RecorderTimer timer, int width, int height, uint frameRate, string connectionId, string logID, string repoId, string host, int connectionType, string fileName, SessionRecordingType recordingType)
        {
            Timer = timer;
            ducRecorder = new DucRecorder();

            Width = width;
            Height = height;
            this.frameRate = frameRate;
            this.timeCount = 0;
            currentConnectionId = connectionId;
            this.logID = logID;
            this.repoId = repoId;
            this.host = host;
            currentConnectionType = connectionType;
            this.recordingType = recordingType;

            filename = fileName;
        }

        public void EndRecording()
        {
            // This mirrors the check in StartRecording, so End runs only when Begin was called and
            // the native handle was set.
            if (currentConnectionType != 77 && currentConnectionType != 74)
                ducRecorder.End();

            // Length is the number of UpdateRecordingTime calls and start is always 0; the
            // checksum reads the recorder's file path, which is set for every connection type.
            createRecordingInfo(currentConnectionId, logID, repoId, 0, timeCount, filename, host, currentConnectionType, this.recordingType);
        }

        public void RecordData(object data)
        {
            // Anything that is not a CGBitmapContext, null included, is dropped without recording
            // a frame.
            if (!(data is CGBitmapContext bitmapContext))
                return;

            // The size is narrowed to ushort, so each side must be at most 65535 pixels; for
            // example, a width of 70000 would arrive as 4464.
            ducRecorder.RecordFrame(bitmapContext.Data, 0, 0, (ushort)bitmapContext.Width, (ushort)bitmapContext.Height);
        }

        /// <summary>
        /// The URL is ignored; a local recorder always writes to the file name given to the
        /// constructor.
        /// </summary>
        public StartRecordingResult StartRecording(string recordingUrl)
        {
            return StartRecording();
        }

        public StartRecordingResult StartRecording()
        {
            StartRecordingResult startRecordingResult = new StartRecordingResult();

            // A blank path stops here, before the encoder or the recording manager is touched, and
            // reports that recording cannot start.
            if (String.IsNullOrWhiteSpace(filename))
            {
                LogManager.LogDebug("StartRecording(): The file path has a null or empty value", DebugLevel.Fatal, false);
                startRecordingResult.CanStartRecording = false;
                return startRecordingResult;
            }

            if (currentConnectionType != 77 && currentConnectionType != 74)
            {
                ducRecorder.Begin(filename, Width, Height, frameRate);
            }

            // This runs for every connection type, with the directory part of the file name.
            SessionRecordingManager.ResolveSessionRecordingPath(currentConnectionId, logID, Path.GetDirectoryName(filename));
            startRecordingResult.CanStartRecording = true;
            return startRecordingResult;
        }

        public void UpdateRecordingTime()
        {
            // Each call adds one to the recording length, so 90 calls produce a length of 90,
            // whatever the caller's tick interval.
            timeCount++;
        }

        /// <summary>
        /// Hashes the whole file with SHA-512 into 64 bytes; File.OpenRead throws if the file does
        /// not exist, and that exception reaches the EndRecording caller.
        /// </summary>
        static byte[] generateChecksum(string filename)
        {
            using (SHA512CryptoServiceProvider hashAlgorithm = new SHA512CryptoServiceProvider())
            using (FileStream fileStream = File.OpenRead(filename))
            {
                return hashAlgorithm.ComputeHash(fileStream);
            }
        }

        static void createRecordingInfo(string connectionId, string logID, string repoId, int start, int length, string filename, string hostname, int connectionType, SessionRecordingType recordingType)
        {
            // The manager takes repoId before logID, the reverse of this method's parameter order.
            SessionRecordingManager.CreateRecordingInfo(connectionId, repoId, logID, recordingType, filename, start, length, generateChecksum(filename), hostname, connectionType);
        }
    }

    public partial class DucRecorder
    {
        #region const
        /// <summary>
        /// Passed to Duc_Initialize as the compression mode, so frames are written uncompressed
        /// under this constant's name.
        /// </summary>
        const int Duc_Compress_NONE = 0;
        #endregion

        #region members
        /// <summary>
        /// Holds the handle from Duc_Initialize; it is zero before Begin and reset to zero after
        /// End.
        /// </summary>
        IntPtr ptr = IntPtr.Zero;
        string filename;
        #endregion

        #region Constructor
        public DucRecorder()
        {
        }
        #endregion

        #region Properties
        public string Filename { get => filename; private set => filename = value; }
        #endregion

        #region Methods
        public bool Begin(string filename, int width, int height, uint frameRate)
        {
           // Kept so that End can build the ".tmp" file name from the same path.
           Filename = filename;
           ptr = NativeDuc.Duc_Initialize(filename, Duc_Compress_NONE, (ushort)width, (ushort)height, frameRate);

           return true;
        }

        public void End()
        {
            // The zero-pointer, zero-size frame is sent while the handle is still valid, before
            // Duc_Uninitialize releases it.
            RecordFrame(IntPtr.Zero, 0, 0, 0, 0);
            NativeDuc.Duc_Uninitialize(ptr);
            ptr = IntPtr.Zero;
            // File.Delete does not throw when the ".tmp" file is absent.
            File.Delete(Filename + ".tmp");
        }
        #endregion
    }
}
