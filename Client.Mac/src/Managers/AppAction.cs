namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// The tool actions a menu item stands for; the tools menu keeps it in the item's Tag.
	/// </summary>
	public enum AppAction
	{
		InventoryReport,
		TerminalSessions,
		ServerHomePage,
		ServerRemoteManagement,
		PingConnection,
		TraceRouteConnection,
		WakeOnLan
	}
}
