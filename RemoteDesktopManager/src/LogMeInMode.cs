/*
 * LogMeIn modes; Default is 5, so the zero value is DesktopShortcut.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum LogMeInMode
	{
		DesktopShortcut,
		DashboardHost,
		LogMeInDashboard,
		CustomURL,
		Console,
		Default,
		CloudConnected,
	}
}
