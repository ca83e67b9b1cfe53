/*
 * A view class registered with Objective-C for a VPN dashboard page; it adds only runtime
 * constructors to RDMBaseView.
 */
using System;

using AppKit;
using Foundation;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DashboardVPNView")]
    public class DashboardVPNView : RDMBaseView 
    {
        public DashboardVPNView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DashboardVPNView(NSCoder coder) : base(coder)
        {
        }
    }
}
