using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// The main window as the tray icon reaches it. GlobalManager holds the main form and brings its
	/// window forward; this class hands those on.
	/// </summary>
	internal static class MainWindowManager
	{
		public static IMainFormMac MainForm => GlobalManager.MainForm;

		/// <summary>
		/// Activates the application and brings the main window forward, de-miniaturised, and zoomed
		/// when asked.
		/// </summary>
		public static bool DisplayMainWindow(IMainForm owner, bool zoom)
		{
			return GlobalManager.BringNSWindowToFrontEx(owner, zoom);
		}
	}
}
