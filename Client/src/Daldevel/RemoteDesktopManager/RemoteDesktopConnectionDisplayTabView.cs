/*
 * Native view class for the RDP Display settings tab. Its constructors only pass a native handle
 * or a nib decoder through to BaseView.
 */
using System;

using Foundation;

using Client;

namespace Daldevel.RemoteDesktopManager
{
    public partial class RemoteDesktopConnectionDisplayTabView : BaseView
    {
        public RemoteDesktopConnectionDisplayTabView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RemoteDesktopConnectionDisplayTabView(NSCoder coder)
            : base(coder)
        {
        }
    }
}
