/*
 * NSView subclass registered so the nib can create it; it only forwards its two constructors to
 * NSView.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SSHPortForwardingConfigurationView")]
    public class SSHPortForwardingConfigurationView : NSView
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
