/*
 * Sets up a time-based one-time password as a second factor. Initialize makes a random secret,
 * keeps the raw form for checking codes and a Base32 form for display. AwakeFromNib turns the
 * Base32 key and account name into a QR code image for an authenticator app to scan.
 * OnBeforeOKClick accepts the dialog only when the typed code matches the raw secret, or when the
 * visible "configure later" checkbox is ticked. The exported properties raise will/did-change
 * notifications so nib bindings follow them. canSave is recomputed whenever CanConfigureLater or
 * ValidationCode changes, and it drives the OK button's enabled state.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using CoreGraphics;
using CoreImage;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
    [Register("GoogleAuthenticatorConfigurationView")]
    public class GoogleAuthenticatorConfigurationView : BaseView
    {
        public GoogleAuthenticatorConfigurationView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public GoogleAuthenticatorConfigurationView(NSCoder coder) : base(coder)
        {
        }
    }

    [Register("GoogleAuthenticatorConfigurationViewController")]
    public class GoogleAuthenticatorConfigurationViewController : BaseViewController
    {
        public GoogleAuthenticatorConfigurationViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public GoogleAuthenticatorConfigurationViewController(NSCoder coder) : base(coder)
        {
        }

        public GoogleAuthenticatorConfigurationViewController(bool canConfigureLater = false) : base(nameof(GoogleAuthenticatorConfigurationViewController), NSBundle.MainBundle)
        {
            // Field initializers run before the base constructor, so the checkbox already exists
            // here. It stays hidden unless deferral is allowed, and OnBeforeOKClick ignores
            // CanConfigureLater while it is hidden.
            this.canConfigureLater.Hidden = !canConfigureLater;
        }

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private NSImageView ivSecretCode { get; set; }

        [Export("account")]
        public string AccountName
        {
            get => accountName;
            set
            {
                WillChangeValue(nameof(AccountName));
                accountName = value;
                DidChangeValue(nameof(AccountName));
            }
        }

        /// <summary>
        /// Builds a new array on each read, handing the host the checkbox created in code rather
        /// than one from the nib.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { canConfigureLater };


        [Export("canConfigureLater")]
        public bool CanConfigureLater
        {
            get => canConfigureLater_;
            private set
            {
                WillChangeValue(nameof(CanConfigureLater));
                canConfigureLater_ = value;
                // For example, with deferral off and ValidationCode empty, canSave becomes false
                // and the bound OK button is disabled. canSave starts false, and only this setter
                // and the ValidationCode setter change it.
                canSave = canConfigureLater_ || !string.IsNullOrEmpty(ValidationCode);
                DidChangeValue(nameof(CanConfigureLater));
            }
        }

        public string RawKey => rawKey;

        [Export("validationCode")]
        public string ValidationCode
        {
            get => validationCode;
            private set
            {
                WillChangeValue(nameof(ValidationCode));
                validationCode = value;
                canSave = canConfigureLater_ || !string.IsNullOrEmpty(ValidationCode);
                DidChangeValue(nameof(ValidationCode));
            }
        }

        public new GoogleAuthenticatorConfigurationView View => (GoogleAuthenticatorConfigurationView)base.View;

        [Export("canSave")]
        private bool canSave
        {
            get => canSave_;
            set
            {
                WillChangeValue(nameof(canSave));
                canSave_ = value;
                DidChangeValue(nameof(canSave));
            }
        }

        [Export("key")]
        private string key
        {
            get => key_;
            set
            {
                WillChangeValue(nameof(key));
                key_ = value;
                DidChangeValue(nameof(key));
            }
        }

        [Export("secretCodeImage")]
        private NSImage secretCodeImage
        {
            get => secretCodeImage_;
            set
            {
                WillChangeValue(nameof(secretCodeImage));
                secretCodeImage_ = value;
                DidChangeValue(nameof(secretCodeImage));
            }
        }

        private string accountName;
        private string validationCode;
        private string rawKey;

        private bool canConfigureLater_;
        private bool canSave_;
        private string key_;
        private NSImage secretCodeImage_;

        private readonly NSButton canConfigureLater = new NSButton();

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = Properties.UIResources.FrmGoogleAuthenticatorConfiguration_WizardTitle;
            headerView.Image = Managers.ImageResources.RibbonGoogleAuthenticatorLarge;

            DialogHost.OKButton.Title = Properties.UIResources.butValidate;
            // The OK button's "enabled" binding follows canSave, so it greys out until a code is
            // typed or deferral is ticked.
            DialogHost.OKButton.Bind("enabled".ToNSString(), this, nameof(canSave), ObjectHelper.NSDictionaryEmpty);

            canConfigureLater.SetButtonType(NSButtonType.Switch);
            canConfigureLater.Title = Properties.UIResources.lblConfigureLaterByUser;
            // The key path matches the exported CanConfigureLater, so toggling the checkbox goes
            // through that setter and recomputes canSave.
            canConfigureLater.Bind("value".ToNSString(), this, "canConfigureLater", ObjectHelper.NSDictionaryEmpty);

            // key and AccountName must already be set by Initialize at this point. The image is
            // built once, and no shown code assigns key again afterwards.
            var image = GenerateSecretCodeImage(ApplicationService.ApplicationName, AccountName, key);
            secretCodeImage = image;
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick()) return false;

            // A ticked checkbox only skips validation while it is visible.
            if (!canConfigureLater.Hidden && CanConfigureLater)
                return true;

            // The code is checked against rawKey, not the Base32 key shown to the user.
            if (!GoogleAuthenticatorManager.IsValid(rawKey, ValidationCode, 1))
            {
                UIService.ShowMessage(MsgResources.UnableToValidateYourGoogleAuthenticator);
                return false;
            }

            return true;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // rawKey is kept for validation, while its Base32 encoding in key feeds the bindings
            // and the QR code.
            rawKey =  GoogleAuthenticatorManager.GenerateSecret();
            key = GoogleAuthenticatorManager.GetBase32Secret(rawKey);
            AccountName = GoogleAuthenticatorTwoFactorDescriptor.AccountName;
        }

        /// <summary>
        /// Scrubs the account name and builds an otpauth TOTP URI in which appName serves as both
        /// the label prefix and the issuer parameter, with every part URL-encoded. It renders the
        /// URI with Core Image's QR generator at correction level "M" and scales the result to
        /// about 200 by 200.
        /// </summary>
        private static NSImage GenerateSecretCodeImage(string appName, string accountName, string secret)
        {
            accountName = GoogleAuthenticatorManager.ScrubAccountName(accountName);
            var qrImageUrl = string.Format("otpauth://totp/{0}:{1}?secret={2}&issuer={0}&algorithm=SHA1", appName.EncodeURL(), accountName.EncodeURL(), secret.EncodeURL());

            var filter = new CIQRCodeGenerator { Message = NSData.FromString(qrImageUrl), CorrectionLevel = "M" };
            var qrImage = filter.OutputImage;

            // scale the image
            var scaleX = 200 / qrImage.Extent.Width;
            // The scale factors stretch the QR code's own pixel size to 200. For example, an
            // output 25 wide gives scaleX = 200 / 25 = 8.
            var scaleY = 200 / qrImage.Extent.Height;
            var transform = CGAffineTransform.MakeScale(scaleX, scaleY);
            var nsImageRep = NSCIImageRep.FromCIImage(qrImage.ImageByApplyingTransform(transform));
            // The NSImage takes the size of the scaled representation, so it displays at that
            // size.
            var nsImage = new NSImage(nsImageRep.Size);
            nsImage.AddRepresentation(nsImageRep);

            return nsImage;
        }

        /// <summary>
        /// Disposes and nulls each outlet. The null checks make a repeat call do nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (ivSecretCode != null)
            {
                ivSecretCode.Dispose();
                ivSecretCode = null;
            }
        }
    }
}
