/*
 * Backs a dialog that collects a database name and a password through Cocoa bindings. Both values
 * are KVC keys whose setters post change notifications, so bound controls and the host's OK button
 * follow edits. AwakeFromNib fills the header and ties the OK button to the password key.
 */
using System;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("OnePasswordPassphraseViewController")]
	public class OnePasswordPassphraseViewController : BaseViewController
	{
		/// <summary>
		/// Both backing fields start empty rather than null, so Database and Password return a
		/// string before anything is typed.
		/// </summary>
		private string database = string.Empty;
		private string password = string.Empty;

		public OnePasswordPassphraseViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public OnePasswordPassphraseViewController (NSCoder coder) : base (coder)
		{
		}

		public OnePasswordPassphraseViewController() : base("OnePasswordPassphraseViewController", NSBundle.MainBundle)
		{
		}

		[Outlet]
		private HeaderView headerView { get; set; }

		void ReleaseDesignerOutlets()
		{
			// Disposes the outlet only if it is still set, then clears it, so a second call does
			// nothing.
			if (this.headerView != null)
			{
				this.headerView.Dispose();
				this.headerView = null;
			}
		}
		
		[Export("database")]
		public string Database
		{
			get
			{
				return this.database;
			}
			set
			{
				// The Will/DidChange pair brackets the write so observers bound to "database" are
				// told of the new value.
				this.WillChangeValue("database");
				this.database = value;
				this.DidChangeValue("database");
			}
		}

		[Export("password")]
		public string Password
		{
			get
			{
				return this.password;
			}
			set
			{
				this.WillChangeValue("password");
				this.password = value;
				this.DidChangeValue("password");
			}
		}
		
		/// <summary>
		/// Gets the type of the implementation.
		/// </summary>
		/// <value>The type of the implementation.</value>
		public OnePasswordPassphraseView View { get { return (OnePasswordPassphraseView)base.View; } }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			this.headerView.Title = UIResources.FrmOnePasswordPassphrase_WizardTitle;
			this.headerView.Image = ImageResources.CredentialOnePasswordLarge;
			
			// The OK-button binding is made only when the controller runs inside a dialog host.
			if (this.DialogHost != null)
			{
                // The OK button's enabled state follows the password key through
                // StringNotNullOrEmptyValueTransformer, and it is re-evaluated each time
                // Password's setter posts its change.
                this.DialogHost.OKButton.Bind(new NSString("enabled"), this, "password", NSDictionary.FromObjectAndKey(new StringNotNullOrEmptyValueTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			}
		}
	}
}
