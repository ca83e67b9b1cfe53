using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Sizes the controls of a panel for a compact layout.
	/// </summary>
	public static class Resizer
	{
		/// <summary>
		/// Every control in the view, at any depth, gets the small control size and the small system font.
		/// </summary>
		public static void EnableSmallFontInWindow(NSView view)
		{
			if (view == null)
			{
				return;
			}

			if (view is NSControl control)
			{
				control.ControlSize = NSControlSize.Small;
				control.Font = NSFont.SystemFontOfSize(NSFont.SmallSystemFontSize);
			}

			foreach (var subview in view.Subviews)
			{
				EnableSmallFontInWindow(subview);
			}
		}
	}
}
