using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class PlayListSaveLocationViewController
	{
		[Outlet]
		AppKit.NSButton butPrivateVault { get; set; }

		[Outlet]
		AppKit.NSButton butShared { get; set; }

		[Outlet]
		Client.HeaderView headerView { get; set; }

		[Action("butLocalClick:")]
		partial void butLocalClick(Foundation.NSObject sender);

		[Action("butPrivateVaultClick:")]
		partial void butPrivateVaultClick(Foundation.NSObject sender);

		[Action("butSharedClick:")]
		partial void butSharedClick(Foundation.NSObject sender);

		void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}

			if (butPrivateVault != null)
			{
				butPrivateVault.Dispose();
				butPrivateVault = null;
			}

			if (butShared != null)
			{
				butShared.Dispose();
				butShared = null;
			}
		}
	}
}
