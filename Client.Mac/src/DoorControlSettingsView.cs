/*
 * Door control settings view, registered with the runtime and built either from a native handle or
 * from a decoded interface file.
 */
using Client;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DoorControlSettingsView")]
    public class DoorControlSettingsView : BaseView
    {
        public DoorControlSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DoorControlSettingsView(Foundation.NSCoder coder) : base(coder)
        {
        }
    }            
}
