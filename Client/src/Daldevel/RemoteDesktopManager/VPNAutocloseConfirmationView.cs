/*
 * Registers the view used by the VPN auto-close confirmation dialog, so AppKit can create it from
 * a handle or from an archive.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("VPNAutocloseConfirmationView")]
    public class VPNAutocloseConfirmationView : Client.BaseView
    {        
        public VPNAutocloseConfirmationView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public VPNAutocloseConfirmationView(NSCoder coder) : base(coder)
        {
        }
    }
}
