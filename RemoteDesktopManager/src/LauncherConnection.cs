namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Default is 0, so an unset launcher choice is neither RDM nor DaldevelLauncher explicitly.
	/// </summary>
	public enum LauncherConnection
	{
		Default,
		RDM,
		DaldevelLauncher
	}
}
