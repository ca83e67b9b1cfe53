using System;
using Foundation;
using AppKit;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	partial class DuoAuthenticationViewController
	{
		[Outlet]
		Client.HeaderView headerView { get; set; }

		[Action ("butDuoPushClick:")]
		partial void butDuoPushClick (Foundation.NSObject sender);

		[Action ("butPhoneClick:")]
		partial void butPhoneClick (Foundation.NSObject sender);

		[Action ("butSendSMSClick:")]
		partial void butSendSMSClick (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}
		}
	}
}
