namespace AppKit
{
	public static class NSWindowFullScreenExtensions
	{
		/// <summary>
		/// Whether the window is in full-screen mode.
		/// </summary>
		public static bool IsFullscreen(this NSWindow window)
		{
			return (window.StyleMask & NSWindowStyle.FullScreenWindow) == NSWindowStyle.FullScreenWindow;
		}
	}
}
