/*
 * Lists user name formats in order, from Default = 0 to XDomain2 = 23.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum ConnectionUserNameFormat
	{
		Default,
		DomainBackslashUser,
		UserAtDomain,
		User,
		Undefined,
		Inherit,
		UsernameDomain,
		UserPrincipalDomain,
		Invalid,
		NoChange,
		None,
		BrowserExtensionOnly,
		FullyOverride,
		Username,
		UsernameAtAddress,
		UPN,
		DownLevelLogonName,
		Domain,
		PathDomainAccount,
		PlainDomainAccount,
		DomainUsername,
		UsernameAtDomain,
		XDomain,
		XDomain2,
		/// <summary>
		/// UserNameDomain is a second name for the value 6, so it equals UsernameDomain and adds no
		/// new value.
		/// </summary>
		UserNameDomain = UsernameDomain,
	}
}
