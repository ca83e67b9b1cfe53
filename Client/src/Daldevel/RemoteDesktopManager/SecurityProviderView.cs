/*
 * Root view of the security provider dialog; it only forwards native-handle and NSCoder
 * construction to BaseView.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public partial class SecurityProviderView : BaseView
    {
        public SecurityProviderView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SecurityProviderView(NSCoder coder) : base(coder)
        {
        }
    }
}
