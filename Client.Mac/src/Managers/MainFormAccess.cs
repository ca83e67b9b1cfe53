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

		/// <summary>
		/// What the entry commands ask of the macOS main window after a change: its toolbar and
		/// status states (the offline icon among them), its entry view, and its messages, shown
		/// as alerts, with debug lines going to the profiler's log.
		/// </summary>
		extension(IMainFormMac form)
		{
			public void RefreshOfflineToolBarIcon() => form.SetControlStates();

			public void Refresh() => form.RefreshView();

			public void RefreshGroupNodeConnections(string groupPath) => form.RefreshView();

			public void ShowInformationBar(string message) => Kernel.UIService.ShowMessage(message);

			public void ShowInfoMessage(string message) => Kernel.UIService.ShowMessage(message);

			public void LogDebugMessage(string message) => Kernel.ProfileService.LogDebug(message, ProfilerLevel.Debug);
		}
	}
}
