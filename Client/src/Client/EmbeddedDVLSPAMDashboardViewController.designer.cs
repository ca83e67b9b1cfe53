// WARNING
//
// This file has been generated automatically by Visual Studio to store outlets and
// actions made in the UI designer. If it is removed, they will be lost.
// Manual changes to this file may not be handled correctly.
//
using Foundation;
using System.CodeDom.Compiler;

namespace Client {
	partial class EmbeddedDVLSPAMDashboardViewController {
		[Outlet]
		AppKit.NSArrayController acAccounts { get; set; }

		[Outlet]
		Client.Controls.ActionBar actionBar { get; set; }

		[Outlet]
		AppKit.NSClipView clipvAccounts { get; set; }

		[Outlet]
		AppKit.NSTableView tvAccounts { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (acAccounts is not null) {
				acAccounts.Dispose ();
				acAccounts = null;
			}

			if (actionBar is not null) {
				actionBar.Dispose ();
				actionBar = null;
			}

			if (clipvAccounts is not null) {
				clipvAccounts.Dispose ();
				clipvAccounts = null;
			}

			if (tvAccounts is not null) {
				tvAccounts.Dispose ();
				tvAccounts = null;
			}
		}
	}
}
