/*
 * Origins for linked connection info, numbered 0 to 4; Default is the zero value.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum LinkedConnectionInfoOrigin
	{
		Default,
		PrivateVault,
		UserSpecificSettings,
		Override,
		Direct,
	}
}
