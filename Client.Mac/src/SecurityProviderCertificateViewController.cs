/*
 * Dialog page for choosing a keychain certificate for the security provider, keeping the chosen
 * thumbprint in a KVO-observable property. The select button opens KeychainManager's picker, whose
 * callback assigns Thumbprint through ThreadManager; each assignment re-evaluates the host's OK
 * button. When OK is pressed, OnBeforeOKClick rejects thumbprints that fail validation or whose
 * certificate has no private key. AwakeFromNib fills the header and sets the initial OK state.
 */
using System;

using AppKit;
using Foundation;
using System.CodeDom.Compiler;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Core.Graphics;
using MessageDialog = Daldevel.RemoteDesktopManager.MessageHelper;

namespace Daldevel.RemoteDesktopManager
{
	[Register(nameof(SecurityProviderCertificateView))]
	public class SecurityProviderCertificateView: BaseView
	{
		public SecurityProviderCertificateView(IntPtr handle) : base (handle) { }

		[Export("initWithCoder:")]
		public SecurityProviderCertificateView(NSCoder coder) : base (coder) { }

		void ClearBinding()
		{ }
	}

	[Register(nameof(SecurityProviderCertificateViewController))]
	public class SecurityProviderCertificateViewController : BaseViewController
	{
		public SecurityProviderCertificateViewController(IntPtr handle) : base (handle) { }

		[Export("initWithCoder:")]
		public SecurityProviderCertificateViewController(NSCoder coder) : base (coder) { }

		public SecurityProviderCertificateViewController() : base (nameof(SecurityProviderCertificateViewController), NSBundle.MainBundle) { }

		[Outlet]
		HeaderView hvHeaderView { get; set; }

		[Action("butSelectCertificateClick:")]
		void ButtonSelectCertificateClick(NSObject obj)
		{
			// The picker's callback does not set the field directly; it assigns Thumbprint through
			// ThreadManager.Invoke, so the setter's KVO notifications and OK-button update go
			// through that dispatcher.
			KeychainManager.SelectCertificate(View.Window, UIResources.FrmSecurityProviderCertificate_WizardTitle, thumbprint => ThreadManager.Invoke(() => Thumbprint = thumbprint, false, false));
		}

		void ClearBinding()
		{
			// Disposes the header outlet and nulls it, so a repeated call does nothing.
			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
		}

		[Export("thumbprint")]
		public string Thumbprint
		{
			get
			{
				// Null and empty both come back as string.Empty, so callers and bindings never
				// receive null.
				if (!string.IsNullOrEmpty(thumbprintField))
				{
					return thumbprintField;
				}		
				return string.Empty;
			}
			set
			{
				// The assignment is bracketed by the KVO change calls so bound controls refresh,
				// and the OK button is updated before observers are told of the change.
				WillChangeValue("thumbprint");
				thumbprintField = value;
				UpdateOKButton();
				DidChangeValue("thumbprint");
			}
		}

		new public SecurityProviderCertificateView View
		{
			get { return (SecurityProviderCertificateView)base.View; }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Image = ImageResources.RibbonSecurityProviderLarge;
			hvHeaderView.Title = UIResources.FrmSecurityProviderCertificate_WizardTitle;

			UpdateOKButton();
		}

		public override bool OnBeforeOKClick()
		{
			// Checks run in order: base validation, then thumbprint validity, then the private
			// key; the first failure shows its error and returns false, which keeps the dialog
			// open.
			if (!base.OnBeforeOKClick()) return false;
			if (!KeychainManager.IsValidateCertificate(Thumbprint))
			{
				MessageDialog.ShowError(MsgResources.InvalidCertificateThumbprintSpecified);
				return false;
			}
			if (!KeychainManager.IsCertificateHasPrivateKey(Thumbprint))
			{
				MessageDialog.ShowError(MsgResources.InvalidCertificateNoPrivateKeyFound);
				return false;
			}
			return true;
		}

		void UpdateOKButton()
		{
			// Before the page is hosted DialogHost is null and the button is left alone;
			// AwakeFromNib calls this again once the page exists.
			if (DialogHost != null)
			{
				DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(Thumbprint);
			}
		}

		private string thumbprintField;
	}
}
