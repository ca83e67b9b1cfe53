/*
 * Declares an AppKit view registered with the Objective-C runtime as DashboardConnectionView. It
 * adds no behavior to RDMBaseView beyond three construction paths: from a native handle, from nib
 * decoding, or from a frame rectangle.
 */
using System;
using AppKit;
using Client.Controls;
using CoreGraphics;
using Foundation;
using static Daldevel.RemoteDesktopManager.ActionPanelViewController;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DashboardConnectionView")]
    public class DashboardConnectionView : RDMBaseView
    {
        public DashboardConnectionView (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public DashboardConnectionView(NSCoder coder) : base(coder)
        {
        }

        public DashboardConnectionView (CGRect frameRect) : base(frameRect)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
