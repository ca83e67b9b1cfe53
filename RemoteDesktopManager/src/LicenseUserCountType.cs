/*
 * Four license user count scopes numbered 0 to 3, with Default as the zero value.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum LicenseUserCountType
	{
		Default,
		Site,
		Country,
		Global
	}
}
