using System;
using Foundation;
using ObjCRuntime;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PasswordstateCredentialSettingsView")]
    public class PasswordstateCredentialSettingsView : BaseView
    {
        public PasswordstateCredentialSettingsView(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PasswordstateCredentialSettingsView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
