using AppKit;
using Foundation;

namespace Client
{
	partial class SilentErrorViewController
	{
		[Outlet]
		NSTextView messageTextView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (messageTextView != null) {
				messageTextView.Dispose ();
				messageTextView = null;
			}
		}
	}
}
