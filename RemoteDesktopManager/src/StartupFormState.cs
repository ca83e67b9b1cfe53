namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How the main window shows at startup. NotDefined is 0, so an unset setting leaves the
	/// window at its saved frame.
	/// </summary>
	public enum StartupFormState
	{
		NotDefined,
		Default,
		Normal,
		Minimized,
		Iconified,
		Maximized,
		FullScreen,
		FullScreenProportional,
		System,
	}
}
