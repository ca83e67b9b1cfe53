/*
 * Native-backed view class for the RSA SecurID credential settings editor, registered under its
 * own name so nib loading can create it; it adds no behavior beyond its base.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using static Client.Enums;
using static Client.Resources;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RSASecurIDCredentialSettingsView")]
    public class RSASecurIDCredentialSettingsView : BaseView
    {
        public RSASecurIDCredentialSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RSASecurIDCredentialSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
}
