/*
 * A native-backed view registered as DashboardDocumentView so nibs can instantiate it; it adds no
 * behaviour of its own beyond RDMBaseView's two constructors.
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
    [Register("DashboardDocumentView")]
    public class DashboardDocumentView : RDMBaseView
    {
        

        public DashboardDocumentView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DashboardDocumentView(NSCoder coder) : base(coder)
        {
        }
    }
}
