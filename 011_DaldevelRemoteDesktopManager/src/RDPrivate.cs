namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Default is 0. Recording is 3.
	/// </summary>
	public enum PrivateAttachmentType
	{
		Default,
		Inventory,
		Handbook,
		Recording
	}

	/// <summary>
	/// NoKey is 0, so an unset key type means no key.
	/// </summary>
	public enum PrivateKeyType
	{
		NoKey,
		File,
		Data,
		Link,
		MyDefault,
		PrivateVault
	}

	/// <summary>
	/// Default is 0 and None is 1.
	/// </summary>
	public enum PrivateVaultConnectionType
	{
		Default,
		None,
		OnlineDrive
	}

	/// <summary>
	/// Default is 0, separate from Available and Unavailable.
	/// </summary>
	public enum PrivateVaultGlobalAvailability
	{
		Default,
		Available,
		Unavailable
	}
}
