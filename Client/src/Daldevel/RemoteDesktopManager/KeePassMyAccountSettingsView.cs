/*
 * Cocoa view registered with the Objective-C runtime under its class name; it can be built from a
 * native handle or unarchived from a nib through initWithCoder, and all its behaviour comes from
 * Client.BaseView.
 */
using AppKit;
using System;
using System.Linq;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("KeePassMyAccountSettingsView")]
    public class KeePassMyAccountSettingsView : Client.BaseView
    {
        // Called when created from unmanaged code
        public KeePassMyAccountSettingsView(nint handle) : base(handle)
        {

        }
        [Export("initWithCoder:")]
        public KeePassMyAccountSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
}
