/*
 * Holds the dialog page that asks for a Passportal organization passphrase: a view class the nib
 * instantiates and a controller that exposes the passphrase as a KVO-compliant property. On awake,
 * the controller sets the header image and title. When it is hosted in a dialog, it also binds the
 * dialog's OK button so that OK is enabled only while the passphrase is non-empty.
 */
using System;
using AppKit;
using Client;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PassPortalOrganizationPassphraseView")]
    public partial class PassPortalOrganizationPassphraseView : BaseView
    {
        public PassPortalOrganizationPassphraseView (IntPtr handle) : base (handle)
        {
		}

		[Export("initWithCoder:")]
		public PassPortalOrganizationPassphraseView (NSCoder coder)
			: base(coder)
        {
		}
    }

    [Register("PassPortalOrganizationPassphraseViewController")]
	public partial class PassPortalOrganizationPassphraseViewController : BaseViewController
	{
		private string _passphrase;

		public PassPortalOrganizationPassphraseViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PassPortalOrganizationPassphraseViewController(NSCoder coder)
			: base(coder)
		{
		}

		public PassPortalOrganizationPassphraseViewController() : base("PassPortalOrganizationPassphraseViewController",NSBundle.MainBundle)
		{
        }

		/// <summary>
		/// The setter's change notifications drive the OK button binding, so set the passphrase
		/// through this property rather than through the field.
		/// </summary>
		[Export("passphrase")]
		public string Passphrase
		{
			get { return _passphrase; }
			set
			{
				WillChangeValue("passphrase");
				_passphrase = value;
				DidChangeValue("passphrase");
			}
		}

        public new PassPortalOrganizationPassphraseView View
		{
			get { return (PassPortalOrganizationPassphraseView)base.View; }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
            hvHeaderView.NSImage = ImageResources.CredentialPassPortalLarge.ToNSImage();
            hvHeaderView.Title = Properties.UIResources.FrmPassPortalOrganizationPassPhrase_WizardTitle;
            // Without a dialog host there is no OK button, so the binding is skipped.
            if (DialogHost != null)
			{
                DialogHost.OKButton.Bind(new NSString(nameof(DialogHost.OKButton.Enabled)), this, "passphrase", NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			}
		}
	}
}
