namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Fixed strings of the macOS entry commands: the separator between the folders of an entry's
	/// group path.
	/// </summary>
	public static class DmMacStrings
	{
		public const string GroupSeparator = "\\";
	}
}
