using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class GoToAssistConnectionSettingsViewController
	{
		[Outlet]
		AppKit.NSPopUpButton cbMode { get; set; }

		[Outlet]
		Client.Controls.RDMPasswordView pvPassword { get; set; }

		[Action ("ButBrowse_Click:")]
		partial void OnButBrowse_Click (Foundation.NSObject sender);

		[Action ("butBrowseComputer_Click:")]
		partial void OnButBrowseComputer_Click (Foundation.NSObject sender);
        
        void ReleaseDesignerOutlets ()
		{
			if (cbMode != null) {
				cbMode.Dispose ();
				cbMode = null;
			}

			if (pvPassword != null) {
				pvPassword.Dispose ();
				pvPassword = null;
			}
		}
	}
}
