namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// OnTheLocalComputer is 0 and is what an unset value reads as.
	/// </summary>
	public enum KeyboardHook
	{
		OnTheLocalComputer,
		OnTheRemoteComputer,
		InFullScreenMode,
		// The GTK RDP session's name for the full-screen mode.
		FullScreenOnly = InFullScreenMode,
		// The GTK VNC session's mode: the keyboard is grabbed while the pointer is over the session.
		OnlyWhenFocus
	}
}
