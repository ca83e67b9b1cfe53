/*
 * Native settings view class registered with the Objective-C runtime under its own name, built
 * from a native handle or when unarchived through initWithCoder:.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(VMwareVmrcConnectionSettingsView))]
    public class VMwareVmrcConnectionSettingsView : BaseView
    {
        public VMwareVmrcConnectionSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public VMwareVmrcConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
}
