using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    // Empty constructor to permit designable view on the xib
    [Register("ConnectionPermissionsView")]
    public partial class ConnectionPermissionsView : Client.BaseView
    {
        public ConnectionPermissionsView (IntPtr handle) : base (handle)
        {
        }

        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public ConnectionPermissionsView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets ()
        {
        }
    }
}
