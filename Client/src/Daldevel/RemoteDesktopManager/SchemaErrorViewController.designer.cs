using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class SchemaErrorViewController
	{
		[Outlet]
		Client.HeaderView hvHeaderView { get; set; }

		[Outlet]
		AppKit.NSImageView imageHeader { get; set; }

		[Outlet]
		AppKit.NSTextView txtDetails { get; set; }

		[Outlet]
		AppKit.NSLayoutConstraint txtDetailsHeight { get; set; }

		[Outlet]
		AppKit.NSScrollView txtDetailsScrollView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (imageHeader != null) {
				imageHeader.Dispose ();
				imageHeader = null;
			}

			if (hvHeaderView != null) {
				hvHeaderView.Dispose ();
				hvHeaderView = null;
			}

			if (txtDetails != null) {
				txtDetails.Dispose ();
				txtDetails = null;
			}

			if (txtDetailsHeight != null) {
				txtDetailsHeight.Dispose ();
				txtDetailsHeight = null;
			}

			if (txtDetailsScrollView != null) {
				txtDetailsScrollView.Dispose ();
				txtDetailsScrollView = null;
			}
		}
	}
}
