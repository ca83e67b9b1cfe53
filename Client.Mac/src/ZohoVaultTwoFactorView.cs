/*
 * Registered native view type for the Zoho Vault two-factor panel, exposing only the handle and
 * coder constructors.
 */
using System;

using Foundation;
using AppKit;

using Client;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("ZohoVaultTwoFactorView")]
    public class ZohoVaultTwoFactorView : BaseView
    {
        public ZohoVaultTwoFactorView (IntPtr handle) : base (handle) { }
        [Export ("initWithCoder:")]
        public ZohoVaultTwoFactorView (NSCoder coder) : base (coder) { }
    }
}
