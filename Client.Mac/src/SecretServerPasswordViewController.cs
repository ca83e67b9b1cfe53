/*
 * Collects the secrets needed to open a Secret Server connection. The main constructor builds a
 * SecretServerCredential from organization, domain and user name, with blank secret values. Every
 * exported property reads and writes straight through to that object, so Credential returns what
 * the user typed. AwakeFromNib binds the two password fields and retitles the OK button to Open.
 * It also ties the button's enabled state to openEnabled, so Open stays disabled until a password
 * exists.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SecretServerPasswordViewController")]
	public class SecretServerPasswordViewController : BasePasswordViewController
	{
		/// <summary>
		/// Only the four-argument constructor sets this; the handle and coder constructors leave it
		/// null, so the credential-backed properties depend on that constructor.
		/// </summary>
		private readonly SecretServerCredential _credentials;
		private readonly bool _useRadius;


		#region Constructors
		
		public SecretServerPasswordViewController (nint handle) : base (handle) { }
		
		[Export ("initWithCoder:")]
		public SecretServerPasswordViewController (NSCoder coder) : base (coder) { }

		public SecretServerPasswordViewController(string organization, string domain, string username,
			bool useRadius) : base("SecretServerPasswordView")
		{
			// The credential starts with empty secret values; the bound password fields fill them
			// in.
			_credentials = new SecretServerCredential(organization, domain, username, string.Empty, string.Empty);
			_useRadius = useRadius;
		}
		#endregion

		#region Properties

	    public SecretServerCredential Credential => _credentials;

		[Export("domain")]
		public string Domain { get { return _credentials.Domain; } set { WillChangeValue("domain"); _credentials.Domain = value; DidChangeValue("domain"); } }
		
		/// <summary>
		/// Computed each time and not stored; observers learn of changes only through the
		/// notifications raised in the Password setter.
		/// </summary>
		[Export("openEnabled")]
		public bool OpenEnabled			   { get { return !String.IsNullOrEmpty(Password); } }
		
		[Export("organization")]
		public string Organization { get { return _credentials.Organization; } set { WillChangeValue("organization"); _credentials.Organization = value; DidChangeValue("organization"); } }
		
		/// <summary>
		/// Fixed at construction and read-only, so bindings can read it but never change it.
		/// </summary>
		[Export("useRadius")]
		public bool		   UseRadius	   { get { return _useRadius; } }
		
		[Export("radiusPassword")]
		public string RadiusPassword { get { return _credentials.RadiusPassword; } set { WillChangeValue("radiusPassword"); _credentials.RadiusPassword = value; DidChangeValue("radiusPassword"); } }
		
		/// <summary>
		/// Also announces openEnabled, so the OK binding re-reads it. Typing the first character
		/// changes "" to "a", which flips openEnabled from false to true and enables Open; deleting
		/// it disables Open again.
		/// </summary>
		[Export("password")]
		public string	   Password		   { get { return _credentials.Password; } set { WillChangeValue("password"); WillChangeValue("openEnabled"); _credentials.Password = value; DidChangeValue("openEnabled"); DidChangeValue("password"); } }
		
		[Export("userName")]
		public string UserName { get { return _credentials.UserName; }  set { WillChangeValue("userName"); _credentials.UserName = value; DidChangeValue("userName"); } }
		
		public new SecretServerPasswordView View { get { return (SecretServerPasswordView)base.View; } }

		#endregion

		#region Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			headerView.Title = UIResources.FrmSecretServerPassword_WizardTitle;
			headerView.Image = ImageResources.CredentialSecretServerLarge;

			pvPassword.ShowOptionButton = false;
			pvPassword.ShowToggleButton = false;
			// Continuous updates keep openEnabled in step with every keystroke.
			pvPassword.TextField.Bind("value".ToNSString(), this, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

			pvRadiusPassword.ShowOptionButton = false;
			pvRadiusPassword.ShowToggleButton = false;
			// Empty options mean the radius password is pushed only when editing ends, not on each
			// keystroke.
			pvRadiusPassword.TextField.Bind("value".ToNSString(), this, "radiusPassword", ObjectHelper.NSDictionaryEmpty);

			// DialogHost is used without a null check, so this controller must already be hosted
			// when its nib awakes.
			DialogHost.OKButton.Title = UIResources.butOpen;
			DialogHost.OKButton.Bind("enabled".ToNSString(), this, "openEnabled", ObjectHelper.NSDictionaryEmpty);
		}
		#endregion

		#region Outlets

		[Outlet]
		private HeaderView headerView { get; set; }

		[Outlet]
		private RDMPasswordView pvPassword { get; set; }
		
		[Outlet]
		private RDMPasswordView pvRadiusPassword { get; set; }

		private void ReleaseDesignerOutlets()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}

			if (pvRadiusPassword != null)
			{
				pvRadiusPassword.Dispose();
				pvRadiusPassword = null;
			}

			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}
		
		#endregion
	}
}
