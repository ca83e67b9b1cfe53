namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// When the tray icon or the taskbar button shows. Default is 0, so an unset setting keeps the
	/// platform's behaviour.
	/// </summary>
	public enum UIElementVisibility
	{
		Default,
		None,
		Show,
		Always,
		Minimized,
		WhenMinimized,
		Maximized,
		NonMaximized,
		Both,
	}
}
