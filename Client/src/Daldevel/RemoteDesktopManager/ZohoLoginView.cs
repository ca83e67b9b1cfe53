/*
 * Declares a view registered with the Objective-C runtime that has only the handle and nib
 * constructors the runtime uses to create it, plus an empty outlet-release method.
 */
using System;
using AppKit;
using Client.Scaffolds;
using Core;
using Foundation;
using PasswordManagerAccess.ZohoVault;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;


namespace Daldevel.RemoteDesktopManager
{
    [Register("ZohoLoginView")]
    public class ZohoLoginView : Client.BaseView
    {
        public ZohoLoginView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ZohoLoginView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
