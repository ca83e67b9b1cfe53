/*
 * Registers a BaseView subclass with the Objective-C runtime, with only the constructors that wrap
 * a native handle or unarchive from a coder.
 */
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("MigrateDODToHubPersonalView")]
    public class MigrateDODToHubPersonalView : Client.BaseView
    {
        public MigrateDODToHubPersonalView(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public MigrateDODToHubPersonalView(NSCoder coder) : base(coder)
        {
        }
    }
}
