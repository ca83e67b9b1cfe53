/*
 * Registers a view class with the Objective-C runtime so a nib can create it, forwarding both
 * native construction paths to Client.BaseView, and declares no outlets.
 */
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Foundation.Register("ConnectionUserInterfaceView")]
    public class ConnectionUserInterfaceView : Client.BaseView
    {
        public ConnectionUserInterfaceView (IntPtr handle) : base (handle)
        {
        }
        
        [Foundation.Export("initWithCoder:")]
        public ConnectionUserInterfaceView (Foundation.NSCoder coder) : base (coder)
        {
        }

        void ReleaseDesignerOutlets ()
        {
        }
    }
}
