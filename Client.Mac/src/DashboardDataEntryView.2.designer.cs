using System;
using AppKit;
using Foundation;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    public partial class DashboardDataEntryView : RDMBaseView
    {
        public DashboardDataEntryView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DashboardDataEntryView(NSCoder coder)
            : base(coder)
        {
        }
    }
}
