// WARNING
//
// This file has been generated automatically by Xamarin Studio to store outlets and
// actions made in the UI designer. If it is removed, they will be lost.
// Manual changes to this file may not be handled correctly.
//
using System.CodeDom.Compiler;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("BitWardenMyAccountSettingsViewController")]
	partial class BitWardenMyAccountSettingsViewController
	{
		[Outlet]
		Client.HeaderView HeaderView { get; set; }

		[Outlet]
		Client.Controls.RDMPasswordView masterPasswordTxt { get; set; }
        
		void ReleaseDesignerOutlets()
		{
			if (HeaderView != null) {
				HeaderView.Dispose ();
				HeaderView = null;
			}

			if (masterPasswordTxt != null) {
				masterPasswordTxt.Dispose ();
				masterPasswordTxt = null;
			}
		}
	}
}
