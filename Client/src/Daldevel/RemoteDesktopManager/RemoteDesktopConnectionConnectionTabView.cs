/*
 * Native view class for the RDP Connection settings tab. Its constructors only pass a native
 * handle or a nib decoder through to BaseView.
 */
using System;

using Foundation;

using Client;

namespace Daldevel.RemoteDesktopManager
{
    public partial class RemoteDesktopConnectionConnectionTabView : BaseView
    {
        public RemoteDesktopConnectionConnectionTabView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RemoteDesktopConnectionConnectionTabView(NSCoder coder)
            : base(coder)
        {
        }
    }
}
