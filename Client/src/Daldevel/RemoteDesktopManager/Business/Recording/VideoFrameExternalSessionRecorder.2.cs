/*
 * Streams a live session's frames to a remote recording server. StartRecording configures the
 * streamer and connects, either to a given URL or to the configured server with a token and
 * metadata, and the connected streamer then fixes one of two modes. In raw mode each frame is
 * encoded locally into an MKV byte stream with a timestamp advanced by a fixed step, and the
 * produced bytes are sent at once. Otherwise frames go out as timestamped pixel payloads and a
 * timer sends keep-alives. All streamer work is serialized on streamLock, and a failed send stops
 * recording and, in On or Reminder mode, closes the session.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using Client;
using Client.Interfaces;
using Client.Utils;
using Daldevel.Cadeau;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gdk;
using Console = System.Console;

namespace Daldevel.RemoteDesktopManager.Business.Recording;

public class VideoFrameExternalSessionRecorder : ISessionRecorder
{
	private readonly string connectionID;
	private readonly string connectionLogID;
	private readonly int connectionType;
	private readonly uint captureFrameRate;
	private readonly uint playbackFrameRate;
	private readonly string host;
	
	private readonly Timer keepAliveTimer;
	private readonly string repoId;
	private readonly string serverAddress;
	private readonly ushort serverPort;
	/// <summary>
	/// Milliseconds for the next raw frame. It starts at 0 and grows by captureInterval per frame,
	/// regardless of wall-clock time.
	/// </summary>
	private ulong captureTime = 0;
	/// <summary>
	/// Per-frame step from integer division. At 30 fps it is 1000/30 = 33, so 30 frames advance 990
	/// ms, not 1000.
	/// </summary>
	private ulong captureInterval = 0;
	private DucStreamer streamer;
	private XmfRecorder recorder;
	private XmfMkvStream mkvStream;
	private readonly object streamLock = new object();

	public VideoFrameExternalSessionRecorder(RecorderTimer timer, string serverAddress, ushort serverPort, int width, int height, uint captureFrameRate, uint playbackFrameRate, string connectionId, string connectionLogId, string repoId, string host, int connectionType)
	{
		Timer = timer;
		this.serverAddress = serverAddress;
		this.serverPort = serverPort;
		Width = width;
		Height = height;
		this.captureFrameRate = captureFrameRate;
		this.playbackFrameRate = playbackFrameRate;
		connectionID = connectionId;
		connectionLogID = connectionLogId;
		this.repoId = repoId;
		this.host = host;
		this.connectionType = connectionType;
		// Fires every 5 seconds. The handler stops the timer and restarts it only while connected,
		// so a disconnect ends the cycle.
		keepAliveTimer = new Timer(5000.0);
		keepAliveTimer.Elapsed += KeepAliveTimer_Elapsed;
		streamer = new DucStreamer();
		// A certificate that fails validation falls back to a user prompt, and an exception from
		// the prompt leaves it rejected.
		streamer.OnValidateCertificate += (cert, chain, policies) =>
		{
			var isValid = ApplicationManager.ValidateCertificate(cert, chain, false);
			
			using var cert2 = new X509Certificate2(cert);
			if (!isValid)
			{
				try
				{
					isValid = ApplicationManager.ShowCertificatePrompt(cert2, chain);
				}
				catch
				{
				}
			}

			return isValid;
		};
	}

	public int Height { get; private set; }

	public bool IsExternalRecording { get { return true; } }

	public RecorderTimer Timer { get; private set; }

	public int Width { get; private set; }

	public void EndRecording()
    {
		lock (streamLock)
        {
			// Raw mode stamps one more time step, uninitializes the encoder, and sends whatever
			// remains in the MKV buffer before disconnecting.
			if (streamer.IsRawData)
			{
				recorder.SetCurrentTime(captureTime);
				captureTime += captureInterval;
				recorder.Uninit();
				FlushRawOutputData();
			}
			else
			{
				// Payload mode only has the keep-alive timer to tear down. Unhooking and disposing
				// it stops further keep-alives.
				keepAliveTimer.Stop();
				keepAliveTimer.Elapsed -= KeepAliveTimer_Elapsed;
				keepAliveTimer.Dispose();
			}

			streamer.Disconnect();
		}
    }

	/// <summary>
	/// Drains the whole MKV buffer in one read and sends it. Returns false in payload mode or when
	/// the send fails, and true when nothing was buffered, so an empty buffer never counts as a
	/// lost connection.
	/// </summary>
	public bool FlushRawOutputData()
	{
		var status = true;

		if (!streamer.IsRawData)
			return false;

		var dataSize = (int)mkvStream.bb.GetUsedSize();
		if (dataSize > 0)
		{
			var data = new byte[dataSize];
			if (mkvStream.Read(data, 0, dataSize) > 0)
			{
				status = streamer.SendRawData(data, 0, data.Length);
			}
		}

		return status;
	}

	public void RecordData(object data)
	{
		lock (streamLock)
        {
			// Frames that arrive while disconnected are disposed and dropped, so their pixel
			// memory is released.
			if (!streamer.Connected)
			{
				(data as Pixbuf)?.Dispose();
				return;
			}

			if (!(data is Pixbuf img))
				return;

			var status = false;

			// The swap is done in place before either path, so both the encoder and the payload
			// get the swapped byte order.
			PixbufUtils.SwitchRedAndBlue(ref img);

			if (streamer.IsRawData)
			{
				uint width = (uint)img.Width;
				uint height = (uint)img.Height;
				// The encoder is told 4 bytes per pixel and rows of exactly width*4 bytes; a width
				// of 1920 gives 7680.
				uint stride = width * 4;
				IntPtr pData = img.Pixels;
				recorder.SetCurrentTime(captureTime);
				recorder.UpdateFrame(pData, 0, 0, width, height, stride);
				recorder.Timeout();
				captureTime += captureInterval;
				status = FlushRawOutputData();
			}
			else
			{
				status = streamer.SendPayload(DateTime.Now, img.Pixels, (int)img.ByteLength);
			}

			// If we couldn't / didn't send the data successfully, that means the connection
			// to the remote end was broken. The session recording is server-side, so it cannot
			// continue without the stream that the user already previewed him. The only
			// recovery that make sense is to interrupt the underlying session.
			if (!status)
			{
				// The connection is looked up by id to reach its embedded view. Without a
				// recording view, nothing is stopped and only the frame is disposed.
				var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(this.connectionID);
				var embeddedView = EmbeddedViewManager.GetEmbeddedView(connection);

				// The recorder should be started only when an embedded session is available
				// (not in the case of an external connector, where it's also possible to
				// perform a session recording), so the following case should not happen that often
				if (embeddedView is IRecordingView recordingView)
				{
					RecorderManager.StopRecording(recordingView);
					var recordingMode = ((ConnectionResult)embeddedView.ConnectionResult).SessionRecordingMode;
					if (recordingMode == SessionRecordingMode.On || recordingMode == SessionRecordingMode.Reminder)
					{
						// Closing the connection here is necessary to also end server-side
						// session recording
						OpenedConnectionManager.Close(connectionID.ToGuid());
					}

					LogManager.LogRemoteRecordingInterrupted(connection);
					UIManager.ShowErrorMessage(Properties.MsgResources.ConnectionToTheRecordingServerLost);
				}
			}

			// Reached on every path past the type check, including after a failed send.
			img.Dispose();
		}
    }

	public StartRecordingResult StartRecording(string recordingUrl)
	{
		var result = new StartRecordingResult();

		// Offline mode refuses to start before any streamer setting is touched.
		if (OfflineManager.IsOffline)
		{
			result.ErrorMessage = Properties.MsgResources.UnableToStartRecordingWhileInOfflineMode;
			result.CanStartRecording = false;
			return result;
		}

		var width = (uint)Width;
		var height = (uint)Height;
		streamer.FileType = "webm";
		streamer.FrameWidth = width;
		streamer.FrameHeight = height;
		streamer.FrameRate = playbackFrameRate;

		string connectionUrl;
		if (!string.IsNullOrEmpty(recordingUrl))
		{
			// Only "&fileType=webm" is appended, so the recording URL must already contain a query
			// part.
			connectionUrl = $"{recordingUrl}&fileType={streamer.FileType}";
		}
		else
		{
			// Without a URL, the server address and port form a TLS endpoint, and the token and
			// identifying metadata are set on the streamer.
			connectionUrl = $"tls://{serverAddress}:{serverPort}";
			var accessToken = ConnectionManager.DataSourceSettings.RecordingServerAuthenticationToken;
			streamer.AuthToken = accessToken;
			streamer.TargetHost = host;
			streamer.streamType = DucStreamType.Xrdp;
			streamer.metadata.Add("ConnectionID", connectionID);
			streamer.metadata.Add("RepositoryID", repoId);
			streamer.metadata.Add("ConnectionLogID", connectionLogID);
			streamer.metadata.Add("ConnectionType", connectionType.ToString());
		}

		if (!streamer.ConnectUrl(connectionUrl))
		{
			result.ErrorMessage = Properties.MsgResources.UnableToConnectToTheRecordingServer;
			result.CanStartRecording = false;

			return result;
		}

		// Timing restarts at zero on each successful start, and the step comes from the playback
		// rate.
		captureTime = 0;
		captureInterval = (uint)(1000 / playbackFrameRate);
		// IsRawData is read only after ConnectUrl, so the connection decides the mode. The encoder
		// writes into the MKV stream's buffer through its handle.
		if (streamer.IsRawData)
		{
			mkvStream = new XmfMkvStream();
			recorder = new XmfRecorder();
			recorder.SetBipBuffer(mkvStream.bb.Handle);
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
		// Do nothing
	}

	private void KeepAliveTimer_Elapsed(object sender, ElapsedEventArgs e)
	{
		// The sender is keepAliveTimer. It is stopped before taking the lock, so ticks don't pile
		// up behind a slow send. A send error is only written to the console, and the timer still
		// restarts while the streamer reports connected.
		var timer = (Timer)sender;

		timer.Stop();

		lock (streamLock)
		{
			if (streamer.Connected)
			{
				try
				{
					streamer.SendKeepAlive();
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.Message);
				}

				timer.Start();
			}
		}
	}
}
