/*
 * Registers this view class with the Objective-C runtime under that name, adding only the
 * constructors needed to create it natively or from a nib.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ProxyGeneralPreferencesView")]
    public class ProxyGeneralPreferencesView : Client.BaseView
    {
        public ProxyGeneralPreferencesView(nint handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ProxyGeneralPreferencesView(NSCoder coder)
            : base(coder)
        {
        }

    }
}
