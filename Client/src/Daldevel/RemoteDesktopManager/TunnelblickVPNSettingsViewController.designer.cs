using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	partial class TunnelblickVPNSettingsViewController
	{
		[Outlet]
		AppKit.NSComboBox cbConfigurations { get; set; }

		[Outlet]
		Client.Controls.RDMPasswordView pvPassphrase { get; set; }

		[Outlet]
		Client.Controls.RDMPasswordView pvPassword { get; set; }

		[Outlet]
		AppKit.NSTabView tvVPN { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (cbConfigurations != null) {
				cbConfigurations.Dispose ();
				cbConfigurations = null;
			}

			if (pvPassword != null) {
				pvPassword.Dispose ();
				pvPassword = null;
			}

			if (tvVPN != null) {
				tvVPN.Dispose ();
				tvVPN = null;
			}

			if (pvPassphrase != null) {
				pvPassphrase.Dispose ();
				pvPassphrase = null;
			}
		}
	}
}
