using Client;
using Daldevel.RemoteDesktopManager.Business.Recording;
using System;

namespace Daldevel.RemoteDesktopManager
{
	public partial class TerminalPlaybackExternalSessionRecorder
	{
		/// <summary>
		/// The recording server's form of the start: the server is the one given at construction.
		/// </summary>
		public StartRecordingResult StartRecording(string recordingUrl)
		{
			return StartRecording();
		}

		/// <summary>
		/// Sends the terminal's output (bytes) to the recording server; anything else, or data after
		/// EndRecording, is ignored.
		/// </summary>
		public void RecordData(object data)
		{
			if (!(data is byte[] bytes) || bytes.Length == 0)
			{
				return;
			}

			lock (_lock)
			{
				if (rustContext != IntPtr.Zero)
				{
					Streamer.SendPayload(rustContext, (uint)Environment.TickCount, bytes, bytes.Length);
				}
			}
		}
	}
}
