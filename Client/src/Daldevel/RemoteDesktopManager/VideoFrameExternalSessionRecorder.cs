/*
 * Streams a session recording to an external recording server through the native Streamer API.
 * StartRecording runs a chain of steps: create a context, connect, send client info with the data
 * source's authentication token, check the server status, then send session metadata. The first
 * step that fails ends the attempt with CanStartRecording false. EndRecording disconnects and
 * frees the context under a lock. The context handle is the state the two calls share, so
 * StartRecording must run before EndRecording releases what it created.
 */
using System;
using CoreGraphics;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Recording;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using CoreFoundation;
using CoreVideo;

namespace Daldevel.RemoteDesktopManager
{
	public class VideoFrameExternalSessionRecorder : ISessionRecorder
    {
        /// <summary>
        /// Passed to SendClientInfo as the client version argument.
        /// </summary>
        const int RECORDING_SERVER_VERSION = 147;

        private readonly string _connectionId;
        private readonly string _connectionLogId;
        private readonly int _connectionType;
        private readonly uint _frameRate;
        private readonly string _host;
        private readonly string _repoId;
        private readonly string _serverAdress;
        private readonly ushort _serverPort;
        private readonly object patternLock = new object();
        /// <summary>
        /// Native streamer context handle; IntPtr.Zero means none is held.
        /// </summary>
        private nint _context;
        private int _height;
        private RecorderTimer _timer;
        private int _width;

        public int Height { get { return this._height; } private set { this._height = value; } }
        public bool IsExternalRecording => true;

        public RecorderTimer Timer { get { return this._timer; } private set { this._timer = value; } }

        public int Width { get { return this._width; } private set { this._width = value; } }

        public VideoFrameExternalSessionRecorder(RecorderTimer timer, string serverAdress, ushort serverPort,
            int width, int height, uint frameRate, string connectionId,
            string connectionLogId, string repoId, string host, int connectionType)
        {
            this.Timer = timer;
            this._serverAdress = serverAdress;
            this._serverPort = serverPort;
            this.Width = width;
            this.Height = height;
            this._frameRate = frameRate;
            this._connectionId = connectionId;
            this._connectionLogId = connectionLogId;
            this._repoId = repoId;
            this._host = host;
            this._connectionType = connectionType;
        }
        
        public void EndRecording()
        {
            lock (this.patternLock)
            {               
				// The handle is read and cleared inside the lock. A concurrent second EndRecording
				// therefore sees Zero instead of freeing the same live context again.
				var context = this._context;
				this._context = System.IntPtr.Zero;               

                Streamer.Disconnect(context);
                Streamer.ContextFree(context);
                
            }
        }

		public StartRecordingResult StartRecording()
		{
			StartRecordingResult result = new StartRecordingResult();

			// Offline mode is rejected before any native resource is allocated.
			if (OfflineManager.IsOffline)
			{
				result.ErrorMessage = MsgResources.UnableToStartRecordingWhileInOfflineMode;
				result.CanStartRecording = false;

				return result;
			}

			this._context = Streamer.ContextNew();
			// This failure returns without an ErrorMessage, as do the client-info, status and
			// metadata failures below. Only the offline and connect failures set one.
			if (this._context == System.IntPtr.Zero)
			{
				result.CanStartRecording = false;
				return result;
			}

			if (Streamer.Connect(this._context, this._serverAdress, this._serverPort) < 0)
			{
				result.ErrorMessage = MsgResources.UnableToConnectToTheRecordingServer;
				result.CanStartRecording = false;
				return result;
			}

			// For Connect, SendClientInfo and SendMetadata, a negative return value means failure.
			// The client info carries the host, the version constant and the recording-server
			// token.
			if (Streamer.SendClientInfo(this._context, this._host, RECORDING_SERVER_VERSION, ConnectionManager.DataSourceSettings.RecordingServerAuthenticationToken) < 0)
			{
				result.CanStartRecording = false;
				return result;
			}
            
            // GetStatus is compared to exactly 1. Any other value, positive or not, stops the
            // start.
            if (Streamer.GetStatus(this._context) != 1)
            {
                result.CanStartRecording = false;
				return result;
            }

			// Metadata is sent as string key/value pairs in a fixed order, with numbers converted
			// by ToString. For example, a width of 1280 is sent as "1280".
			if (Streamer.SendMetadata(this._context, "SessionId", this._connectionId) < 0)
			{
				result.CanStartRecording = false;
				return result;
			}
			if (Streamer.SendMetadata(this._context, "RepoId", this._repoId) < 0)
			{
				result.CanStartRecording = false;
				return result;
			}
			if (Streamer.SendMetadata(this._context, "ConnectionId", this._connectionLogId) < 0)
			{
				result.CanStartRecording = false;
				return result;
			}
			if (Streamer.SendMetadata(this._context, "ConnectionType", this._connectionType.ToString()) < 0)
			{
				result.CanStartRecording = false;
				return result;
			}
			if (Streamer.SendMetadata(this._context, "Width", this.Width.ToString()) < 0)
			{
				result.CanStartRecording = false;
				return result;
			}
			if (Streamer.SendMetadata(this._context, "Height", this.Height.ToString()) < 0)
			{
				result.CanStartRecording = false;
				return result;
			}
			if (Streamer.SendMetadata(this._context, "FrameRate", this._frameRate.ToString()) < 0)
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

        //Note this does NOT dispose the implicit contexts created
        CGBitmapContext EnsurecGBitmapContextSize(CGBitmapContext imb)
        {
            // Frames are placed on a fixed 1024x768 canvas, and a smaller image is centred. For
            // example, an 800x600 image gives x = (1024-800)/2 = 112 and y = (768-600)/2 = 84.
            int bmp_height = 768;
            int bmp_width = 1024;
            int x = 0;
            int y = 0;

            // A dimension at or above the canvas size keeps offset 0. The image is then drawn from
            // the origin, and whatever extends past 1024x768 falls outside the bitmap.
            if(imb.Width < bmp_width)
                x = (int)((bmp_width - imb.Width) / 2);

            if(imb.Height < bmp_height)
                y = (int)((bmp_height - imb.Height) / 2);

            var rectangle = new CGRect(x, y, imb.Width, imb.Height);
            CGBitmapContext bmp;
            using(CGColorSpace space = CGColorSpace.CreateDeviceRGB())
            {                
                // Each pixel is 32 bits, with the alpha byte skipped, in little-endian order, so
                // each row is 1024 * 4 = 4096 bytes. Passing IntPtr.Zero lets Core Graphics
                // allocate the pixel buffer.
                bmp = new CGBitmapContext(
                    data: System.IntPtr.Zero, width: bmp_width, height: bmp_height, bitsPerComponent: 8, bytesPerRow: bmp_width * 4, space: space, 
                    bitmapFlags: CGBitmapFlags.NoneSkipFirst | CGBitmapFlags.ByteOrder32Little);
            }

            // The source pixels are drawn without scaling, because the rectangle keeps the
            // source's own width and height.
            CGImage img = imb.ToImage();           
            bmp.DrawImage(rectangle, img);

            return bmp;
        }
		
	}
}
