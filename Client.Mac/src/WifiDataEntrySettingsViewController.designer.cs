// WARNING
//
// This file has been generated automatically by Visual Studio Community
// for macOS to store outlets and actions made in the UI designer.
// If it is removed, they will be lost.
// Manual changes to this file may not be handled correctly.
//
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class WifiDataEntrySettingsViewController
	{
		[Outlet]
		Client.Controls.RDMPasswordView pvAttachedStoragePassword { get; set; }

		[Outlet]
		Client.Controls.RDMPasswordView pvBaseStationPassword { get; set; }

		[Outlet]
		Client.Controls.RDMPasswordView pvWirelessNetworkPassword { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (pvBaseStationPassword != null) {
				pvBaseStationPassword.Dispose ();
				pvBaseStationPassword = null;
			}

			if (pvWirelessNetworkPassword != null) {
				pvWirelessNetworkPassword.Dispose ();
				pvWirelessNetworkPassword = null;
			}

			if (pvAttachedStoragePassword != null) {
				pvAttachedStoragePassword.Dispose ();
				pvAttachedStoragePassword = null;
			}
		}
	}
}
