/*
 * Native view for the email authenticator configuration screen, registered by name so a nib can
 * create it; it adds nothing beyond its base view's behavior.
 */
namespace Daldevel.RemoteDesktopManager
{
    using AppKit;
    using Client;
    using Foundation;
    using System;

    [Register("EmailAuthenticatorConfigurationView")]
    public class EmailAuthenticatorConfigurationView : BaseView
    {
        public EmailAuthenticatorConfigurationView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EmailAuthenticatorConfigurationView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
