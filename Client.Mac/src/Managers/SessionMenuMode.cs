namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// Where a session menu is shown. SessionMenuManager builds the item groups that fit its mode
	/// (ImportExport gets only the import and export menus).
	/// </summary>
	public enum SessionMenuMode
	{
		Default,
		Normal,
		Full,
		Edit,
		EditSession,
		ImportExport,
		SessionList,
		Connection,
		DataGrid,
		Source,
		TwoPanel,
		Portable,
		ExtensionMenu,
		AdvancedSearch,
		MultiVaultSearch
	}
}
