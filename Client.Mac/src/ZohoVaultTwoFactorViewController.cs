/*
 * Controller for the Zoho Vault two-factor prompt: it sets the header image and title when the nib
 * wakes and holds the one-time password in a KVO-compliant property for binding.
 */
using System;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager {
    [Register("ZohoVaultTwoFactorViewController")]
    public class ZohoVaultTwoFactorViewController : BaseViewController {

        string _oneTimePassword;

        /// <summary>
        /// Native-handle, coder and nib-name constructors; the parameterless one loads the nib of
        /// the same name from the main bundle.
        /// </summary>
        public ZohoVaultTwoFactorViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public ZohoVaultTwoFactorViewController(NSCoder coder) : base(coder) { }

        public ZohoVaultTwoFactorViewController() : base("ZohoVaultTwoFactorViewController", NSBundle.MainBundle) { }

        // Outlet
        [Outlet]
        HeaderView hvHeader { get; set; }

        // Dispose
        void Dispose()
        {
            // Disposes the header outlet once and clears it, so a second call does nothing.
            if (hvHeader != null) {
                hvHeader.Dispose();
                hvHeader = null;
            }
        }

        [Export ("oneTimePassword")]
        public string OneTimePassword {
            get {
                return _oneTimePassword;
            }
            // Will/did-change notifications let bound controls and observers see each new code.
            set {
                WillChangeValue("oneTimePassword");
                _oneTimePassword = value;
                DidChangeValue ("oneTimePassword");
            }
        }

        /// <summary>
        /// Casts the base view to the registered ZohoVaultTwoFactorView type.
        /// </summary>
        public new ZohoVaultTwoFactorView View => (ZohoVaultTwoFactorView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeader.Image = ImageResources.CredentialZohoVaultLarge;
            hvHeader.Title = UIResources.gbZohoVaultTwoFactor;
        }
    }
}
