/*
 * Supplies the native view class loaded from the "PMProCredentialSettingsView" nib. Both of its
 * constructors only forward the native handle or coder to BaseView.
 */
using System;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PMProCredentialSettingsView")]
    public class PMProCredentialSettingsView : BaseView
    {
        public PMProCredentialSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PMProCredentialSettingsView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
