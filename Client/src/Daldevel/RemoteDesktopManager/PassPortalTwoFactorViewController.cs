/*
 * Drives the PassPortal two-factor prompt. It carries the authentication type given at
 * construction and exposes the entered code for binding. After the nib loads, it sets the header
 * and, inside a dialog, ties the OK button's enabled state to the code through
 * IsNotNullNorEmptyTransformer.
 */
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Client;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PassPortalTwoFactorViewController")]
	public class PassPortalTwoFactorViewController : BaseViewController
	{
		#region Properties
		/// <summary>
		/// Assigned only by the string constructor; controllers created from a handle or coder keep
		/// it null, so AuthenticationType returns null for them.
		/// </summary>
		readonly string twoFactorType;
		string code;

		[Export("code")]
		public string Code
		{
			get { return this.code; }
			// Posts KVO change notifications so the OK button binding on "code" re-evaluates
			// whenever the code changes.
			set
			{
				WillChangeValue("code");
				this.code = value;
				DidChangeValue("code");
			}
		}

		[Export("authenticationType")]
		public string AuthenticationType { get { return this.twoFactorType; } }

		public new PassPortalTwoFactorView View { get { return (PassPortalTwoFactorView)base.View; } }

		#endregion

		#region Constructors

		// Called when created from unmanaged code
		public PassPortalTwoFactorViewController(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public PassPortalTwoFactorViewController(NSCoder coder) : base(coder)
		{
		}

		// Call to load from the XIB/NIB file
		public PassPortalTwoFactorViewController(string twoFactorType) : base("PassPortalTwoFactorViewController", NSBundle.MainBundle)
		{
			this.twoFactorType = twoFactorType;
		}

		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.hvHeaderView.NSImage = ImageResources.CredentialPassPortalLarge;
			this.hvHeaderView.Title = UIResources.gbPassportalTwoFactorPrompt;

			// Skipped when no dialog host is attached.
			if (this.DialogHost != null)
				this.DialogHost.OKButton.Bind("enabled", this, "code", NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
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
