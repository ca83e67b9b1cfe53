/*
 * Registers a Cocoa view class with the Objective-C runtime; both constructors add nothing and
 * simply forward to Client.BaseView.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("FTPSecuritySettingsTabView")]
    public class FTPSecuritySettingsTabView : Client.BaseView
    {
        public FTPSecuritySettingsTabView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public FTPSecuritySettingsTabView (NSCoder coder) : base (coder)
        {
        }
    }
}
