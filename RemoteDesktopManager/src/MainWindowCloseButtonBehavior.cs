/*
 * Six close-button behaviors numbered 0 to 5; QuitApplication is the zero value.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum MainWindowCloseButtonBehavior
	{
		QuitApplication,
		CloseWindow,
		Hide,
		HideMainWindow,
		ExitApplication,
		MinimizeToTray,
	}
}
