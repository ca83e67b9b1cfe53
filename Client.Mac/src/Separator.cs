namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// What joins the folders of an entry that stands in several: its Group lists them separated by Value, as the
	/// core splits them.
	/// </summary>
	public static class Separator
	{
		public const string Value = ";";
	}
}
