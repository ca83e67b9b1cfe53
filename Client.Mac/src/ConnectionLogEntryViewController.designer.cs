#pragma warning disable 1591
#pragma warning disable 108

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public partial class ConnectionLogEntryViewController : Client.BaseViewController
	{
		[Outlet]
		Client.HeaderView headerView {get; set;}
		
		void ReleaseDesignerOutlets ()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}
		}
	}
}
