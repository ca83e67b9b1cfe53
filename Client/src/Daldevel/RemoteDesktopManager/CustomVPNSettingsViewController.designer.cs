namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.Register ("CustomVPNSettingsViewController")]
	partial class CustomVPNSettingsViewController
	{
		[global::Foundation.Outlet]
		AppKit.NSButton chkUseMacConfiguration { get; set; }

		[global::Foundation.Outlet]
		Client.Controls.RDMPasswordView pvPassword { get; set; }

		[global::Foundation.Outlet]
		AppKit.NSTabView tvVPN { get; set; }

		[global::Foundation.Action ("butBrowseClick:")]
		partial void butBrowseClick (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (pvPassword != null) {
				pvPassword.Dispose ();
				pvPassword = null;
			}

			if (tvVPN != null) {
				tvVPN.Dispose ();
				tvVPN = null;
			}

			if (chkUseMacConfiguration != null) {
				chkUseMacConfiguration.Dispose ();
				chkUseMacConfiguration = null;
			}
		}
	}
}
