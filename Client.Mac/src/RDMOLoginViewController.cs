/*
 * Drives the sign-in prompt for an online account in one of several modes. Mode picks the OK
 * button title and feeds the isDefaultMode and isUnlockMode flags exported for bindings.
 * AwakeFromNib fills the header, sets the forgot-password link and loads the automatic sign-in
 * choice from saved options. The OK and Cancel paths both write that choice back and save options
 * before deferring to the base class, so the checkbox setting persists however the dialog closes.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Client.Controls;
using Core.Types;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMOLoginViewController")]
    public partial class RDMOLoginViewController : BasePasswordViewController
    {
        bool automaticSignIn;
        bool hideAutomaticSignIn;
        string email;
        RDMOLoginMode mode;
        string password;

        public RDMOLoginViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RDMOLoginViewController(NSCoder coder) : base(coder)
        {
        }

        public RDMOLoginViewController() : base("RDMOLoginView")
        {
        }

        [Export("automaticSignIn")]
        public bool AutomaticSignIn
        {
            get
            {
                return this.automaticSignIn;
            }
            set
            {
                // Notifying the change lets a control bound to automaticSignIn show the stored
                // option that AwakeFromNib assigns after the nib has loaded.
                this.WillChangeValue("automaticSignIn");
                this.automaticSignIn = value;
                this.DidChangeValue("automaticSignIn");
            }
        }

		[Export("hideAutomaticSignIn")]
		public bool HideAutomaticSignIn
		{
			get
			{
				return this.hideAutomaticSignIn;
			}
			set
			{
				this.hideAutomaticSignIn = value;
			}
		}

        [Export("email")]
        public string Email
        {
            get
            {
                return this.email;
            }
            set
            {
                this.email = value;
            }
        }

        /// <summary>
        /// Derived from Mode on every read rather than stored; in Offline mode both this flag and
        /// IsUnlockMode are false.
        /// </summary>
        [Export("isDefaultMode")]
        public bool IsDefaultMode
        {
            get
            {
                return this.Mode == RDMOLoginMode.Default;
            }
        }

        [Export("isUnlockMode")]
        public bool IsUnlockMode
        {
            get
            {
                return this.Mode == RDMOLoginMode.Unlock;
            }
        }

        public RDMOLoginMode Mode
        {
            get
            {
                return this.mode;
            }
            set
            {
                this.mode = value;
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
                this.password = value;
            }
        }

        public new RDMOLoginView View
        {
            get
            {
                return (RDMOLoginView)base.View;
            }
        }

        partial void btCreateAccountClick(NSObject sender)
        {
            // The create-account button only hands off to ActionManager; the dialog itself stays
            // open.
            ActionManager.CreateRDMOAccount();
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = UIResources.FrmRDMOLogin_WizardTitle;
            this.headerView.Image = ImageResources.RibbonCloudLarge;
            this.wlForgotPassword.NavigateUrl = "https://portal.example/Account/ForgotPassword";

            // The checkbox always starts from the stored option when the view loads, overwriting
            // any value assigned to AutomaticSignIn earlier.
            this.AutomaticSignIn = OptionManager.Options.RDMOAutomaticSignIn;

            if (this.DialogHost != null)
            {
                // Any mode other than Offline or Unlock, including Default, gets the login title.
                switch (this.Mode)
                {
                    case RDMOLoginMode.Offline:
                        this.DialogHost.OKButton.Title = UIResources.butGoOffline;
                        break;

                    case RDMOLoginMode.Unlock:
                        this.DialogHost.OKButton.Title = UIResources.butUnlock;
                        break;

                    default:
                        this.DialogHost.OKButton.Title = UIResources.butLogin;
                        break;
                }
            }
        }

        public override bool OnBeforeOKClick()
        {
            // The choice is saved before the base class decides whether the dialog may close, so
            // it is kept even if the base returns false.
            OptionManager.Options.RDMOAutomaticSignIn = this.AutomaticSignIn;
            OptionManager.SaveOptions();

            return base.OnBeforeOKClick();
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Default is the mode unless the caller assigns another; since AwakeFromNib reads
            // Mode, a different mode must be set before then to change the button title.
            this.Mode = RDMOLoginMode.Default;
        }

        protected override bool OnBeforeCancelClick()
        {
            // Cancel stores the automatic sign-in choice exactly as OK does, so unchecking the box
            // takes effect without signing in.
            OptionManager.Options.RDMOAutomaticSignIn = this.AutomaticSignIn;
            OptionManager.SaveOptions();

            return base.OnBeforeCancelClick();
        }
    }
}
