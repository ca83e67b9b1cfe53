namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The informational message box under the name the change-password dialog and the connectors call it by:
	/// GlobalManager's alert, shown over the key window's controller.
	/// </summary>
	internal static class MsgBox
	{
		public static void ShowForController(string message) => GlobalManager.ShowMessage(message);

		public static void ShowMessage(string message) => GlobalManager.ShowMessage(message);
	}
}
