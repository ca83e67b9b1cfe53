using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class EmbeddedRemoteServicesViewController
	{
		[Outlet]
		Client.Controls.ActionBar abActions { get; set; }

		[Outlet]
		AppKit.NSArrayController acServices { get; set; }

		[Outlet]
		AppKit.NSTableView tvServices { get; set; }

		[Outlet]
		AppKit.NSMenu tvServicesMenu { get; set; }

		[Action ("butCaseSensitiveClick:")]
		partial void butCaseSensitiveClick (Foundation.NSObject sender);

		[Action ("butRestartServiceClick:")]
		partial void butRestartServiceClick (Foundation.NSObject sender);

		[Action ("butStartServiceClick:")]
		partial void butStartServiceClick (Foundation.NSObject sender);

		[Action ("butStopServiceClick:")]
		partial void butStopServiceClick (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (acServices != null) {
				acServices.Dispose ();
				acServices = null;
			}

			if (tvServices != null) {
				tvServices.Dispose ();
				tvServices = null;
			}

			if (tvServicesMenu != null) {
				tvServicesMenu.Dispose ();
				tvServicesMenu = null;
			}

			if (abActions != null) {
				abActions.Dispose ();
				abActions = null;
			}
		}
	}
}
