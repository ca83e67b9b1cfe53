/*
 * Drives a dialog page that enrolls an authenticator. Initialize generates a raw secret, stores
 * its Base32 form in Key and sets AccountName, and AwakeFromNib then turns the application name,
 * account and Key into SecretCodeImage. CanConfigureLater and ValidationCode each recompute
 * CanSave, and the host's OK button is bound to CanSave's key. A checkbox created in code is
 * handed to the host through AdditionalDialogControls, bound to CanConfigureLater, and visible
 * only when the constructor allows deferring. OnBeforeOKClick accepts a visible, checked deferral;
 * otherwise it checks the typed code against the raw secret.
 */
using System;
using System.Collections.Generic;
using A = Dragon.fb13f0b0d7b55b9d17e04002318d0547;
using Dragon;
using OpenTK;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using AppKit;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("GoogleAuthenticatorConfigurationViewController")]
	public partial class GoogleAuthenticatorConfigurationViewController : BaseViewController
	{
		/// <summary>
		/// Created together with the controller, so the constructor can set its visibility;
		/// AwakeFromNib sets up the rest of it.
		/// </summary>
		readonly NSButton configureLaterButton = new NSButton();

		public GoogleAuthenticatorConfigurationViewController (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public GoogleAuthenticatorConfigurationViewController(NSCoder coder)
			: base(coder)
		{
		}

		public GoogleAuthenticatorConfigurationViewController(bool canConfigureLater = false)
			: base(A.cdb4e4dafdd283303a7a2ae4ad7df810c(96293), NSBundle.MainBundle)
		{
			// Only visibility is set here; the CanConfigureLater property starts false and is
			// driven by the checkbox binding made in AwakeFromNib.
			configureLaterButton.Hidden = !canConfigureLater;
		}

		[Outlet]
		HeaderView headerView { get; set; }

		[Outlet]
		NSImageView ivSecretCode { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}

			if (ivSecretCode != null) {
				ivSecretCode.Dispose ();
				ivSecretCode = null;
			}
		}

		string accountName;
		[Export("account")]
		public string AccountName
		{
			get { return accountName; }
			set {
				WillChangeValue(A.cdb4e4dafdd283303a7a2ae4ad7df810c(61101));
				accountName = value;
				DidChangeValue(A.cdb4e4dafdd283303a7a2ae4ad7df810c(61101));
			}
		}

		/// <summary>
		/// Builds a new array on each call, but it always holds the same button instance, so the
		/// host gets the one checkbox configured here.
		/// </summary>
		public override IEnumerable<NSControl> AdditionalDialogControls => new[] { configureLaterButton };

		bool canConfigureLater;
		[Export("canConfigureLater")]
		public bool CanConfigureLater
		{
			get { return canConfigureLater; }
			private set {
				WillChangeValue(A.cdb4e4dafdd283303a7a2ae4ad7df810c(96045));
				canConfigureLater = value;
				// Deferring always allows saving; otherwise saving needs a non-empty code.
				// Example: with the box unchecked and ValidationCode "", CanSave is false; once
				// ValidationCode becomes "123456", the ValidationCode setter makes it true.
				CanSave = canConfigureLater ? true : !string.IsNullOrEmpty(ValidationCode);
				DidChangeValue(A.cdb4e4dafdd283303a7a2ae4ad7df810c(96045));
			}
		}

		string key;
		[Export("key")]
		string Key
		{
			get { return key; }
			set {
				WillChangeValue(A.cdb4e4dafdd283303a7a2ae4ad7df810c(61116));
				key = value;
				DidChangeValue(A.cdb4e4dafdd283303a7a2ae4ad7df810c(61116));
			}
		}

		string rawKey;
		/// <summary>
		/// Holds the unencoded secret from GenerateSecret; OnBeforeOKClick validates against this
		/// value, not against the Base32 Key.
		/// </summary>
		public string RawKey
		{
			get { return rawKey; }
		}

		NSImage secretCodeImage;
		[Export("secretCodeImage")]
		NSImage SecretCodeImage
		{
			get { return secretCodeImage; }
			set {
				WillChangeValue(A.cdb4e4dafdd283303a7a2ae4ad7df810c(96173));
				secretCodeImage = value;
				DidChangeValue(A.cdb4e4dafdd283303a7a2ae4ad7df810c(96173));
			}
		}

		string validationCode;
		[Export("validationCode")]
		public string ValidationCode
		{
			get { return validationCode; }
			private set {
				WillChangeValue(A.cdb4e4dafdd283303a7a2ae4ad7df810c(96144));
				validationCode = value;
				// Applies the same rule as the CanConfigureLater setter, so CanSave follows
				// whichever of the two values changed last.
				CanSave = canConfigureLater ? true : !string.IsNullOrEmpty(ValidationCode);
				DidChangeValue(A.cdb4e4dafdd283303a7a2ae4ad7df810c(96144));
			}
		}

		public new GoogleAuthenticatorConfigurationView View { get { return (GoogleAuthenticatorConfigurationView)base.View; } }

		bool canSave;
		[Export ("canSave")]
		bool CanSave
		{
			get { return canSave; }
			set {
				WillChangeValue(A.cdb4e4dafdd283303a7a2ae4ad7df810c(96080));
				canSave = value;
				DidChangeValue(A.cdb4e4dafdd283303a7a2ae4ad7df810c(96080));
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			headerView.Title = Properties.UIResources.FrmGoogleAuthenticatorConfiguration_WizardTitle;
			headerView.Image = ImageResources.RibbonGoogleAuthenticatorLarge;
			
			DialogHost.OKButton.Title = Properties.UIResources.butValidate;
			// Binds to the same key that CanSave announces in its change notifications, so the OK
			// button follows CanSave.
			DialogHost.OKButton.Bind(new NSString(A.cdb4e4dafdd283303a7a2ae4ad7df810c(886)), this, A.cdb4e4dafdd283303a7a2ae4ad7df810c(96080), ObjectHelper.NSDictionaryEmpty);
			
			configureLaterButton.SetButtonType(NSButtonType.Switch);
			configureLaterButton.Title = Properties.UIResources.lblConfigureLaterByUser;
			// Binds to the key CanConfigureLater announces, so toggling the checkbox changes the
			// deferral and, through that setter, CanSave.
			configureLaterButton.Bind(new NSString(A.cdb4e4dafdd283303a7a2ae4ad7df810c(1416)), this, A.cdb4e4dafdd283303a7a2ae4ad7df810c(96045), ObjectHelper.NSDictionaryEmpty);
            
			// Reads AccountName and Key, so Initialize must already have set them for the image to
			// show the generated secret.
			var image = GetSecretCodeImage(Kernel.ApplicationService.ApplicationName, AccountName, Key);
			SecretCodeImage = image;
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// A hidden checkbox means deferral was not offered, so CanConfigureLater is ignored
			// and the code must validate.
			if (!configureLaterButton.Hidden)
			{
				if (CanConfigureLater)
				{
					return true;
				}
			}

            // On failure a message is shown and false is returned; a valid code falls through to
            // true.
            if (!GoogleAuthenticatorManager.IsValid(rawKey, ValidationCode, 1))
            {
                Kernel.UIService.ShowMessage(Properties.MsgResources.UnableToValidateYourEmailAuthenticator);
                return false;
            }
            
            return true;
		}

		protected override void Initialize()
		{
			base.Initialize();
            // A new secret is generated each time Initialize runs, and Key is always derived from
            // this rawKey, so the two stay paired.
            rawKey = GoogleAuthenticatorManager.GenerateSecret();
            Key = GoogleAuthenticatorManager.GetBase32Secret(rawKey);
			AccountName = GoogleAuthenticatorTwoFactorDescriptor.AccountName;
		}
	}
}
