/*
 * Shows an untrusted server certificate in a dialog and lets the user continue. The controller
 * takes the certificate as a native SecCertificate or as a managed X509 certificate, keeps its
 * native handle, and gives it to the CertificateView outlet in AwakeFromNib. Initialize subscribes
 * to that view's disclosure notification and Release unsubscribes. Between the two, expanding or
 * collapsing the certificate details resizes the scroll view through its height constraint.
 */
using System;
using AppKit;
using Foundation;
using Security;
using Client;
using Client.Messages;
using Client.Controls;
using Daldevel.NativeHelper;
using System.Security.Cryptography.X509Certificates;
using Client.Shortcuts;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("UntrustedCertificateView")]
	public class UntrustedCertificateView : BaseView
	{
		public UntrustedCertificateView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public UntrustedCertificateView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}

	[Register("UntrustedCertificateViewController")]
	public class UntrustedCertificateViewController : BaseViewController
	{
		/// <summary>
		/// The raw handle is kept (with the wrapper for managed certificates); IntPtr.Zero means no
		/// certificate, and AwakeFromNib then leaves the view empty.
		/// </summary>
		private readonly IntPtr certificateRef = IntPtr.Zero;

		/// <summary>
		/// Only the X509 constructors set this, because they create the wrapper themselves. The
		/// SecCertificate constructor stores just the caller's handle and leaves this null.
		/// </summary>
		private readonly SecCertificate nativeCertificate;

		bool alwaysTrust;

		[Export("alwaysTrust")]
		public bool AlwaysTrust
		{
			get
			{
				return alwaysTrust;
			}
			// The setter is private, and the KVO notifications around the write let bindings on
			// "alwaysTrust" pick up changes.
			private set
			{
				WillChangeValue("alwaysTrust");
				alwaysTrust = value;
				DidChangeValue("alwaysTrust");
			}
		}

		bool hideAlwaysTrust;

		[Export("hideAlwaysTrust")]
		public bool HideAlwaysTrust
		{
			get
			{
				return hideAlwaysTrust;
			}

			set
			{
				// The will/did notifications let bindings on "hideAlwaysTrust" refresh when this
				// is set from code.
				WillChangeValue("hideAlwaysTrust");
				hideAlwaysTrust = value;
				DidChangeValue("hideAlwaysTrust");
			}
		}

		[Outlet]
		CertificateView sfCertificateView { get; set; }

		[Outlet]
		NSScrollView sfCertificateViewScrollView { get; set; }

		[Outlet]
		NSLayoutConstraint sfCertificateViewScrollViewHeight { get; set; }

		public UntrustedCertificateViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public UntrustedCertificateViewController(NSCoder coder) : base(coder)
		{
		}

		public UntrustedCertificateViewController() : base("UntrustedCertificateViewController", NSBundle.MainBundle)
		{
		}

		public UntrustedCertificateViewController(SecCertificate certificate) : this()
		{
			if (certificate != null)
			{
				this.certificateRef = certificate.Handle;
			}
		}

		public UntrustedCertificateViewController(X509Certificate certificate) : this()
		{
			if (certificate != null)
			{
				this.nativeCertificate = new SecCertificate(certificate);
				this.certificateRef = nativeCertificate.Handle;
			}
		}

		public UntrustedCertificateViewController(X509Certificate2 certificate) : this()
		{
			if (certificate != null)
			{
				this.nativeCertificate = new SecCertificate(certificate);
				this.certificateRef = nativeCertificate.Handle;
			}
		}

		public UntrustedCertificateView View
		{
			get { return (UntrustedCertificateView)base.View; }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Only when hosted in a dialog is the OK button retitled to the continue text.
			if (DialogHost != null)
			{
				DialogHost.OKButton.Title = UIResources.butContinue;
			}

			if (certificateRef != IntPtr.Zero)
			{
				sfCertificateView.Certificate = certificateRef;
			}
		}

		public override bool Release()
		{
			// The observer is removed only after the base release succeeds, so a refused release
			// keeps the subscription made in Initialize.
			if (!base.Release())
			{
				return false;
			}

			NSNotificationCenter.DefaultCenter.RemoveObserver(this, "CertificateViewDisclosureStateDidChangeNotification", sfCertificateView);
			return true;
		}

		protected override void Initialize()
		{
			base.Initialize();
			// The observer is limited to sfCertificateView as sender, and Release must remove it
			// with the same name and object.
			NSNotificationCenter.DefaultCenter.AddObserver(this, new ObjCRuntime.Selector("disclosureStateDidChange"), new NSString("CertificateViewDisclosureStateDidChangeNotification"), sfCertificateView);
		}

		[Export("disclosureStateDidChange")]
		void disclosureStateDidChange()
		{
			// Expanded details get 482 points of height and the collapsed summary gets 110.
			if (sfCertificateView.DetailsDisclosed)
			{
				sfCertificateViewScrollViewHeight.Constant = 482;
			}
			else
			{
				sfCertificateViewScrollViewHeight.Constant = 110;
			}
		}

		void ReleaseDesignerOutlets()
		{
			// Each outlet is disposed and then nulled, so a repeated call skips outlets that are
			// already released.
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
	}
}
