/*
 * Empty view registered under LoginPasswordView so a nib can create it through its native-handle
 * or NSCoder constructor.
 */
using System;
using ApplicationKit.macOS;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("LoginPasswordView")]
    public class LoginPasswordView : Client.BaseView
    {
        public LoginPasswordView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public LoginPasswordView(NSCoder coder) : base(coder)
        {
        }

        private void UnregisterControl()
        {
        }
    }
}
