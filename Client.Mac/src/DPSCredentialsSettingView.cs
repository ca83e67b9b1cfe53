/*
 * Registered native view subclass with only the constructors needed to create it from a native
 * handle or when unarchived by a coder.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DPSCredentialsSettingView")]
    public class DPSCredentialsSettingView : BaseView
    {
        public DPSCredentialsSettingView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DPSCredentialsSettingView(NSCoder coder) : base(coder)
        {
        }
    }
}
