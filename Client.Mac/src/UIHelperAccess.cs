using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// What the views ask UIHelper for beyond its own members: the connection source the main
	/// window shows (the main form, as ConnectionManager.ConnectionSource), and an information alert.
	/// </summary>
	internal static class UIHelperAccess
	{
		extension(Client.UIHelper)
		{
			public static IMainFormMac ConnectionSource => GlobalManager.MainForm;

			public static void ShowInformationMessage(string message) => DialogHelper.ShowMessage(message);
		}
	}
}
