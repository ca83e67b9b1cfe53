// WARNING
//
// This file has been generated automatically by Xamarin Studio to store outlets and
// actions made in the UI designer. If it is removed, they will be lost.
// Manual changes to this file may not be handled correctly.
//
using System;
using Foundation;
namespace Daldevel.RemoteDesktopManager
{
    [Register ("PasswordListItemViewController")]
    partial class PasswordListItemViewController
    {
        [Outlet]
        Client.Controls.RDMPasswordView passwordView { get; set; }

        [Outlet]
        AppKit.NSTabView tabView { get; set; }

        [Outlet]
        AppKit.NSTabViewItem tpRoles { get; set; }

        [Outlet]
        AppKit.NSTableView tvRoles { get; set; }

        [Action ("butRolesClick:")]
        partial void butRolesClick (Foundation.NSObject sender);
        
        private void ReleaseDesignerOutlets()
        {
            if (tabView != null) {
                tabView.Dispose ();
                tabView = null;
            }
            if (passwordView != null) {
                passwordView.Dispose ();
                passwordView = null;
            }
            if (tpRoles != null) {
                tpRoles.Dispose ();
                tpRoles = null;
            }
            if (tvRoles != null) {
                tvRoles.Dispose ();
                tvRoles = null;
            }
        }
    }
}
