/*
 * Controller for a nib-loaded two-factor view whose header is set in AwakeFromNib once outlets are
 * connected. OneTimePassword is exported under the KVO key "oneTimePassword" so that bound
 * controls can read and write it.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ZohoVaultTwoFactorViewController")]
    public class ZohoVaultTwoFactorViewController : BaseViewController
    {
        public ZohoVaultTwoFactorViewController(IntPtr handle) : base(handle)
        { }

        [Export("initWithCoder:")]
		public ZohoVaultTwoFactorViewController (NSCoder coder) : base (coder)
        { }

        public ZohoVaultTwoFactorViewController() : base("ZohoVaultTwoFactorView", NSBundle.MainBundle)
        { }

        private string _OneTimePassword;

        [Export("oneTimePassword")]
        public string OneTimePassword
		{
            get { return _OneTimePassword; }

            set
            {
                // The change notifications around the assignment let bound controls refresh when
                // code sets the password.
                WillChangeValue("oneTimePassword");
                _OneTimePassword = value;
                DidChangeValue("oneTimePassword");
            }
        }

        public new ZohoVaultTwoFactorView View
        {
            // The cast throws if the loaded view is not a ZohoVaultTwoFactorView.
            get { return (ZohoVaultTwoFactorView)base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeader.Image = ImageResources.CredentialZohoVaultLarge;
            hvHeader.Title = UIResources.gbZohoVaultTwoFactor;
        }

        [Outlet]
        HeaderView hvHeader { get; set; }

        void ReleaseDesignerOutlets()
        {
            // The null check lets this run more than once without disposing the header twice.
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }
        }
    }
}
