/*
 * Native view for the advanced VNC settings tab, registered by name for nib creation, with only
 * the base view's behavior.
 */
namespace Daldevel.RemoteDesktopManager
{
    using AppKit;
    using Business;
    using Client;
    using CoreGraphics;
    using Foundation;
    using System;

    [Register("VNCAdvancedTabView")]
    public class VNCAdvancedTabView : BaseView
    {
        public VNCAdvancedTabView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public VNCAdvancedTabView(NSCoder coder) : base(coder)
        {
        }
    }
}
