/*
 * Controller for a dialog that asks for a LastPass second-factor code. Its main constructor loads
 * its interface by its own class name from the main bundle and records which second-factor method
 * is in use. Once the interface loads, it sets the header image and title, then a method-specific
 * image and label. Key and KeyLabel raise key-value change notices so that AppKit bindings see
 * edits. The hosting dialog's OK button is bound to key through a transformer that turns the key
 * into the button's enabled state.
 */
using System;

using Foundation;
using AppKit;
using Daldevel.LastPassManagement.Ui;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client
{
    [Register("LastPassTwoFactorAuthenticationViewController")]
    public class LastPassTwoFactorAuthenticationViewController : BaseViewController
	{
        /// <summary>
        /// Set only by the method constructor; the handle and coder constructors leave it at its
        /// default value.
        /// </summary>
        private readonly SecondFactorMethod _authenticationType;
        private string _key;

        public LastPassTwoFactorAuthenticationViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public LastPassTwoFactorAuthenticationViewController(NSCoder coder) : base(coder)
        {
        }

        public LastPassTwoFactorAuthenticationViewController(SecondFactorMethod authenticationType) : base(nameof(LastPassTwoFactorAuthenticationViewController), NSBundle.MainBundle)
        {
            _authenticationType = authenticationType;
        }

        [Export("key")]
        public string Key
        {
            get { return _key; }
            set
            {
                // The Will/Did change notices let bound controls, such as the OK button, react to
                // the new value.
                WillChangeValue("key");
                _key = value;
                DidChangeValue("key");
            }
        }

        public new LastPassTwoFactorAuthenticationView View
        {
            get { return (LastPassTwoFactorAuthenticationView)base.View; }
        }

        [Export("keyLabel")]
        string KeyLabel
        {
            get { return _keyLabel; }
            set
            {
                // These notices let a control bound to keyLabel pick up the label text set in
                // AwakeFromNib.
                WillChangeValue("keyLabel");
                _keyLabel = value;
                DidChangeValue("keyLabel");
            }
        }
        private string _keyLabel;

        [Outlet]
        HeaderView hvHeaderView { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Without a dialog host, no OK button binding is made.
            if (DialogHost != null)
            {
                // Special Binding for OK Button
                DialogHost.OKButton.Bind(new NSString("enabled"), this, "key", NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            }

            hvHeaderView.Image = ImageResources.RibbonTwoFactorLarge;
            hvHeaderView.Title = UIResources.FrmLastPassTwoFactorMessage_WizardTitle;
            // Any other method keeps the generic header image set above and leaves KeyLabel unset.
            switch (_authenticationType)
            {
                case SecondFactorMethod.GoogleAuthenticator:
                    hvHeaderView.ImageBackgroundVisible = true;
                    hvHeaderView.Image = ImageResources.DashboardGoogleDriveLarge;
                    KeyLabel = BusinessResources.LastPassTwoFactorAuthenticationType_GoogleAuthenticator;
                    break;
                case SecondFactorMethod.Yubikey:
                    hvHeaderView.ImageBackgroundVisible = true;
                    hvHeaderView.Image = ImageResources.DashboardYubikeyLarge;
                    KeyLabel = BusinessResources.LastPassTwoFactorAuthenticationType_Yubikey;
                    break;
            }
        }

        /// <summary>
        /// Clearing the field after disposing makes a second call do nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }
    }
}
