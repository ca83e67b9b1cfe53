using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	partial class SshLoginView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}

	partial class SshLoginViewController
	{
		[Outlet]
		HeaderView headerView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}
		}
	}
}
