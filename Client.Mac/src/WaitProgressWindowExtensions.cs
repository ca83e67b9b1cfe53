using AppKit;
using Core;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The wait window's members as the macOS commands use them, over IWaitProgressWindow's
	/// SetMessage/SetProgress and the window of the controller that implements it.
	/// </summary>
	public static class WaitProgressWindowExtensions
	{
		extension(IWaitProgressWindow waitProgress)
		{
			/// <summary>
			/// The wait window itself (null when no window shows the progress).
			/// </summary>
			public NSWindow Window => (waitProgress as NSWindowController)?.Window;

			/// <summary>
			/// True once the user has closed the wait window.
			/// </summary>
			public bool Cancel => waitProgress.Window is { IsVisible: false };

			public string Message
			{
				set => waitProgress.SetMessage(value);
			}

			public void UpdateProgress(int progress, string message)
			{
				waitProgress.SetProgress(progress);
				waitProgress.SetMessage(message);
			}
		}
	}
}
