/*
 * Registers a view class under a native name so AppKit can create it either from an existing
 * handle or from an archived interface file.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AppleScriptConnectionSettingsView")]
    public class AppleScriptConnectionSettingsView : Client.BaseView 
    {
        public AppleScriptConnectionSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AppleScriptConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
}
