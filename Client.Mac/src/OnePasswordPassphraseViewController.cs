/*
 * Backs a dialog that asks for a 1Password database's passphrase. AwakeFromNib fills the header
 * with a title and image and, when a dialog host exists, binds the host's OK button to the
 * password value. Database and Password raise key-value change notifications so bound controls and
 * the OK button track their values.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("OnePasswordPassphraseViewController")]
	public partial class OnePasswordPassphraseViewController : BaseViewController
	{
		#region Fields
		string database = string.Empty;
		string password = String.Empty;

		#endregion

		#region Constructor

        public OnePasswordPassphraseViewController(IntPtr handle) : base(handle)
        {
        }

		[Export("initWithCoder:")]
		public OnePasswordPassphraseViewController(NSCoder coder) : base(coder)
		{
		}

		public OnePasswordPassphraseViewController() : base("OnePasswordPassphraseView", NSBundle.MainBundle)
		{
		}

		#endregion

		#region Properties

		[Export("database")]
		public string Database
		{
			get
			{
				return this.database;
			}
			set
			{
				// The change notifications under the exported key let controls bound to database
				// refresh when the value is assigned from code.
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

		public new OnePasswordPassphraseView View
		{
            get
            {
                return (OnePasswordPassphraseView)base.View;
            }
		}

		#endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = UIResources.FrmOnePasswordPassphrase_WizardTitle;
            this.headerView.Image = ImageResources.CredentialOnePasswordLarge;

            if (this.DialogHost != null)
            {
                // OK stays disabled while password is null or empty; the transformer converts the
                // string into the button's Enabled state on every change.
                this.DialogHost.OKButton.Bind(new NSString("Enabled"), this, "password", NSDictionary.FromObjectAndKey(new StringNotNullOrEmptyValueTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            }
        }
    }
}
