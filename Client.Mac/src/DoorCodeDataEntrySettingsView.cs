/*
 * Door code data entry settings view, registered with the runtime and built either from a native
 * handle or from a decoded interface file.
 */
using Client;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DoorCodeDataEntrySettingsView")]
    public class DoorCodeDataEntrySettingsView : BaseView
    {
        public DoorCodeDataEntrySettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DoorCodeDataEntrySettingsView(Foundation.NSCoder coder) : base(coder)
        {
        }
    }
}
