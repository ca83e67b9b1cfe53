using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public partial class SelectPMProAccountViewController : BaseViewController
	{
		void ReleaseDesignerOutlets ()
		{
			if (acAccounts != null) {
				acAccounts.Dispose ();
				acAccounts = null;
			}

			if (tvAccounts != null) {
				tvAccounts.Dispose ();
				tvAccounts = null;
			}

			if (hvHeaderView != null) {
				hvHeaderView.Dispose ();
				hvHeaderView = null;
			}
		}
	}
}
