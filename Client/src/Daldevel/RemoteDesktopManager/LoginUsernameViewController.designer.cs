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
	[Register ("LoginUsernameViewController")]
	partial class LoginUsernameViewController
	{
		[Outlet]
		Client.HeaderView headerView { get; set; }
        
		void ReleaseDesignerOutlets()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}
		}
	}
}
