using Foundation;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ExtensionsManagerViewController")]
	partial class ExtensionsManagerViewController
	{
		[Outlet]
		HeaderView hvHeaderView { get; set; }

		[Outlet]
		RDMWebLink wlChromeHowToInstall { get; set; }

		[Outlet]
		RDMWebLink wlFirefoxHowToInstall { get; set; }

		[Outlet]
		RDMWebLink wlOperaHowToInstall { get; set; }

		[Action("butChromeInstallClick:")]
		partial void butChromeInstallClick(NSObject sender);

		[Action("butFirefoxInstallClick:")]
		partial void butFirefoxInstallClick(NSObject sender);

		[Action("butOperaInstallClick:")]
		partial void butOperaInstallClick(NSObject sender);

		[Action("butSafariInstallClick:")]
		partial void butSafariInstallClick(NSObject sender);

		void ReleaseDesignerOutlets()
		{
			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}

			if (wlChromeHowToInstall != null)
			{
				wlChromeHowToInstall.Dispose();
				wlChromeHowToInstall = null;
			}

			if (wlFirefoxHowToInstall != null)
			{
				wlFirefoxHowToInstall.Dispose();
				wlFirefoxHowToInstall = null;
			}

			if (wlOperaHowToInstall != null)
			{
				wlOperaHowToInstall.Dispose();
				wlOperaHowToInstall = null;
			}
		}
	}
}
