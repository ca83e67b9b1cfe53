/*
 * Drives a sign-in panel whose account, key and trust-device values reach the nib's controls
 * through key-value coding. Each exported setter wraps its store in WillChangeValue and
 * DidChangeValue, so bound controls and observers re-read the new value. When the nib has loaded,
 * AwakeFromNib fills the header outlet and, if a dialog host exists, binds the host's OK button to
 * the key property. The header outlet must be connected in the nib before AwakeFromNib runs.
 */
using System;

using AppKit;
using AppKit.Extension;
using Foundation;

using Client;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.Register ("GoogleAuthenticatorLoginViewController")]
	public class GoogleAuthenticatorLoginViewController : BaseViewController
	{
		string account = string.Empty;
		bool showTrustThisDevice = false;
		string key = string.Empty;
		bool trustThisDevice = false;
		
		public GoogleAuthenticatorLoginViewController (IntPtr handle) : base (handle)
		{
			
		}
		
		[global::Foundation.Export ("initWithCoder:")]
		public GoogleAuthenticatorLoginViewController (global::Foundation.NSCoder coder) : base (coder)
		{
		}
		
		/// <summary>
		/// Loads the nib of the same name from the main bundle.
		/// </summary>
		public GoogleAuthenticatorLoginViewController () : base ("GoogleAuthenticatorLoginViewController", NSBundle.MainBundle)
		{
		}
		
		[Export("account")]
		public string Account {
			get { return account; }
			set {
				WillChangeValue ("account");
				account = value; 
				DidChangeValue ("account");
			}
		}
		
		[Export("key")]
		public string Key {
			get { return key; }
			set {
				WillChangeValue ("key");
				key = value; 
				DidChangeValue ("key");
			}
		}

		/// <summary>
		/// Bindings and observers must use this exported key exactly as spelled; the notification
		/// calls below repeat it, and a different string would leave observers unnotified.
		/// </summary>
		[Export("showTrustThisDefice")]
		public bool ShowTrustThisDevice {
			get { return showTrustThisDevice; }
			set {
				WillChangeValue ("showTrustThisDefice");
				showTrustThisDevice = value;
				DidChangeValue ("showTrustThisDefice");
			}
		}

		[Export("trustThisDevice")]
		public bool TrustThisDevice {
			get { return trustThisDevice; }
			set {
				WillChangeValue ("trustThisDevice");
				trustThisDevice = value; 
				DidChangeValue ("trustThisDevice");
			}
		}

		/// <summary>
		/// A C# cast, so it throws InvalidCastException if the nib's root view is of another class.
		/// </summary>
		public new GoogleAuthenticatorLoginView View {
			get {
				return (GoogleAuthenticatorLoginView)base.View;
			}
		}

		[Outlet]
		HeaderView headerView { get; set; }
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			headerView.Title = UIResources.FrmGoogleAuthenticatorLogin_WizardTitle;
			headerView.Image = ImageResources.RibbonGoogleAuthenticatorLarge;

			// With no host there is no OK button to bind, and the panel still loads.
			if (DialogHost != null) {
				// OK's enabled state follows the transformer's result for the current key and
				// updates on each key change, because the setter posts change notices for "key".
				DialogHost.OKButton.Bind ("enabled", this, "key", NSDictionary.FromObjectAndKey (new StringNotNullOrEmptyValueTransformer (), AppkitConstants.NSValueTransformerBindingOption));
			}
		}

		void ReleaseDesignerOutlets ()
		{
			if (this.headerView != null)
			{
				this.headerView.Dispose ();
				this.headerView = null;
			}
		}
	}
}
