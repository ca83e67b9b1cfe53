using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("RDMSChangePasswordViewController")]
	partial class RDMSChangePasswordViewController
	{
		[Outlet]
		Client.HeaderView hvHeaderView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (this.hvHeaderView != null) {
				this.hvHeaderView.Dispose ();
				this.hvHeaderView = null;
			}
		}
	}
}
