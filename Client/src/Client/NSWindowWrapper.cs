using AppKit;

namespace Client
{
	/// <summary>
	/// Wraps an NSWindow so that core code can hold it as an IWindow.
	/// </summary>
	public class NSWindowWrapper : Core.IWindow
	{
		public NSWindowWrapper(NSWindow window)
		{
			NativeWindow = window;
		}

		public NSWindow NativeWindow { get; }
	}
}
