using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// The main window, as the core's managers are asked for it by the menu commands: the window
	/// they act on and the connection source they refresh. On macOS the application has one main
	/// window, which GlobalManager holds; the core cannot name its type, so these are static
	/// extension members.
	/// </summary>
	internal static class MainFormAccess
	{
		extension(ApplicationManager)
		{
			public static IMainFormMac ActiveWindow => GlobalManager.MainForm;

			public static IMainFormMac MainForm => GlobalManager.MainForm;
		}

		extension(ConnectionManager)
		{
			public static IMainFormMac ConnectionSource => GlobalManager.MainForm;

			public static IConnectionSourceMac CurrentSource => GlobalManager.MainForm;
		}

		/// <summary>
		/// The connection source the form shows. The macOS main form forwards its own connection
		/// source members to that source, so the form itself stands for it.
		/// </summary>
		extension(IMainForm form)
		{
			public IConnectionSourceMac CurrentSource => form as IConnectionSourceMac;
		}
	}
}
