/*
 * Native view class for the LastPass credential settings screen. It adds no behaviour of its own;
 * its constructors only pass a native handle or a nib decoder through to BaseView.
 */
using System;

using Foundation;
using AppKit;

using Client;
using Daldevel.RemoteDesktopManager.Business;
using AppKitConstants = Client.AppkitConstants;

namespace Daldevel.RemoteDesktopManager
{
    public partial class LastPassCredentialSettingsView : BaseView
    {
        public LastPassCredentialSettingsView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public LastPassCredentialSettingsView(NSCoder coder)
            : base(coder)
        {
        }
    }
}
