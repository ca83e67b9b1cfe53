using AppKit;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// Whether the keyboard focus (the window's first responder) sits inside an embedded view's content.
	/// </summary>
	public static class IEmbeddedViewFocus
	{
		public static bool IsContentFocused(this IEmbeddedView embeddedView)
		{
			NSView content = embeddedView?.View;
			for (var view = content?.Window?.FirstResponder as NSView; view != null; view = view.Superview)
			{
				if (view == content)
					return true;
			}

			return false;
		}
	}
}
