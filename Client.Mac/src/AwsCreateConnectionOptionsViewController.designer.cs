using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public partial class AwsCreateConnectionOptionsViewController : BaseViewController
	{
		void ReleaseDesignerOutlets ()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}
		}
	}
}
