using AppKit;
using Client.Controls;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class BrowserExtensionsPreferencesViewController
	{
		[Outlet]
		NSArrayController associationsArrayController { get; set; }


		[Outlet]
		RDMTableView associationsTableView { get; set; }


		[Outlet]
		Client.Controls.PortSelectorView psPort { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (psPort != null) {
				psPort.Dispose ();
				psPort = null;
			}

			if (associationsTableView != null) {
				associationsTableView.Dispose ();
				associationsTableView = null;
			}

			if (associationsArrayController != null) {
				associationsArrayController.Dispose ();
				associationsArrayController = null;
			}
		}
	}
}
