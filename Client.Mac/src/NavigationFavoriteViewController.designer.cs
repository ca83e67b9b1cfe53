#pragma warning disable 1591
#pragma warning disable 108

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public partial class NavigationFavoriteViewController : Client.BaseViewController
	{
		[Outlet]
		Client.Controls.ActionBar abActions {get; set;}

		[Outlet]
		AppKit.NSTabView tabView {get; set;}
		
		void ReleaseDesignerOutlets ()
		{
			if (tabView != null) {
				tabView.Dispose ();
				tabView = null;
			}

			if (abActions != null) {
				abActions.Dispose ();
				abActions = null;
			}
		}
	}
}
