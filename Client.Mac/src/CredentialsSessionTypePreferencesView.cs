/*
 * AppKit view registered as CredentialsSessionTypePreferencesView, with constructors for
 * native-handle wrapping and nib decoding; it adds nothing to BaseView.
 */
using System;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{


    [Register("CredentialsSessionTypePreferencesView")]
    public class CredentialsSessionTypePreferencesView: BaseView
    {

        public CredentialsSessionTypePreferencesView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public CredentialsSessionTypePreferencesView(NSCoder coder) : base(coder) { }

    }
}
