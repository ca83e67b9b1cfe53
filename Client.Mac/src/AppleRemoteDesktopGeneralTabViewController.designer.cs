using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class AppleRemoteDesktopGeneralTabViewController
	{
		[Outlet]
		Client.Controls.PortSelectorView psPort { get; set; }

		[Outlet]
		Client.Controls.RDMPasswordView pvMsPassword { get; set; }

		[Action ("butBrowseClick:")]
		partial void butBrowseClick (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (pvMsPassword != null) {
				pvMsPassword.Dispose ();
				pvMsPassword = null;
			}

			if (psPort != null) {
				psPort.Dispose ();
				psPort = null;
			}
		}
	}
}
