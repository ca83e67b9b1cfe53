/*
 * Declares the native view class behind the email authenticator configuration screen, giving
 * AppKit the handle and NSCoder constructors it uses to recreate the view; it keeps no outlets to
 * release.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("EmailAuthenticatorConfigurationView")]
    public class EmailAuthenticatorConfigurationView : BaseView
    {
        #region Constructors

        public EmailAuthenticatorConfigurationView (IntPtr handle) : base (handle) { }

        [Export("initWithCoder:")]
        public EmailAuthenticatorConfigurationView(NSCoder coder) : base(coder)
        {
        }
        #endregion

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
