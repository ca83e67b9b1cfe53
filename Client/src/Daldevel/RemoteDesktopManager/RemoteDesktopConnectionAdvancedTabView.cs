/*
 * Native view class for the RDP Advanced settings tab. Its constructors only pass a native handle
 * or a nib decoder through to BaseView.
 */
using System;

using Foundation;

using Client;

namespace Daldevel.RemoteDesktopManager
{
    public partial class RemoteDesktopConnectionAdvancedTabView : BaseView
    {
        public RemoteDesktopConnectionAdvancedTabView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RemoteDesktopConnectionAdvancedTabView(NSCoder coder)
            : base(coder)
        {
        }
    }
}
