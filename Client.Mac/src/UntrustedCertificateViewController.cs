/*
 * Shows a certificate in a CertificateView and resizes the view's scroll area when its details are
 * expanded or collapsed. Each certificate-taking constructor turns its input into a SecCertificate
 * and keeps its native handle. AwakeFromNib passes that handle to the view once the outlets are
 * connected. Initialize subscribes to the view's disclosure notification and Release unsubscribes
 * from it. A minimal ConnectionRootView is registered alongside.
 */
using System;

using AppKit;
using Client;
using Daldevel.NativeHelper;
using Foundation;
using Security;

using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("UntrustedCertificateViewController")]
	public class UntrustedCertificateViewController : BaseViewController
	{
		private CertificateView _sfCertificateView;
		private NSScrollView _sfCertificateViewScrollView;
		private NSLayoutConstraint _sfCertificateViewScrollViewHeight;
		/// <summary>
		/// Keeps the SecCertificate wrapper reachable for as long as its handle is stored in
		/// _certificatePointer.
		/// </summary>
		private SecCertificate _certificate;
		/// <summary>
		/// Stays IntPtr.Zero when no certificate was given, and AwakeFromNib then leaves the view's
		/// certificate unset.
		/// </summary>
		private IntPtr _certificatePointer = IntPtr.Zero;
		private bool _alwaysTrust;
		private bool _hideAlwaysTrust;

		public UntrustedCertificateViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public UntrustedCertificateViewController(NSCoder coder) : base(coder) { }

		public UntrustedCertificateViewController() : base("UntrustedCertificateViewController", NSBundle.MainBundle) { }

		/// <summary>
		/// A null certificate leaves both fields unset, so the view shows no certificate.
		/// </summary>
		public UntrustedCertificateViewController(SecCertificate certificate) : this()
		{
			if (certificate != null)
			{
				_certificate = certificate;
				_certificatePointer = certificate.Handle;
			}
		}

		public UntrustedCertificateViewController(System.Security.Cryptography.X509Certificates.X509Certificate certificate) : this()
		{
			if (certificate != null)
			{
				// Wraps the X509 certificate in a new SecCertificate so the view can use its
				// native handle.
				var secCertificate = new SecCertificate(certificate);

				_certificate = secCertificate;
				_certificatePointer = secCertificate.Handle;
			}
		}

		public UntrustedCertificateViewController(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate) : this()
		{
			if (certificate != null)
			{
				var secCertificate = new SecCertificate(certificate);

				_certificate = secCertificate;
				_certificatePointer = secCertificate.Handle;
			}
		}

		[Outlet]
		private CertificateView sfCertificateView
		{
			get
			{
				return _sfCertificateView;
			}
			set
			{
				_sfCertificateView = value;
			}
		}

		[Outlet]
		private NSScrollView sfCertificateViewScrollView
		{
			get
			{
				return _sfCertificateViewScrollView;
			}
			set
			{
				_sfCertificateViewScrollView = value;
			}
		}

		[Outlet]
		private NSLayoutConstraint sfCertificateViewScrollViewHeight
		{
			get
			{
				return _sfCertificateViewScrollViewHeight;
			}
			set
			{
				_sfCertificateViewScrollViewHeight = value;
			}
		}

		/// <summary>
		/// Disposes each connected outlet and clears it, skipping any that is already null.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (sfCertificateView != null)
			{
				sfCertificateView.Dispose();
				sfCertificateView = null;
			}

			if (sfCertificateViewScrollView != null)
			{
				sfCertificateViewScrollView.Dispose();
				sfCertificateViewScrollView = null;
			}

			if (sfCertificateViewScrollViewHeight != null)
			{
				sfCertificateViewScrollViewHeight.Dispose();
				sfCertificateViewScrollViewHeight = null;
			}
		}

		/// <summary>
		/// Runs when the disclosure notification registered in Initialize fires; the scroll view is
		/// set to 482 points tall when details are shown and 110 points tall when they are hidden.
		/// </summary>
		[Export("disclosureStateDidChange")]
		private void DisclosureStateDidChange()
		{
			if (sfCertificateView.DetailsDisclosed)
			{
				sfCertificateViewScrollViewHeight.Constant = 482;
			}
			else
			{
				sfCertificateViewScrollViewHeight.Constant = 110;
			}
		}

		[Export("alwaysTrust")]
		public bool AlwaysTrust
		{

			get
			{
				return _alwaysTrust;
			}
			private set
			{
				// Brackets the change with WillChangeValue and DidChangeValue so key-value
				// observers and bindings on "alwaysTrust" see the update.
				WillChangeValue("alwaysTrust");
				_alwaysTrust = value;
				DidChangeValue("alwaysTrust");
			}
		}

		[Export("hideAlwaysTrust")]
		public bool HideAlwaysTrust
		{

			get
			{
				return _hideAlwaysTrust;
			}
			set
			{
				WillChangeValue("hideAlwaysTrust");
				_hideAlwaysTrust = value;
				DidChangeValue("hideAlwaysTrust");
			}
		}

		/// <summary>
		/// Throws InvalidCastException if the loaded view is not an UntrustedCertificateView.
		/// </summary>
		public new UntrustedCertificateView View => (UntrustedCertificateView)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// DialogHost is null when the controller is not hosted in a dialog; otherwise the OK
			// button is relabeled with the continue text.
			if (DialogHost != null)
			{
				DialogHost.OKButton.Title = UIResources.butContinue;
			}

			if(_certificatePointer != IntPtr.Zero)
			{
				sfCertificateView.Certificate = _certificatePointer;
			}
		}

		/// Return true if this ViewController Class is sucessfully released from memory
		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			// Removes the observer added in Initialize, using the same name and sender, and only
			// once base.Release has succeeded.
			NSNotificationCenter.DefaultCenter.RemoveObserver(this, new NSString("CertificateViewDisclosureStateDidChangeNotification"), sfCertificateView);

			return true;
		}

		protected override void Initialize()
		{
			base.Initialize();

			// The selector string must match the Export name on DisclosureStateDidChange, or the
			// notification will not reach it.
			NSNotificationCenter.DefaultCenter.AddObserver(this, new ObjCRuntime.Selector("disclosureStateDidChange"), new NSString("CertificateViewDisclosureStateDidChangeNotification"), sfCertificateView);
		}
	}

	/// <summary>
	/// Registered under this name so it can be created from a nib; it has no members beyond its
	/// constructors.
	/// </summary>
	[Register("ConnectionRootView")]
	public class ConnectionRootView : BaseView, IFittedView
	{
		public ConnectionRootView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public ConnectionRootView(NSCoder coder) : base(coder) { }

		private void ReleaseDesignerOutlets()
		{

		}
	}
}
