/*
 * Custom AppKit view for the SSH port forwarding panel, created either natively or from an
 * archived nib through initWithCoder.
 */
using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    public partial class SSHPortForwardingConfigurationView : NSView
    {
        public SSHPortForwardingConfigurationView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SSHPortForwardingConfigurationView(NSCoder coder) : base(coder)
        {
        }
    }
}
