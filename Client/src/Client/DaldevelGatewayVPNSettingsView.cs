/*
 * Registers an empty view under the Objective-C name DaldevelGatewayVPNSettingsView and supplies
 * only the handle and coder constructors that Cocoa needs to create it.
 */
using Foundation;
using AppKit;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager;

namespace Client
{
    [Register("DaldevelGatewayVPNSettingsView")]
    public class DaldevelGatewayVPNSettingsView : BaseView
    {
        public DaldevelGatewayVPNSettingsView(ObjCRuntime.NativeHandle handle) : base(handle) { }

        [Export("initWithCoder:")]
        public DaldevelGatewayVPNSettingsView(NSCoder coder) : base(coder) { }
    }
}
