using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager {
	[Register ("SecurityProviderViewController")]
	partial class SecurityProviderViewController
	{
		[Outlet]
		AppKit.NSTabViewItem deprecatedTab { get; set; }

		[Outlet]
		Client.HeaderView hvHeaderView { get; set; }

		[Outlet]
		AppKit.NSTabViewItem providerTab { get; set; }

		[Outlet]
		AppKit.NSTabView providerTabView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (hvHeaderView != null) {
				hvHeaderView.Dispose ();
				hvHeaderView = null;
			}

			if (providerTabView != null) {
				providerTabView.Dispose ();
				providerTabView = null;
			}

			if (providerTab != null) {
				providerTab.Dispose ();
				providerTab = null;
			}

			if (deprecatedTab != null) {
				deprecatedTab.Dispose ();
				deprecatedTab = null;
			}
		}
	}
}
