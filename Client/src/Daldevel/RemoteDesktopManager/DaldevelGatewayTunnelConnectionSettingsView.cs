/*
 * Declares an AppKit view registered under an Objective-C class name, with the native-handle and
 * initWithCoder: constructors needed to create it from native code or an archive.
 */
using Foundation;
using Client;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DaldevelGatewayTunnelConnectionSettingsView")]
    public class DaldevelGatewayTunnelConnectionSettingsView : BaseView
    {
	    public DaldevelGatewayTunnelConnectionSettingsView(ObjCRuntime.NativeHandle handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public DaldevelGatewayTunnelConnectionSettingsView(NSCoder coder) : base(coder)
        {

        }
    }
}
