/*
 * Registers a view class with the Objective-C runtime so nibs can create it. It adds no behavior
 * and only forwards each construction path to its base view.
 */
using CoreGraphics;

using Foundation;

using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(DashboardConnectionView))]
    public class DashboardConnectionView : RDMBaseView
    {
        public DashboardConnectionView(System.IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public DashboardConnectionView(NSCoder coder) : base (coder)
        {
        }

        public DashboardConnectionView(CGRect frameRect) : base (frameRect)
        {
        }
    }
}
