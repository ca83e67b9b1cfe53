using System;
using AppKit;
using Foundation;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    public partial class DashboardCredentialView : RDMBaseView
    {
        public DashboardCredentialView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DashboardCredentialView(NSCoder coder)
            : base(coder)
        {
        }
    }
}
