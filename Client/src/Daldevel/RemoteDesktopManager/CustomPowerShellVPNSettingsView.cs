/*
 * Registers an empty view class under its Objective-C name so archived interface files can create
 * it; both constructors only pass through to the base view.
 */
using Foundation;
using AppKit;
using ObjCRuntime;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CustomPowerShellVPNSettingsView")]
    public class CustomPowerShellVPNSettingsView : BaseView
    {
        public CustomPowerShellVPNSettingsView (NativeHandle handle): base(handle)
        {
        }
        [Export("initWithCoder:")]
        public CustomPowerShellVPNSettingsView(NSCoder coder): base(coder)
        {
        }
    }
}
