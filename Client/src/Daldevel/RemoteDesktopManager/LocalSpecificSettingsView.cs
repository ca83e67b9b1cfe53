/*
 * Native view class for the local specific settings screen, registered under its Objective-C name
 * so a nib can create it through the native-handle or initWithCoder: constructor.
 */
using Foundation;
using ObjCRuntime;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.MMTabBar;
using static Daldevel.RemoteDesktopManager.Extensions;

namespace Daldevel.RemoteDesktopManager
{
    [Register("LocalSpecificSettingsView")]
    public class LocalSpecificSettingsView : BaseView
    {
        public LocalSpecificSettingsView(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public LocalSpecificSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
}
