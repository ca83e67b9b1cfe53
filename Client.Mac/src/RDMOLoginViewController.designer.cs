#pragma warning disable 1591

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class RDMOLoginViewController
	{
		[Outlet]
		Client.HeaderView headerView { get; set; }

		[Outlet]
		Client.Controls.RDMWebLink wlForgotPassword { get; set; }

		[Action("btCreateAccountClick:")]
		partial void btCreateAccountClick(NSObject sender);

		void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}

			if (wlForgotPassword != null)
			{
				wlForgotPassword.Dispose();
				wlForgotPassword = null;
			}
		}
	}
}
#pragma warning restore 1591
