/*
 * Registers a native view class under the Objective-C name ChangeMasterPasswordView and passes
 * both the handle and NSCoder construction paths straight to BaseView.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Client
{
    [Register ("ChangeMasterPasswordView")]
    public class ChangeMasterPasswordView : BaseView
    {
        public ChangeMasterPasswordView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ChangeMasterPasswordView(NSCoder coder)
            : base(coder)
        {
        }
    }
}
