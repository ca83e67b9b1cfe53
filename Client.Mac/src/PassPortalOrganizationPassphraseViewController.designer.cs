using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class PassPortalOrganizationPassphraseViewController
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
