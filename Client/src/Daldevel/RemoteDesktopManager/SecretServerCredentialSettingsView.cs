using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SecretServerCredentialSettingsView")]
    public partial class SecretServerCredentialSettingsView : Client.BaseView
    {
        /// <summary>
        /// Native wrap constructor; the registered name "SecretServerCredentialSettingsView" must
        /// match the nib.
        /// </summary>
        public SecretServerCredentialSettingsView(IntPtr handle) : base(handle)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

        /// <exclude />
        [Export("initWithCoder:")]
        public SecretServerCredentialSettingsView(NSCoder coder) : base(coder)
        {
            // Note: this .ctor should not contain any initialization logic.
        }
    }
}
