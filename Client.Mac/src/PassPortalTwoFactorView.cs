/*
 * Provides the dialog page that prompts for a Passportal two-factor code. It pairs a nib-created
 * view with a controller that carries the authentication type given at construction and a
 * KVO-compliant code property. On awake, the controller sets the header and, when a dialog host
 * exists, enables the OK button only while the code is non-empty.
 */
using System;
using AppKit;
using Client;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PassPortalTwoFactorView")]
    public partial class PassPortalTwoFactorView : BaseView
    {
        public PassPortalTwoFactorView (IntPtr handle) : base (handle)
        {
		}
		[Export("initWithCoder:")]
		public PassPortalTwoFactorView (NSCoder coder)
			: base(coder)
        {

		}
	}


    [Register("PassPortalTwoFactorViewController")]
    public partial class PassPortalTwoFactorViewController : BaseViewController
	{
		public PassPortalTwoFactorViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PassPortalTwoFactorViewController(NSCoder coder)
			: base(coder)
		{
		}

		private readonly string _twoFactorType;
		private string _code;

		/// <summary>
		/// Only this constructor sets the authentication type, so controllers made from a handle or
		/// a coder report it as null.
		/// </summary>
		public PassPortalTwoFactorViewController(string twoFactorType) : base("PassPortalTwoFactorViewController",NSBundle.MainBundle)
		{
			_twoFactorType = twoFactorType;
        }

		[Export("authenticationType")]
		public string AuthenticationType
		{
			get { return _twoFactorType; }
		}

		[Export("code")]
		public string Code
		{
			get { return _code; }
			set
			{
				WillChangeValue("code");
				_code = value;
				DidChangeValue("code");
			}
		}

        public new PassPortalTwoFactorView View
		{
			get { return (PassPortalTwoFactorView)base.View; }
		}


		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
            hvHeaderView.NSImage = ImageResources.CredentialPassPortalLarge.ToNSImage();
            hvHeaderView.Title = Properties.UIResources.gbPassportalTwoFactorPrompt;

			// The transformer turns the bound code into the OK button's enabled state, so null or
			// empty input keeps OK disabled.
			if (DialogHost != null)
			{
				DialogHost.OKButton.Bind(new NSString(nameof(DialogHost.OKButton.Enabled)), this, "code", NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			}
		}
	}
}
