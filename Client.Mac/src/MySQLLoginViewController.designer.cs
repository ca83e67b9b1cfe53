#pragma warning disable 1591

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class MySQLLoginViewController
	{
		[Outlet]
		Client.HeaderView hvHeaderView { get; set; }

		[Outlet]
		Client.Controls.RDMPasswordView pvPassword { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}

			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
		}
	}
}
#pragma warning restore 1591
