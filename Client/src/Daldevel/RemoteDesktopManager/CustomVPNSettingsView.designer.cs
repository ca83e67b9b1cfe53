namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.Register ("CustomVPNSettingsView")]
	partial class CustomVPNSettingsView
	{
		[global::Foundation.Outlet]
		AppKit.NSButton chkUseMacConfiguration { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (chkUseMacConfiguration != null) {
				chkUseMacConfiguration.Dispose ();
				chkUseMacConfiguration = null;
			}
		}
	}
}
