/*
 * Registers SSHGatewayVPNSettingsView with the Objective-C runtime so archived views can create it
 * by that name; it adds nothing beyond its base view.
 */
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    // MARK: VPN
    [Register("SSHGatewayVPNSettingsView")]
    public class SSHGatewayVPNSettingsView : BaseView
    {
        /// <summary>
        /// Used when the runtime wraps an existing native instance of this view.
        /// </summary>
        public SSHGatewayVPNSettingsView(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SSHGatewayVPNSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
}
