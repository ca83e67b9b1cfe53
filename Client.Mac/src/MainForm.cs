using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The main window as MainForm.Instance names it: the one GlobalManager holds.
	/// </summary>
	public static class MainForm
	{
		public static IMainFormMac Instance => GlobalManager.MainForm;

		public static Managers.MainMenuManager MainMenuManager => GlobalManager.MainMenuManager;
	}
}
