using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class WaykConnectionSettingsViewController
	{
		[Outlet]
		AppKit.NSPopUpButton cbType { get; set; }

		[Outlet]
		AppKit.NSPopUpButton cbWaykDenSource { get; set; }

		[Outlet]
		Client.Controls.PortSelectorView psWaykPort { get; set; }

		[Outlet]
		Client.Controls.RDMPasswordView pvWaykPassword { get; set; }

		[Action ("butBrowseWaykDen_Click:")]
		partial void butBrowseWaykDen_Click (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (cbType != null) {
				cbType.Dispose ();
				cbType = null;
			}

			if (cbWaykDenSource != null) {
				cbWaykDenSource.Dispose ();
				cbWaykDenSource = null;
			}

			if (psWaykPort != null) {
				psWaykPort.Dispose ();
				psWaykPort = null;
			}

			if (pvWaykPassword != null) {
				pvWaykPassword.Dispose ();
				pvWaykPassword = null;
			}
		}
	}
}
