/*
 * Native-backed view class for the RSA SecurID account settings editor, registered under its own
 * name so nib loading can create it; it adds no behavior beyond its base.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using static Client.Enums;
using static Client.Resources;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RSASecurIDMyAccountSettingsView")]
    public class RSASecurIDMyAccountSettingsView : BaseView
    {
        public RSASecurIDMyAccountSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RSASecurIDMyAccountSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
}
