namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Default defers to the caller's own choice of format.
	/// </summary>
	public enum ConnectionUserNameFormat
	{
		Default,
		DomainBackslashUser,
		UserAtDomain,
		User
	}
}
