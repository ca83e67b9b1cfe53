namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The strings the code reads by number. Their table is not in the first commit: each number reads as itself, so
	/// each stays distinct.
	/// </summary>
	internal static class NSStringHelper
	{
		public static string GetString(int id) => id.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}
}
