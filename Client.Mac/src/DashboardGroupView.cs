/*
 * A native-backed view registered as DashboardGroupView for nib loading; it only forwards its
 * handle and coder constructors to RDMBaseView.
 */
using System;
using AppKit;
using Client.Controls;
using Foundation;
using ObjCRuntime;
using System.CodeDom.Compiler;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DashboardGroupView")]
    public class DashboardGroupView : RDMBaseView
    {
        public DashboardGroupView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DashboardGroupView(NSCoder coder) : base(coder)
        {
        }


    }
}
