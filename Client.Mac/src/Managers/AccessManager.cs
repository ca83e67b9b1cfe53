namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// What a command does when the data source's license has expired: it tells the user, and the caller
	/// stops. It answers false, as the license stays expired.
	/// </summary>
	internal static class AccessManager
	{
		public static bool CheckLicenseExpiring() => GlobalManager.ShowErrorTrialOrLicenseExpired();
	}
}
