/*
 * A nib-backed AppKit view whose two constructors only forward the native handle or archive coder
 * to BaseView.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public partial class CustomVPNSettingsView : BaseView
    {
        public CustomVPNSettingsView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CustomVPNSettingsView(NSCoder coder)
            : base(coder)
        {
        }
    }
}
