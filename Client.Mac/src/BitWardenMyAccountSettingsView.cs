/*
 * Declares a view class registered with the Objective-C runtime under its own name. Its handle and
 * coder constructors pass straight to BaseView.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(BitWardenMyAccountSettingsView))]
    public class BitWardenMyAccountSettingsView : BaseView
    {
        public BitWardenMyAccountSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BitWardenMyAccountSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
}
