namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// The macOS front end's hidden strings, read by number. Their table is not part of the
	/// program: each number stands for itself.
	/// </summary>
	public static class Translate
	{
		public static string ValueMac(int id)
		{
			return id.ToString();
		}
	}
}
