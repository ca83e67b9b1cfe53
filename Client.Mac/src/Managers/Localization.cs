namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// The macOS front end's texts that the managers read by name (Localization.GetMacLocalization().Export).
	/// </summary>
	public static class Localization
	{
		private static readonly MacLocalization macLocalization = new MacLocalization();

		public static MacLocalization GetMacLocalization()
		{
			return macLocalization;
		}
	}
}
