/*
 * Native view class for the environment variables nib, with the handle and coder constructors
 * AppKit uses to create it.
 */
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
     [Register("EnvironmentVariablesView")]
    public class EnvironmentVariablesView : BaseView
    {
        public EnvironmentVariablesView(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EnvironmentVariablesView(NSCoder coder) : base(coder)
        {
        }
    }
}
