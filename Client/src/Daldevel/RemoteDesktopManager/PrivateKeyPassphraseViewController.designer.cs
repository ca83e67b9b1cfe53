using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	partial class PrivateKeyPassphraseView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}

	partial class PrivateKeyPassphraseViewController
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
