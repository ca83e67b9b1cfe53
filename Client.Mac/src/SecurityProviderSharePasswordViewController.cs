/*
 * Dialog page for entering a shared passphrase and its confirmation. AwakeFromNib binds the
 * passphrase text field and the quality meter to the KVO key "password", so typing flows into
 * Password. The Password and passwordConfirmation setters each re-evaluate the OK button. OK is
 * enabled, and OnBeforeOKClick passes, only while both strings are equal.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register(nameof(SecurityProviderSharePasswordView))]
	public class SecurityProviderSharePasswordView: BaseView
	{
		public SecurityProviderSharePasswordView(IntPtr handle) : base (handle) { }

		[Export("initWithCoder:")]
		public SecurityProviderSharePasswordView(NSCoder coder) : base (coder) { }

		void ClearBinding()
		{ }
	}

	[Register(nameof(SecurityProviderSharePasswordViewController))]
	public class SecurityProviderSharePasswordViewController : BaseViewController
	{
		public SecurityProviderSharePasswordViewController(IntPtr handle) : base (handle) { }

		[Export("initWithCoder:")]
		public SecurityProviderSharePasswordViewController(NSCoder coder) : base (coder) { }

		public SecurityProviderSharePasswordViewController() : base (nameof(SecurityProviderSharePasswordViewController), NSBundle.MainBundle) { }

		[Outlet]
		HeaderView hvHeaderView { get; set; }

		[Outlet]
		PasswordQualityView pqPasswordQuality { get; set; }

		[Outlet]
		RDMPasswordView pvPassphrase { get; set; }

		void ClearBinding()
		{
			// Disposes and nulls each outlet that is still set, so a repeated call does nothing.
			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}

			if (pvPassphrase != null)
			{
				pvPassphrase.Dispose();
				pvPassphrase = null;
			}

			if (pqPasswordQuality != null)
			{
				pqPasswordQuality.Dispose();
				pqPasswordQuality = null;
			}
		}


		[Export("password")]
		public string Password
		{
			get
			{
				// A null field is reported as string.Empty; passwordConfirmation has no such
				// mapping and can return null.
				if (passwordField != null)
				{
					return passwordField;
				}
				return string.Empty;
			}
			set
			{
				// The KVO change calls let the bound quality meter see the new value;
				// UpdateOKButton runs in between so the OK state follows each edit.
				WillChangeValue("password");
				passwordField = value;
				UpdateOKButton();
				DidChangeValue("password");
			}
		}

		new public SecurityProviderSharePasswordView View
		{
			get { return (SecurityProviderSharePasswordView)base.View; }
		}

		[Export("passwordConfirmation")]
		string passwordConfirmation
		{
			get { return passwordConfirmationField; }
			set
			{
				// A change here re-evaluates OK as well, so the button reacts to edits in either
				// field.
				WillChangeValue("passwordConfirmation");
				passwordConfirmationField = value;
				UpdateOKButton();
				DidChangeValue("passwordConfirmation");
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Image = ImageResources.RibbonSecurityProviderLarge;
			hvHeaderView.Title = UIResources.FrmSecurityProviderSharePassword_WizardTitle;

			// With continuous updates turned on, every keystroke is pushed into Password instead
			// of only on commit, so the meter and the OK button follow the typing.
			pvPassphrase.TextField.Bind(AppkitConstants.NSValueBinding, this, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			// The quality meter reads the same "password" key with no binding options.
			pqPasswordQuality.Bind(AppkitConstants.NSValueBinding, this, "password", ObjectHelper.NSDictionaryEmpty);
			UpdateOKButton();
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick()) return false;
			// Same equality rule as the button; a mismatch returns false and shows no message.
			return Password == passwordConfirmation;
		}

		void UpdateOKButton()
		{
			if (DialogHost != null)
			{
				// Example: before any input Password gives "" while passwordConfirmation is null,
				// so "" == null is false and OK stays disabled; typing "abc" in both makes them
				// equal and enables it.
				DialogHost.OKButton.Enabled = Password == passwordConfirmation;
			}
		}

		private string passwordField;

		private string passwordConfirmationField;
	}
}
