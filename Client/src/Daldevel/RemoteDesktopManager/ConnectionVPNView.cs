/*
 * Registers another view class with the Objective-C runtime for nib loading, passing both native
 * constructors to Client.BaseView, with no outlets.
 */
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Foundation.Register("ConnectionVPNView")]
    public class ConnectionVPNView : Client.BaseView
    {
        public ConnectionVPNView (IntPtr handle) : base (handle)
        {
        }
        
        [Foundation.Export("initWithCoder:")]
        public ConnectionVPNView (Foundation.NSCoder coder) : base (coder)
        {
        }

        void ReleaseDesignerOutlets ()
        {
        }
    }
}
