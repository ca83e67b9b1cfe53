/*
 * Drives a dialog page that shows a branded header and holds a key-value observable password.
 * Waking from the nib fills the header and, when a dialog host is present, relabels the host's OK
 * button and binds its enabled state to the "password" key.
 */
using Foundation;
using AppKit;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("RoyalTSImportPasswordViewController")]
	public class RoyalTSImportPasswordViewController : Client.BaseViewController
	{
		public RoyalTSImportPasswordViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public RoyalTSImportPasswordViewController (NSCoder coder) : base (coder)
		{
		}

		public RoyalTSImportPasswordViewController () : base ("RoyalTSImportPasswordViewController", NSBundle.MainBundle)
		{
		}

		[Outlet]
		Client.HeaderView hvHeaderView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (hvHeaderView != null) {
				hvHeaderView.Dispose ();
				hvHeaderView = null;
			}
		}

		string _password;

		[Export ("password")]
		public string Password {
			get { return _password; }
			// The setter is private, and it raises change notifications under the same "password"
			// key that the OK button binding observes.
			private set {
				WillChangeValue ("password");
				_password = value;
				DidChangeValue ("password");
			}
		}

		public new RoyalTSImportPasswordView View {
			get {
				return (RoyalTSImportPasswordView)base.View;
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			hvHeaderView.Image = Daldevel.RemoteDesktopManager.Managers.ImageResources.RibbonRoyalTSLarge;
			hvHeaderView.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.FrmRoyalTSImportPassword_WizardTitle;

			// Without a hosting dialog there is no OK button, so the relabelling and binding are
			// skipped.
			if (DialogHost != null)
			{
				DialogHost.OKButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butOpen;
				// The binding runs the password through the transformer, so the button's enabled
				// state updates each time the setter raises its notifications.
				DialogHost.OKButton.Bind ("enabled", this, "password", NSDictionary.FromObjectAndKey (new Client.IsNotNullNorEmptyTransformer (), Client.AppkitConstants.NSValueTransformerBindingOption));
			}
		}
	}
}
