// WARNING
//
// This file has been generated automatically by Xamarin Studio to store outlets and
// actions made in the UI designer. If it is removed, they will be lost.
// Manual changes to this file may not be handled correctly.
//
using System;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SelectPasswordListEntryViewController")]
    partial class SelectPasswordListEntryViewController
    {
        [Outlet]
        Client.HeaderView headerView { get; set; }

        [Outlet]
        AppKit.NSTableView tvPasswordList { get; set; }

        [Action ("tvPasswordListDoubleClick:")]
        partial void tvPasswordListDoubleClick (Foundation.NSObject sender);
        
        private void ReleaseDesignerOutlets()
        {
            if (tvPasswordList != null) {
                tvPasswordList.Dispose ();
                tvPasswordList = null;
            }
            if (headerView != null) {
                headerView.Dispose ();
                headerView = null;
            }
        }
    }
}
