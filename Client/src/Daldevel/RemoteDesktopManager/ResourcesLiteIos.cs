namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Nib names the FTP tab controllers load their views from; each names the view its controller shows.
	/// </summary>
	public static class ResourcesLiteIos
	{
		public const string NibName_FTPAdvancedTabViewController = "FTPAdvancedTabView";
		public const string NibName_FTPConnectionTabViewController = "FTPConnectionTabView";
		public const string NibName_FTPProxySettingsTabViewController = "FTPProxySettingsTabView";
	}
}
