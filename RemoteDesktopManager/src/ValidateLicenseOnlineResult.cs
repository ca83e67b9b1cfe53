namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Why the online check of an enterprise serial refused it.
	/// </summary>
	public enum ValidateLicenseOnlineResult
	{
		NotFoundInvalidEmail,
		NotFoundInvalidKey,
		Blacklisted,
		CouldNotFind,
	}
}
