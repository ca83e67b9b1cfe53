/*
 * View class registered with the Objective-C runtime so nibs can create it; both constructors only
 * forward to Client.BaseView.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(DPSCredentialsSettingView))]
    public class DPSCredentialsSettingView : Client.BaseView
    {
        public DPSCredentialsSettingView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DPSCredentialsSettingView(Foundation.NSCoder coder) : base(coder)
        {
        }
    }
}
