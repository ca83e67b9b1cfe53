namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The names of the interface files (nibs) the multi-vault search loads its views from.
	/// </summary>
	public static class W
	{
		public const string MultiVaultAdvancedSearchView = nameof(MultiVaultAdvancedSearchView);

		public const string MultiVaultSearchItemComboEnumView = nameof(MultiVaultSearchItemComboEnumView);

		public const string MultiVaultSearchItemDateTimeView = nameof(MultiVaultSearchItemDateTimeView);
	}
}
