using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The message boxes under the name several macOS screens and services call them by: each hands on
	/// to GlobalManager's alert of the same kind.
	/// </summary>
	internal static class MessageHelper
	{
		public static void Show(string message) => GlobalManager.ShowMessage(message);

		public static bool ShowError(string errorMessage, string informativeText = null, NSWindow owner = null) => GlobalManager.ShowError(errorMessage, informativeText, owner);

		public static void ShowMessage(string message) => GlobalManager.ShowMessage(message);
	}
}
