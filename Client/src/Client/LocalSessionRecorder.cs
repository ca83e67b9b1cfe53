/*
 * Records a session to a local file by pushing pixbuf frames into an XmfRecorder and, when
 * recording ends, registering the file with its hash, duration and connection details.
 * StartRecording gives the recorder its file name, frame size and rate. RecordData then feeds
 * frames, and UpdateRecordingTime advances a counter that EndRecording passes on as the duration.
 * For RemoteHost and OpenSSH connection types the recorder gets no file name, size or rate, and
 * EndRecording returns at once without registering anything.
 */
using System.Security.Cryptography;
using Daldevel.Cadeau;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Recording;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using System.IO;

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
    /// Incremented once per UpdateRecordingTime call and passed as the duration by EndRecording, so
    /// its unit is the interval at which the caller ticks.
    /// </summary>
    private int recordingTime;

    public LocalSessionRecorder(RecorderTimer timer, int width, int height, uint frameRate, Connection connection,
                                string logID, string repoId,
                                string host, int connectionType, string fileName,
                                SessionRecordingType recordingType)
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

    public SessionRecordingType recordingType { get; }
    public int Height { get; }

    public bool IsExternalRecording => false;
    public RecorderTimer Timer { get; }
    public int Width { get; }

    public void EndRecording()
    {
      if (this.connectionType == (int)ConnectionType.RemoteHost ||
         this.connectionType == (int)ConnectionType.OpenSSH)
        return;

      // Uninit runs before WriteRecordingInfo, which opens and hashes the file at fileName.
      this.recorder.Uninit();
      WriteRecordingInfo(this.connection.ID.ToString(), this.logID, this.repoId, 0, this.recordingTime, this.fileName, this.host, this.connectionType, this.recordingType);
    }

    public void RecordData(object data)
    {
      if (!(data is Pixbuf pixBuf))
        return;
      // The red and blue channels are swapped in the pixbuf passed by reference before its pixels
      // reach the recorder.
      global::Client.Utils.PixbufUtils.SwitchRedAndBlue(ref pixBuf);
      // The row stride passed is width times 4; for example, a 1920-pixel-wide frame is sent with
      // a stride of 7680 bytes.
      this.recorder.UpdateFrame(pixBuf.Pixels, 0, 0, (ushort)pixBuf.Width, (ushort)pixBuf.Height, (uint)(pixBuf.Width * 4));
    }

    public StartRecordingResult StartRecording(string recordingUrl)
    {
      StartRecordingResult result = new StartRecordingResult();

      // Without a file name the result reports false and the recorder is left unconfigured.
      if (string.IsNullOrWhiteSpace(this.fileName))
      {
        LogManager.LogDebug("SessionRecorder.StartRecording: File is empty.");
        result.CanStartRecording = false;
        return result;
      }

      if (this.connectionType != (int)ConnectionType.RemoteHost &&
        this.connectionType != (int)ConnectionType.OpenSSH)
      {
        this.recorder.SetFileName(this.fileName);
        this.recorder.SetFrameSize((uint)this.Width, (uint)this.Height);
        this.recorder.SetFrameRate(this.frameRate);
      }

      // The recording path is resolved for every connection type, including those whose recorder
      // was not configured above, from the directory part of the file name.
      SessionRecordingManager.ResolveSessionRecordingPath(EngineCurrencyManager.DataSource, connection, logID, Path.GetDirectoryName(this.fileName));
      result.CanStartRecording = true;
      return result;
    }

    public void UpdateRecordingTime()
    {
        this.recordingTime++;
    }

    /// <summary>
    /// Returns the SHA-512 digest of the whole file; File.OpenRead throws if the file does not
    /// exist.
    /// </summary>
    private static byte[] ComputeHash(string filename)
    {
      using (var sha256 = new SHA512CryptoServiceProvider())
      using (var fs = File.OpenRead(filename))
        return sha256.ComputeHash(fs);
    }

    /// <summary>
    /// Registers the recording with the session recording manager; EndRecording always passes 0 as
    /// the start time.
    /// </summary>
    private static void WriteRecordingInfo(string connectionId, string logID, string repoId, int startTime, int duration, string filename, string host, int connectionType, SessionRecordingType recordingType)
    {
      SessionRecordingManager.CreateRecordingInfo(connectionId, repoId, logID, recordingType, filename, startTime, duration, ComputeHash(filename), host, connectionType);
    }
  }
}
