/*
 * Streams an SSH terminal session recording to a recording server through a native Streamer
 * context held in rustContext. StartRecording creates the context, connects, sends client info and
 * checks the status. It then sends four metadata items, stopping at the first failure.
 * EndRecording pulls the recorded data from the terminal view, records it if any, then disconnects
 * and frees the context under _lock. This recorder has no timer, and UpdateRecordingTime does
 * nothing.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Recording;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using ObjCRuntime;
using System;
using System.Threading;

namespace Daldevel.RemoteDesktopManager
{
	public partial class TerminalPlaybackExternalSessionRecorder : ISessionRecorder
    {
		const int inputType = 149;

		private readonly string connectionId;
		private readonly string connectionLogId;
		private readonly string host;
		/// <summary>
		/// Native streamer handle. IntPtr.Zero means no context; EndRecording resets it to that
		/// value.
		/// </summary>
		private IntPtr rustContext;
		private readonly ushort serverPort;
		private readonly string serverUri;
		private readonly string repoId;

		private int height;
		private int width;
		private readonly object _lock = new Object();

		private readonly uint frameRate;

		private EmbeddedSshTerminalViewController sshView;
		private readonly int connectionType;

		
		public int Height { get => height; private set => height = value; }
		public bool IsExternalRecording => true;
		public EmbeddedSshTerminalViewController SSHView { get => sshView; private set => sshView = value; }
		public RecorderTimer Timer => null;
		public int Width { get => width; private set => width = value; }


		public TerminalPlaybackExternalSessionRecorder(
			BaseEmbeddedViewController sshView, 
			string serverAddress, 
			ushort serverPort, 
			int width, 
			int height,
			uint frameRate,
			string connectionId,
			string connectionLogId,
			string repoId,
			string host,
			int connectionType)
        {

            this.serverUri = serverAddress;
			this.serverPort = serverPort;
			this.Width = width;
			this.Height = height;
			this.frameRate = frameRate;

			this.connectionId = connectionId;
			this.connectionLogId = connectionLogId;
			this.repoId = repoId;
			this.host = host;
			this.connectionType = connectionType;

			// The "as" cast yields null for any other view type. EndRecording then throws when
			// reading the data, and that exception is caught and logged.
			this.SSHView = sshView as EmbeddedSshTerminalViewController;
        }

		~TerminalPlaybackExternalSessionRecorder()
		{
			SSHView = null;
		}

		/// <summary>
		/// Any failure while collecting or recording the data is only logged, so the disconnect and
		/// free below still run.
		/// </summary>
		public void EndRecording()
		{
			lock (_lock)
			{
				try
				{
					var recordData = SSHView.GetTerminalRecordData();
					

					if(recordData != null && recordData.Length > 0)
						RecordData(recordData);
				}
				catch (Exception ex)
				{
					var result = LogManager.LogDebug(ex);
				}
				
				// The field is cleared before the native calls, so the handle stays in a local and
				// the field no longer refers to a context being freed.
				var savedRustContext = rustContext;
				rustContext = IntPtr.Zero;

				Streamer.Disconnect(savedRustContext);
				Streamer.ContextFree(savedRustContext);
			}
		}

        /// <summary>
        /// Each step must succeed in this order: offline check, context creation, connect, client
        /// info, status, then metadata for id, repository, log id and connection type. Only the
        /// offline and connect failures set an ErrorMessage; the others just report
        /// CanStartRecording false.
        /// </summary>
        public StartRecordingResult StartRecording()
        {
			var startRecordingResult = new StartRecordingResult();
			
			if (OfflineManager.IsOffline)
			{
				startRecordingResult.ErrorMessage = MsgResources.UnableToStartRecordingWhileInOfflineMode;
				startRecordingResult.CanStartRecording = false;
				return startRecordingResult;
			}

			rustContext = Streamer.ContextNew();
			if (rustContext == IntPtr.Zero)
			{
				startRecordingResult.CanStartRecording = false;
				return startRecordingResult;
			}

			if (Streamer.Connect(rustContext, serverUri, serverPort) < 0)
			{
				startRecordingResult.ErrorMessage = MsgResources.UnableToConnectToTheRecordingServer;
				startRecordingResult.CanStartRecording = false;
				return startRecordingResult;
			}

			if (Streamer.SendClientInfo(rustContext, host, inputType, ConnectionManager.DataSourceSettings.RecordingServerAuthenticationToken) < 0)
			{
				startRecordingResult.CanStartRecording = false;
				return startRecordingResult;
			}

			// After the client info is sent, the server status must be exactly 1 to go on; any
			// other value stops the start.
			if (Streamer.GetStatus(rustContext) != 1)
			{
				startRecordingResult.CanStartRecording = false;
				return startRecordingResult;
			}

			if (Streamer.SendMetadata(rustContext, KnownMetadataNames.metadata_idMetadataName, connectionId) < 0)
			{
				startRecordingResult.CanStartRecording = false;
				return startRecordingResult;
			}

			if (Streamer.SendMetadata(rustContext, KnownMetadataNames.metadata_repoIdMetadataName, repoId) < 0)
			{
				startRecordingResult.CanStartRecording = false;
				return startRecordingResult;
			}

			if (Streamer.SendMetadata(rustContext, KnownMetadataNames.metadata_logIdMetadataName, connectionLogId) < 0)
			{
				startRecordingResult.CanStartRecording = false;
				return startRecordingResult;
			}

			// The connection type is sent as its decimal integer text, for example 5 becomes "5".
			if (Streamer.SendMetadata(rustContext, KnownMetadataNames.metadata_connectionTypeMetadataName, connectionType.ToString()) < 0)
			{
				startRecordingResult.CanStartRecording = false;
				return startRecordingResult;
			}

			startRecordingResult.CanStartRecording = true;

			return startRecordingResult;
		}

        public void UpdateRecordingTime()
        {
        }
    }
}
