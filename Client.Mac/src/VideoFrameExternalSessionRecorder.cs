/*
 * Streams a session's frames to an external recording server through the native Streamer context.
 * StartRecording creates the context, connects, sends client info and metadata, and stops at the
 * first failing step. RecordData then redraws each bitmap frame onto a fixed 1024×768 canvas and
 * sends its pixels. EndRecording clears the shared context under the same lock that RecordData
 * holds, so no frame is sent while the context is being freed.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Daldevel.RemoteDesktopManager.Business.Recording;

namespace Daldevel.RemoteDesktopManager
{
    public class VideoFrameExternalSessionRecorder : ISessionRecorder
    {
		private readonly string connectionId;
		private readonly string connectionLogId;
		private readonly int connectionType;
		private readonly uint frameRate;
		/// <summary>
		/// Guards the context handle between RecordData and EndRecording.
		/// </summary>
		private readonly object lockRendering = new object();
		private readonly string repoId;
		private readonly string serverAddress;
		private readonly ushort serverPort;
		private readonly string updater;

		private const int Version = 147;

		/// <summary>
		/// Native Streamer handle. IntPtr.Zero means there is no context: none was started,
		/// creation failed, or EndRecording has run.
		/// </summary>
		private IntPtr context;

		/// <summary>
		/// Stores settings only. Nothing connects until StartRecording, and host is kept as the
		/// name sent with the client info.
		/// </summary>
		public VideoFrameExternalSessionRecorder(RecorderTimer timer, string serverAdress, ushort serverPort, int width, int height, uint frameRate, string connectionId, string connectionLogId, string repoId, string host, int connectionType)
        {
			Timer = timer;
			serverAddress = serverAdress;
			this.serverPort = serverPort;
			Width = width;
			Height = height;
			this.frameRate = frameRate;
			this.connectionId = connectionId;
			this.connectionLogId = connectionLogId;
			this.repoId = repoId;
			updater = host;
			this.connectionType = connectionType;
        }

        #region Properties

        public int Height { get; private set; }
		public bool IsExternalRecording => true;
		public RecorderTimer Timer { get; private set; }
		public int Width { get; private set; }

		#endregion Properties

		#region Methods

		public void EndRecording()
		{
			lock (lockRendering)
			{
				// The handle is copied and the field zeroed inside the lock. After that, any
				// RecordData call returns early instead of using a freed context.
				var handle = context;
				context = IntPtr.Zero;

				Streamer.Disconnect(handle);
				Streamer.ContextFree(handle);
			}
		}

		/// <summary>
		/// Each Streamer call below fails on a negative return, and GetStatus must equal 1. The
		/// first failure returns CanStartRecording false, and only offline mode or a failed connect
		/// adds an error message.
		/// </summary>
		public StartRecordingResult StartRecording()
		{
		    var result = new StartRecordingResult();
            
		    // Checked before any native context is created, so offline mode allocates nothing.
		    if (OfflineManager.IsOffline)
			{
				result.ErrorMessage = MsgResources.UnableToStartRecordingWhileInOfflineMode; 
				result.CanStartRecording = false;
                return result;
			}

			context = Streamer.ContextNew();

			if (context == IntPtr.Zero)
			{
				result.CanStartRecording = false;
                return result;
			}

			if (Streamer.Connect(context, serverAddress, serverPort) < 0)
			{
				result.ErrorMessage = MsgResources.UnableToConnectToTheRecordingServer;
				result.CanStartRecording = false;
                return result;
			}

			// Sends the host name, the Version constant and the data source's recording
			// authentication token.
			if (Streamer.SendClientInfo(context, updater, Version, ConnectionManager.DataSourceSettings.RecordingServerAuthenticationToken) < 0)
			{
				result.CanStartRecording = false;
                return result;
			}

			if (Streamer.GetStatus(context) != 1)
			{
				result.CanStartRecording = false;
                return result;
			}

			// Metadata is sent as string pairs in a fixed order: session, repository and log ids,
			// then connection type, window size and frame rate.
			if (Streamer.SendMetadata(context, "session", connectionId) < 0)
			{
				result.CanStartRecording = false;
                return result;
			}

			if (Streamer.SendMetadata(context, "sessionRepoId", repoId) < 0)
			{
				result.CanStartRecording = false;
                return result;
			}

			if (Streamer.SendMetadata(context, "sessionLogId", connectionLogId) < 0)
			{
				result.CanStartRecording = false;
                return result;
			}

			if (Streamer.SendMetadata(context, "sessionType", this.connectionType.ToString()) < 0)
			{
				result.CanStartRecording = false;
                return result;
			}

			if (Streamer.SendMetadata(context, "windowWidth", this.Width.ToString()) < 0)
			{
				result.CanStartRecording = false;
                return result;
			}

			if (Streamer.SendMetadata(context, "windowHeight", this.Height.ToString()) < 0)
			{
				result.CanStartRecording = false;
                return result;
			}

			if (Streamer.SendMetadata(context, "frameChangesPerSeconds", frameRate.ToString()) < 0)
			{
				result.CanStartRecording = false;
                return result;
			}

	        // Reached only when every step succeeded; the context stays open for RecordData.
	        result.CanStartRecording = true;
            return result;
        }

	    /// <summary>
	    /// Intentionally empty: time tracking is not done here for external recording.
	    /// </summary>
	    public void UpdateRecordingTime() { }

		/// <summary>
		/// The recording server's form of the start: the server is the one given at construction.
		/// </summary>
		public StartRecordingResult StartRecording(string recordingUrl)
		{
			// The URL is ignored; the address and port given at construction are used instead.
			return StartRecording();
		}

		/// <summary>
		/// Sends one frame (a bitmap context) to the recording server, centred on the fixed
		/// canvas; anything else, or a frame after EndRecording, is ignored.
		/// </summary>
		public void RecordData(object data)
		{
			// Only CGBitmapContext frames are sent; any other object, including null, is silently
			// dropped.
			if (!(data is CoreGraphics.CGBitmapContext frame))
			{
				return;
			}

			lock (lockRendering)
			{
				if (context == IntPtr.Zero)
				{
					return;
				}

				// The resized copy is disposed right after sending, and the caller's frame is left
				// untouched.
				using (var canvas = ChangeContextSize(frame))
				{
					// The timestamp is Environment.TickCount in milliseconds, cast to uint. The
					// payload length is BytesPerRow × Height, which is 4096 × 768 = 3,145,728
					// bytes for the fixed canvas.
					Streamer.SendPayload(context, (uint)Environment.TickCount, canvas.Data, (int)(canvas.BytesPerRow * canvas.Height));
				}
			}
		}

		/// <summary>
		/// Returns a new 1024×768 bitmap that the caller must dispose. A smaller frame is centred:
		/// an 800×600 frame gets left = (1024 − 800) / 2 = 112 and bottom = (768 − 600) / 2 = 84. A
		/// larger dimension gets offset 0, so a 1280-wide frame starts at x = 0 and its extra width
		/// falls outside the canvas.
		/// </summary>
		private CoreGraphics.CGBitmapContext ChangeContextSize(CoreGraphics.CGBitmapContext context)
		{
			const int newWidth = 1024;
			const int newHeight = 768;

			var left = 0;
			if (context.Width < newWidth)
			{
				left = (int)(newWidth - context.Width) / 2;
			}

			var bottom = 0;
			if (context.Height < newHeight)
			{
				bottom = (int)(newHeight - context.Height) / 2;
			}

			// Origin is at the bottom-left in Core Graphics, so bottom measures up from the lower
			// edge; the frame is drawn at its own size, not scaled.
			var rect = new CoreGraphics.CGRect(left, bottom, (float)context.Width, (float)context.Height);
			CoreGraphics.CGBitmapContext bitmap;
			using (var colorSpace = CoreGraphics.CGColorSpace.CreateDeviceRGB())
			{
				// 32-bit pixels, 8 bits per channel with the alpha byte skipped and little-endian
				// order, so each row is newWidth × 4 bytes.
				const CoreGraphics.CGBitmapFlags alpha = CoreGraphics.CGBitmapFlags.NoneSkipFirst |
														 CoreGraphics.CGBitmapFlags.ByteOrder32Little;

				bitmap = new CoreGraphics.CGBitmapContext(IntPtr.Zero,
														 newWidth,
														 newHeight,
														 8,
														 newWidth * 4,
														 colorSpace,
														 alpha);
        }
        
			// Snapshots the incoming frame as an image so it can be drawn into the new bitmap at
			// the computed rectangle.
			var image = context.ToImage();
			bitmap.DrawImage(rect, image);

			return bitmap;
		}

		#endregion Methods
	}
}
