namespace AppKit
{
	/// <summary>
	/// Whether an appearance, or the one a view draws with, is a dark one.
	/// </summary>
	public static class NSAppearanceExtensions
	{
		public static bool IsDarkMode(this NSAppearance appearance)
		{
			return appearance?.Name?.Contains("Dark") == true;
		}

		public static bool IsDarkMode(this NSView view)
		{
			return view.EffectiveAppearance.IsDarkMode();
		}
	}
}
