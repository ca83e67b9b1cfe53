/*
 * Two forbidden-password enums with implicit values. Usage runs from Default = 0 to
 * PasswordAndUserName = 10, and verification runs from Contains = 0 to AlreadyUsed = 3.
 */
using Daldevel.RemoteDesktopManager.Update;

namespace Daldevel.RemoteDesktopManager
{
	[ProductFeatureTarget]
	public enum ForbiddenPasswordUsage
	{
		Default,

		None,

		Enabled,

		Inherited,
		UserSpecified,
		Disabled,
		Discourage,
		Allow,
		UserDefined,
		Custom,
		PasswordAndUserName,
	}

	[ProductFeatureTarget]
	public enum ForbiddenPasswordVerificationMode
	{
		Contains,

		Equals,
		Exact,
		AlreadyUsed,
	}
}
