namespace Daldevel.RemoteDesktopManager.Services
{
	/// <summary>
	/// The selection results the pickers return (the PAM and PasswordSafe ones as 021's copy of UIService writes them).
	/// </summary>
	public partial class UIService
	{
		private class SelectPasswordSafeEntryResult : Core.ISelectPasswordSafeEntryResult
		{
			public bool Canceled { get; set; }
			public Business.CredentialDynamicParameterBrowseResult CredentialDynamicParameter { get; set; }
			public string Password { get; set; }
			public string Username { get; set; }
		}

		private class SelectPamEntryResult : Core.ISelectPamEntry
		{
			public bool Canceled { get; set; }
			public string EntryID { get; set; }
			public string EntryName { get; set; }
			public string RepositoryID { get; set; }
		}

		private class SelectRoboFormPasswordEntryResult : Core.ISelectRoboFormPasswordEntryResult
		{
			public bool Canceled { get; set; }
			public string Result { get; set; }
			public bool Remember { get; set; }
		}
	}
}
