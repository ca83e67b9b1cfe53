namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The names of the nibs that several settings controllers share.
	/// </summary>
	public static class ViewControllerConstants
	{
		public const string CredentialSettings = "CredentialSettings";

		public const string GeneralSettings = "GeneralSettings";
	}
}
