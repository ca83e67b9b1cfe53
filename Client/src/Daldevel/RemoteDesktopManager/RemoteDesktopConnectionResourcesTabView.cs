/*
 * Native view class for the RDP Resources settings tab. Its constructors only pass a native handle
 * or a nib decoder through to BaseView.
 */
using System;

using Foundation;

using Client;

namespace Daldevel.RemoteDesktopManager
{
    public partial class RemoteDesktopConnectionResourcesTabView : BaseView
    {
        public RemoteDesktopConnectionResourcesTabView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RemoteDesktopConnectionResourcesTabView(NSCoder coder)
            : base(coder)
        {
        }
    }
}
