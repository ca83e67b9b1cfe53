using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	public static partial class DialogHelper
	{
		/// <summary>
		/// Opens the debug window (DebugWindow XIB) that the developer menu and showDebugWindow: name.
		/// </summary>
		public static void ShowVisualDebugger()
		{
			new DebugWindowController().ShowWindow(NSApplication.SharedApplication);
		}
	}
}
