namespace AppKit
{
	public static class NSWindowExtensions
	{
		/// <summary>
		/// The window as the core's IWindow; null stays null.
		/// </summary>
		public static Core.IWindow ToIWindow(this NSWindow window)
		{
			return window == null ? null : new Client.NSWindowWrapper(window);
		}

		/// <summary>
		/// The NSWindow an IWindow wraps; null for null or for a window of another kind.
		/// </summary>
		public static NSWindow ToNSWindow(this Core.IWindow window)
		{
			return (window as Client.NSWindowWrapper)?.NativeWindow;
		}
	}
}
