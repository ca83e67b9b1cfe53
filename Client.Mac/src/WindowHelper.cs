using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Messages shown over the dialog being filled in (the key window), as a sheet of that window.
	/// </summary>
	internal static class WindowHelper
	{
		public static void DisplayDialogMessage(string message)
		{
			DialogHelper.ShowMessage(NSApplication.SharedApplication.KeyWindow, message);
		}
	}
}
