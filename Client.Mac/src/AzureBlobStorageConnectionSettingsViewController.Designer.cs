using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class AzureBlobStorageConnectionSettingsViewController
	{
		[Outlet]
		Client.Controls.RDMPasswordView pvKey { get; set; }

		[Outlet]
		AppKit.NSTextField txtLocalPath { get; set; }

		[Action ("butTestConnection_Click:")]
		partial void Test_Click (Foundation.NSObject sender);
		
		void ReleaseDesignerOutlets ()
		{
			if (pvKey != null) {
				pvKey.Dispose ();
				pvKey = null;
			}

			if (txtLocalPath != null) {
				txtLocalPath.Dispose ();
				txtLocalPath = null;
			}
		}
	}
}
