namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The names of the interface files (nibs) the navigation views load from.
	/// </summary>
	public static class UINames
	{
		public const string NavigationSELROVIAViewController = nameof(NavigationSELROVIAViewController);
	}
}
