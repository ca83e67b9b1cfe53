/*
 * Registers a BaseView subclass under the native name CiscoAnyConnectVPNSettingsView so nibs can
 * create it, with only the handle and coder constructors and no added behavior.
 */
using System;

using AppKit;
using Client;
using Foundation;
using CoreGraphics;

#pragma warning disable 0219

namespace Daldevel.RemoteDesktopManager
{
    [Register("CiscoAnyConnectVPNSettingsView")]
    public class CiscoAnyConnectVPNSettingsView : BaseView
    {
        public CiscoAnyConnectVPNSettingsView(IntPtr handle)
        : base(handle)
        {
            
        }
        
        [Export("initWithCoder:")]
        public CiscoAnyConnectVPNSettingsView(NSCoder coder)
        : base(coder)
        {
            
        }
    }
}
