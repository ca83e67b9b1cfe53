/*
 * Drives the cloud sign-in dialog, whose email, password and automatic sign-in values are exported
 * for binding. Mode picks the host's OK button title when the nib wakes, and IsDefaultMode and
 * IsUnlockMode derive from it for the view to read. Whether OK or Cancel is pressed, the automatic
 * sign-in choice is copied into the options and saved before the base class handles the click.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.Windows.Forms;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMOLoginViewController")]
    public class RDMOLoginViewController : BasePasswordViewController
	{
        #region Properties

		bool _automaticSignIn;
		bool _hideAutomaticSignIn;

        /// <summary>
        /// Raises change notifications so a bound checkbox follows the value loaded from options in
        /// AwakeFromNib.
        /// </summary>
        [Export("automaticSignIn")]
        public bool AutomaticSignIn
        {
            get { return this._automaticSignIn; }
            set
            {
                this.WillChangeValue("automaticSignIn");
                this._automaticSignIn = value;
                this.DidChangeValue("automaticSignIn");
            }
        }

		/// <summary>
		/// The setter sends no change notification, so a binding picks up the value only when it
		/// first reads it.
		/// </summary>
		[Export("hideAutomaticSignIn")]
		public bool HideAutomaticSignIn
        {
            get { return this._hideAutomaticSignIn; }
            set
            {
                this._hideAutomaticSignIn = value;
            }
        }

        string _email;

        [Export("email")]
        public string Email
        {
            get { return this._email; }
            set { this._email = value; }
        }
        /// <summary>
        /// Computed from Mode; Mode raises no notification, so bindings see the value read at setup
        /// and not a later Mode change.
        /// </summary>
        [Export("isDefaultMode")]
        public bool IsDefaultMode
        {
            get { return Mode == RDMOLoginMode.Default; }
        }

        [Export("isUnlockMode")]
        public bool IsUnlockMode
        {
            get { return Mode == RDMOLoginMode.Unlock; }
        }

        /// <summary>
        /// Initialize resets this to Default; AwakeFromNib reads it once to title the OK button.
        /// </summary>
        public RDMOLoginMode Mode
        {
            get;set;
        }

        string _password;

        [Export("password")]
        public string Password
        {
            get { return this._password; }
            set { this._password = value; }
        }

        public new RDMOLoginView View
        {
            get { return (RDMOLoginView)base.View; }
        }
        #endregion

        #region Outlets

        HeaderView _headerView;
        RDMWebLink _wlForgotPassword;

        [Outlet]
        HeaderView headerView
        {
            get { return this._headerView; }
            set { this._headerView = value; }
        }

        [Outlet]
        RDMWebLink wlForgotPassword
        {
            get { return this._wlForgotPassword; }
            set { this._wlForgotPassword = value; }
        }

        #endregion

        #region Constructors

        public RDMOLoginViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RDMOLoginViewController(NSCoder coder) : base(coder)
        {
            
        }

		/// <summary>
		/// Loads the RDMOLoginView nib through the password base class.
		/// </summary>
		public RDMOLoginViewController() : base("RDMOLoginView")
        {
		}

        #endregion

        #region Base Overrides

        /// <summary>
        /// Action for the create-account button: hands off to ActionManager and leaves the dialog's
        /// values unchanged.
        /// </summary>
        [Action("btCreateAccountClick:")]
        private void KeepMeLoggedInClick(NSObject sender)
        {
            ActionManager.CreateRDMOAccount();
        }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// headerView and wlForgotPassword are dereferenced unguarded, so the nib must connect
			// both.
			this.headerView.Title = UIResources.FrmRDMOLogin_WizardTitle;
			this.headerView.Image = ImageResources.RibbonCloudLarge;
            this.wlForgotPassword.NavigateUrl = @"https://remotedesktopmanager.com/Home/RecoverHelp";
			// Goes through the notifying setter, so the bound control shows the saved choice.
			this.AutomaticSignIn = OptionManager.Options.RDMOAutomaticSignIn;

            if (this.DialogHost != null)
            {
                // Example: Mode Unlock titles OK with the unlock label; Default, or any value not
                // listed, uses the login label.
                switch (this.Mode)
                {
                    case RDMOLoginMode.GoOffline:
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

		protected override void Initialize()
		{
            base.Initialize();
			this.Mode = RDMOLoginMode.Default;
		}

        public override bool OnBeforeOKClick()
		{
		    // Saving on OK and Cancel alike keeps the checkbox choice even when the user backs
		    // out.
		    OptionManager.Options.RDMOAutomaticSignIn = this.AutomaticSignIn;
		    OptionManager.SaveOptions(false);
            return base.OnBeforeOKClick();
		}

        protected override bool OnBeforeCancelClick()
        {
            OptionManager.Options.RDMOAutomaticSignIn = this.AutomaticSignIn;
            OptionManager.SaveOptions(false);

            return base.OnBeforeCancelClick();
        }
        #endregion

        /// <summary>
        /// Disposes each connected outlet and clears it; the null checks make a repeated call a
        /// no-op.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (wlForgotPassword != null)
            {
                wlForgotPassword.Dispose();
                wlForgotPassword = null;
            }
        }
	}
}
