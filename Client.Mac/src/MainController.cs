using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The main window under the name the entry list reads it by: the window GlobalManager holds, and the
	/// message of a refused change.
	/// </summary>
	internal static class MainController
	{
		public static IMainFormMac Instance => GlobalManager.MainForm;

		public static void ShowMessage(CanSaveResult result) => Kernel.UIService.ShowAccessDenied(result);
	}
}
