/*
 * Drives a passphrase prompt: the account name and password reach nib controls through key-value
 * coding, with each setter posting change notices around the store. After nib loading,
 * AwakeFromNib sets the header, then ties the host's OK button to the password value.
 */
using System;

using AppKit;
using AppKit.Extension;
using Foundation;

using Client;

using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.Register ("LastPassPassphraseViewController")]
	public class LastPassPassphraseViewController : BaseViewController
	{
		string accountName = string.Empty;
		string password = string.Empty;
		
		public LastPassPassphraseViewController (IntPtr handle) : base (handle)
		{
			
		}
		
		[global::Foundation.Export ("initWithCoder:")]
		public LastPassPassphraseViewController (global::Foundation.NSCoder coder) : base (coder)
		{
		}
		
		public LastPassPassphraseViewController () : base ("LastPassPassphraseViewController", NSBundle.MainBundle)
		{
		}
		
		[Export("accountName")]
		public string AccountName {
			get { return accountName; }
			set {
				WillChangeValue ("accountName");
				accountName = value; 
				DidChangeValue ("accountName");
			}
		}

		[Export ("password")]
		public string Password {
			get { return password; }
			set {
		        WillChangeValue ("password");
				password = value; 
			    DidChangeValue ("password");
			}
		}

		public new LastPassPassphraseView View {
			get {
				return (LastPassPassphraseView)base.View;
			}
		}

		[Outlet]
		HeaderView headerView { get; set; }
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// headerView must be connected in the nib, or this line throws NullReferenceException.
			headerView.Title = UIResources.FrmLastPassPassPhrase_WizardTitle;
			headerView.Image = Managers.ImageResources.CredentialLastPassLarge;

			if (DialogHost != null) {
				// Because the password setter posts change notices, each edit re-runs the
				// transformer and updates OK's enabled state.
				DialogHost.OKButton.Bind ("enabled", this, "password", NSDictionary.FromObjectAndKey (new StringNotNullOrEmptyValueTransformer (), AppkitConstants.NSValueTransformerBindingOption));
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
