using AppKit;
using Client;
using Foundation;
using GLKit;

namespace Daldevel.RemoteDesktopManager
{
	partial class PassPortalTwoFactorViewController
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
