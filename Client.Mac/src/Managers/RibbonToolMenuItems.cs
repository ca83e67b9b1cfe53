namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// The items of the ribbon's tools menu. Fullname() gives the name each menu item is registered
	/// and found under.
	/// </summary>
	public enum RibbonToolMenuItems
	{
		ToolsGroup,
		InventoryReport,
		TerminalSessions,
		ServerHomePage,
		ServerRemoteManagement,
		PingConnection,
		ContinuousPingConnection,
		TraceRouteConnection,
		WakeOnLan,
		ExpandAll,
		CollapseAll,
		VPN,
		OpenNoVPN,
		VPNOpen,
		VPNClose,
		View,
		RemoteTools,
		WebManagement,
		ConsoleManagement,
		Details,
		TerminalServer,
		Todo,
		HyperVServer,
		RemoteEvent,
		RemoteProcess,
		RemoteTask,
		RemoteRegistry,
		RemotePrinters,
		RemoteProgram,
		RemoteService,
		RemoteShare,
		XenServer,
		VMwareHostSystem,
		PasswordHistory,
		ConnectionHistory,
		Information,
		Attachments,
		SessionLog
	}

	public static class RibbonToolMenuItemsExtensions
	{
		/// <summary>
		/// The item's name qualified by its menu, e.g. "RibbonToolMenuItems.ToolsGroup", so it cannot
		/// clash with the name of an item of another menu.
		/// </summary>
		public static string Fullname(this RibbonToolMenuItems item)
		{
			return nameof(RibbonToolMenuItems) + "." + item;
		}
	}
}
