#pragma warning disable 1591
#pragma warning disable 108

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public partial class ConnectionErrorViewController : Client.BaseViewController
	{
		[Outlet]
		AppKit.NSLayoutConstraint gbDetailsHeight {get; set;}

		[Outlet]
		Client.HeaderView hvHeaderView {get; set;}

		[Outlet]
		AppKit.NSImageView imageHeader {get; set;}
		
		void ReleaseDesignerOutlets ()
		{
			if (imageHeader != null) {
				imageHeader.Dispose ();
				imageHeader = null;
			}

			if (gbDetailsHeight != null) {
				gbDetailsHeight.Dispose ();
				gbDetailsHeight = null;
			}

			if (hvHeaderView != null) {
				hvHeaderView.Dispose ();
				hvHeaderView = null;
			}
		}
	}
}
