/*
 * An AppKit view registered with the Objective-C runtime under its own class name, adding only the
 * native-handle and initWithCoder: constructors the runtime uses to create it.
 */
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SecurityManagementBusinessUnitTabView")]
    public class SecurityManagementBusinessUnitTabView : Client.BaseView
    {
        public SecurityManagementBusinessUnitTabView(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SecurityManagementBusinessUnitTabView(NSCoder coder) : base(coder)
        {
        }
    }
}
