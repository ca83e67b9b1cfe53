namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The texts the VNC view's display table names its columns with; written from its caller. The texts are not in
	/// the first commit: each item gives its own name.
	/// </summary>
	public static class LanguageJig
	{
		public static string t(LanguageItem item)
		{
			return item.ToString();
		}
	}

	public enum LanguageItem
	{
		Number,
		Primary,
		Resolution,
		Bits_per_pixel
	}
}
