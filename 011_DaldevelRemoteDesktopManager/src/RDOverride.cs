namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Custom is 0 and is the default credential override.
	/// </summary>
	public enum OverrideCredential
	{
		Custom,
		Existing,
		Embedded,
		Personal,
		Private
	}

	/// <summary>
	/// Cancel is 0, so an unset answer means cancel.
	/// </summary>
	public enum OverrideMessageAction
	{
		Cancel,
		Ignore,
		Yes,
		No,
		YesToAll,
		NoToAll
	}

	/// <summary>
	/// User is 0. SearchMode is 2.
	/// </summary>
	public enum OverrideMode
	{
		User,
		Local,
		SearchMode
	}
}
