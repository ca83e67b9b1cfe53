// WARNING
//
// This file has been generated automatically by Visual Studio from the outlets and
// actions declared in your storyboard file.
// Manual changes to this file will not be maintained.
//
using Foundation;
using System;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
    partial class SortEntriesViewController : Client.BaseViewController
    {
		[Outlet]
		AppKit.NSArrayController acEntries { get; set; }

		[Outlet]
		Client.HeaderView headerView { get; set; }

		[Outlet]
		AppKit.NSTableView tvEntries { get; set; }

		[Action ("butDownClick:")]
		partial void ButDownClick (Foundation.NSObject sender);

		[Action ("butResetClick:")]
		partial void ButResetClick (Foundation.NSObject sender);

		[Action ("butUpClick:")]
		partial void ButUpClick (Foundation.NSObject sender);

		[GeneratedCode ("iOS Designer", "1.0")]
		void ReleaseDesignerOutlets ()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}

			if (acEntries != null) {
				acEntries.Dispose ();
				acEntries = null;
			}

			if (tvEntries != null) {
				tvEntries.Dispose ();
				tvEntries = null;
			}
		}
    }
}
