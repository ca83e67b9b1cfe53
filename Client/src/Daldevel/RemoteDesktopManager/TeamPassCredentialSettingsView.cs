/*
 * Registers a plain view class with the Objective-C runtime so the TeamPass credential settings
 * nib can create it by name.
 */
using Client;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{

    [Register("TeamPassCredentialSettingsView")]
    public class TeamPassCredentialSettingsView : BaseView
    {
        public TeamPassCredentialSettingsView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public TeamPassCredentialSettingsView(NSCoder coder) : base(coder) { }

    }
}
