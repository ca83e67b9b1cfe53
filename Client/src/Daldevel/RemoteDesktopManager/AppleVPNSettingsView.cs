/*
 * Native AppKit view registered under its class name, with constructors for wrapping a native
 * handle and for unarchiving from a nib.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("AppleVPNSettingsView")]
    public class AppleVPNSettingsView : Client.BaseView
    {
        public AppleVPNSettingsView (IntPtr handle) : base (handle)
        {
        }
        
        [Export ("initWithCoder:")]
        public AppleVPNSettingsView (NSCoder coder) : base (coder)
        {
        }
    }
}
