namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Where the gateway entry's CyberArk credential comes from: an AAM credential entry, or the user's
	/// account (the entry's own user name and password, or the my-account settings).
	/// </summary>
	public enum CyberArkAuthenticationCredentialMode
	{
		AAMCredential,
		MyAccount,
	}
}
