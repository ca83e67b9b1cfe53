using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// The control that holds the entry selection, as the entry commands reach it: on macOS the
	/// main window, which GlobalManager holds.
	/// </summary>
	internal static class ControlWithSelectionManager
	{
		public static IMainFormMac MainForm => GlobalManager.MainForm;
	}
}
