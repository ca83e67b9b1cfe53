using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("AzureBlobStorageConnectionSettingsViewController")]
	partial class AzureBlobStorageConnectionSettingsViewController
	{
		[Outlet]
		Client.Controls.RDMPasswordView pvKey { get; set; }

		[Outlet]
		AppKit.NSTextField txtLocalPath { get; set; }

		[Action ("butTestConnection_Click:")]
		partial void butTestConnection_Click (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (this.pvKey != null) {
				this.pvKey.Dispose ();
				this.pvKey = null;
			}
			if (this.txtLocalPath != null) {
				this.txtLocalPath.Dispose ();
				this.txtLocalPath = null;
			}
		}
	}
}
