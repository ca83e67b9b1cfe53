/*
 * Recording controller contracts: one starts a capture to a file and returns terminal recording
 * bytes, the other derives thumbnail info and recording size from recorder dimensions.
 */
using CoreGraphics;
using Daldevel.RemoteDesktopManager;

namespace Client
{
	public interface ITrpRecordingViewController : IRecordingViewController
	{
		bool StartCapture(string filename, SessionRecordingTarget sessionRecordingTarget);

		byte[] GetTerminalRecordData();
	}

	public interface IWebMRecordingViewController : IRecordingViewController
	{
		ThumbnailInfo GetThumbnailInfo(int recorderWidth, int recorderHeight);

		CGSize RecordingSize(CGSize recorderSize);
	}
}
