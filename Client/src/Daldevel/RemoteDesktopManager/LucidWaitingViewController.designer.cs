using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("LucidWaitingViewController")]
	partial class LucidWaitingViewController
	{
		[Outlet]
		NSImageView imgImage { get; set; }

		[Outlet]
		NSProgressIndicator progress { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (imgImage != null) {
				imgImage.Dispose ();
				imgImage = null;
			}

			if (progress != null) {
				progress.Dispose ();
				progress = null;
			}
		}
	}
}
