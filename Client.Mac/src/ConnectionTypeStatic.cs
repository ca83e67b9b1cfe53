namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The nibs of the data entry settings pages, by entry kind (the other copies of these pages name the same nibs).
	/// </summary>
	public static class ConnectionTypeStatic
	{
		public const string DataEntrySecureNote = "SecureNoteDataEntrySettingsViewController";
		public const string DataEntrySoftware = "SoftwareDataEntrySettings";
		public const string Travel = "TravelDataEntrySettingsViewControllerView";
		public const string Wallet = "WalletDataEntrySettingsViewController";
	}
}
