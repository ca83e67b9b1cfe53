/*
 * Drives the PassPortal organization passphrase prompt. After the nib loads, it fills in the
 * header's image and title. When hosted in a dialog, it binds the OK button's enabled state to the
 * passphrase property through IsNotNullNorEmptyTransformer.
 */
using AppKit;
using Foundation;
using System;
using Daldevel.RemoteDesktopManager.Client;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PassPortalOrganizationPassphraseViewController")]
	public class PassPortalOrganizationPassphraseViewController : BaseViewController
	{
		#region Properties
		string passphrase;

		[Export("passphrase")]
		public string Passphrase
		{
			get { return this.passphrase; }
			// Posts KVO notifications around the assignment; without them, the OK button binding
			// on "passphrase" would not re-evaluate when the value changes.
			set
			{
				WillChangeValue("passphrase");
				this.passphrase = value;
				DidChangeValue("passphrase");
			}
		}

		/// <summary>
		/// Hides the base View with a typed cast, which throws if the nib's view is not a
		/// PassPortalOrganizationPassphraseView.
		/// </summary>
		public new PassPortalOrganizationPassphraseView View { get { return (PassPortalOrganizationPassphraseView)base.View; } }

		#endregion

		#region Constructors

		// Called when created from unmanaged code
		public PassPortalOrganizationPassphraseViewController(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public PassPortalOrganizationPassphraseViewController(NSCoder coder) : base(coder)
		{
		}

		// Call to load from the XIB/NIB file
		public PassPortalOrganizationPassphraseViewController() : base("PassPortalOrganizationPassphraseViewController", NSBundle.MainBundle)
		{
		}

		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.hvHeaderView.NSImage = Managers.ImageResources.CredentialPassPortalLarge;
			this.hvHeaderView.Title = UIResources.FrmPassPortalOrganizationPassPhrase_WizardTitle;
			// Skipped when the controller has no dialog host, leaving no button bound to the
			// passphrase.
			if (this.DialogHost != null)
				this.DialogHost.OKButton.Bind("enabled", this, "passphrase", NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
		}

		#region Views

		[Outlet]
		HeaderView hvHeaderView { get; set; }

		#endregion
		void ReleaseDesignerOutlets()
		{
			if (this.hvHeaderView != null)
			{
				this.hvHeaderView.Dispose();
				this.hvHeaderView = null;
			}
		}
	}
}
