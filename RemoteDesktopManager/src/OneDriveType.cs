/*
 * Two OneDrive account kinds: Consumer is 0 and thus the default, Business is 1.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum OneDriveType
	{
		Consumer,
		Business
	}
}
