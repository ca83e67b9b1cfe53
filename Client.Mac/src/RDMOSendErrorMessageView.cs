/*
 * Registers a plain Cocoa view under a fixed Objective-C name so the interface file can create it,
 * with both native constructors passing straight to BaseView.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RDMOSendErrorMessageView")]
    public class RDMOSendErrorMessageView : BaseView
    {
        public RDMOSendErrorMessageView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RDMOSendErrorMessageView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
