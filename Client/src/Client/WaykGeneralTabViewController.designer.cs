using Foundation;

namespace Client
{
	partial class WaykGeneralTabViewController
	{
		[Outlet]
		AppKit.NSImageView bastionImageView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (bastionImageView != null) {
				bastionImageView.Dispose ();
				bastionImageView = null;
			}
		}
	}
}
