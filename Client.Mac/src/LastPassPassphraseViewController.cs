/*
 * Backs a dialog that asks for a LastPass account's passphrase. When the nib wakes, it puts a
 * title and image in the header and, if a dialog host is present, ties the host's OK button to the
 * password value. AccountName and Password raise key-value change notifications so Cocoa bindings
 * to them stay current.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("LastPassPassphraseViewController")]
	public partial class LastPassPassphraseViewController : BaseViewController
	{
		#region Fields

		string accountName = String.Empty;
		string password = String.Empty;

		#endregion

		#region Constructor

        public LastPassPassphraseViewController(IntPtr handle) : base(handle)
        {
        }

		[Export("initWithCoder:")]
		public LastPassPassphraseViewController(NSCoder coder) : base(coder)
		{
		}

		public LastPassPassphraseViewController() : base("LastPassPassphraseView", NSBundle.MainBundle)
		{
		}

		#endregion

		#region Properties

		[Export("accountName")]
        public string AccountName
		{
			get
			{
				return this.accountName;
			}
			set
			{
				// Wrapping the write in WillChangeValue/DidChangeValue under the exported key is
				// what lets bound controls see the new value; a plain field write would go
				// unnoticed by observers.
				this.WillChangeValue("accountName");
				this.accountName = value;
				this.DidChangeValue("accountName");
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
				// The OK button's Enabled binding observes this key, so skipping these
				// notifications would leave the button state stale as the user types.
				this.WillChangeValue("password");
				this.password = value;
				this.DidChangeValue("password");
			}
		}

		public new LastPassPassphraseView View
		{
            get
            {
                return (LastPassPassphraseView)base.View;
            }
		}

		#endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = UIResources.FrmLastPassPassPhrase_WizardTitle;
            this.headerView.Image = ImageResources.CredentialLastPassLarge;

            if (this.DialogHost != null)
            {
                // The not-null-or-empty transformer turns the password into the button's Enabled
                // state: an empty string disables OK, and a single typed character enables it.
                this.DialogHost.OKButton.Bind("Enabled".ToNSString(), this, "password", NSDictionary.FromObjectAndKey(new StringNotNullOrEmptyValueTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            }
        }
	}
}
