/*
 * Registers a view class under the Objective-C name "CiscoAnyConnectVPNSettingsView" with the two
 * native constructors and an empty outlet-release hook, and adds no behaviour of its own.
 */
using Daldevel.RemoteDesktopManager.Business;
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CiscoAnyConnectVPNSettingsView")]
    public class CiscoAnyConnectVPNSettingsView : BaseView
    {
        public CiscoAnyConnectVPNSettingsView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public CiscoAnyConnectVPNSettingsView(NSCoder coder) : base(coder) { }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
