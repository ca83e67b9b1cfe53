using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class S3BucketSettingsViewController
	{
		[Outlet]
		Client.HeaderView hvHeaderView { get; set; }
        
		void ReleaseDesignerOutlets ()
		{
			if (hvHeaderView != null) {
				hvHeaderView.Dispose ();
				hvHeaderView = null;
			}
		}
	}
}
