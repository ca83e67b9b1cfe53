using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class EquivalentUrlsViewController {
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
