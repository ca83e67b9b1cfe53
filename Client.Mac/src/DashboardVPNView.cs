/*
 * Defines the AppKit view class for the VPN dashboard, which can be created from a native handle
 * or from a nib coder; it has no outlets to release.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DashboardVPNView")]
    public class DashboardVPNView : Client.Controls.RDMBaseView
    {
        public DashboardVPNView (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public DashboardVPNView (NSCoder coder) : base (coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
