/*
 * A view class registered with Objective-C for the dashboard's document page; it adds only the two
 * constructors the runtime needs to create it.
 */
using System;

using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Client.Controls;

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
