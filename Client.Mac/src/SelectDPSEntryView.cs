/*
 * Registered view subclass adding only the constructors needed to create it from a native handle
 * or when unarchived by a coder.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectDPSEntryView")]
    public class SelectDPSEntryView : BaseView
    {
        public SelectDPSEntryView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectDPSEntryView(NSCoder coder) : base(coder)
        {
        }
    }
}
