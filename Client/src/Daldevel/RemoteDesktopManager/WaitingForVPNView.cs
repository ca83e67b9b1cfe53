/*
 * Registers the wait dialog's view, so AppKit can build it from a handle or from an archived
 * interface file.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("WaitingForVPNView")]
    public class WaitingForVPNView : Client.BaseView 
    {
        public WaitingForVPNView(IntPtr handle) : base(handle)
        {
        }
        
        [Export("initWithCoder:")]
        public WaitingForVPNView(NSCoder coder) : base(coder)
        {
        }
    }
}
