namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The user interface's mode: standard, or advanced (the options' AdvancedUIMode).
	/// </summary>
	public enum UIMode
	{
		Standard,
		Advanced,
	}
}
