/*
 * Declares the registered view class, created from a nib by name through its handle or coder
 * constructor, with no behavior beyond Client.BaseView.
 */
using System;

using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CyberArkCredentialSettingsView")]
    public class CyberArkCredentialSettingsView : Client.BaseView
    {
        public CyberArkCredentialSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CyberArkCredentialSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
}
