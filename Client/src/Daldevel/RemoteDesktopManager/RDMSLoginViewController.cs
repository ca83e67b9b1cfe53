/*
 * Drives the server sign-in dialog, which also serves as an offline security prompt. User name and
 * password raise change notifications, so the host's OK button, bound in AwakeFromNib, is enabled
 * only while both are non-empty. The password field pushes every keystroke into the password key.
 * A Go Offline button built in code and returned through AdditionalDialogControls closes the host
 * with Abort; its enabled state is bound to ShowGoOffline and its hidden state to UnlockMode.
 * IsOfflinePrompt and UnlockMode are read once in AwakeFromNib to choose the header and the OK
 * title.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMSLoginViewController")]
	public class RDMSLoginViewController : BasePasswordViewController
	{
        #region Fields
        
		string _password;

        string _userName;

        bool _isOfflinePrompt;

        bool _showGoOffline;

        /// <summary>
        /// Defaults to true while the other flags start false.
        /// </summary>
        bool _canChangeUser = true;

        bool _unlockMode;

        /// <summary>
        /// Created in code rather than by the nib, so it exists from construction; AwakeFromNib
        /// gives it its title, style, handler and bindings.
        /// </summary>
        readonly NSButton _goOfflineButton = new NSButton();

        HeaderView _hvHeaderView;

        RDMPasswordView _pvPassword;
		#endregion
		#region Properties

		/// <summary>
		/// Returns a new one-element array on every call, always holding the same button instance.
		/// </summary>
		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			get
			{
				return new NSButton[]
				{
					_goOfflineButton
				};
			}
		} 

		[Export("password")]
		public string Password
		{
			get { return this._password; }
			set
			{
				WillChangeValue("password");
				this._password = value;
				DidChangeValue("password");
			}
		}

        [Export("userName")]
        public string UserName
        {
            get { return this._userName; }
            set
            {
                WillChangeValue("userName");
                this._userName = value;
                DidChangeValue("userName");
            }
        }

        [Export("isOfflinePrompt")]
        public bool IsOfflinePrompt
        {
            get { return this._isOfflinePrompt; }
            set { this._isOfflinePrompt = value; }
        }

        /// <summary>
        /// True only when the flag is set and OfflineManager reports offline mode available for the
        /// current data source; availability is checked again on every read.
        /// </summary>
        [Export("showGoOffline")]
        public bool ShowGoOffline
        {
            get { if (_showGoOffline) return OfflineManager.OfflineModeAvailable(DataSourceManager.DataSource, true, null); else return false;  }
            set
            {
                // Notifying here makes the Go Offline button's enabled binding re-read the getter,
                // including the availability check.
                WillChangeValue("showGoOffline");
                this._showGoOffline = value;
                DidChangeValue("showGoOffline");
            }
        }

        [Export("canChangeUser")]
        public bool CanChangeUser
        {
            get { return this._canChangeUser; }
            set
            {
                WillChangeValue("canChangeUser");
                this._canChangeUser = value;
                DidChangeValue("canChangeUser");
            }
        }

        /// <summary>
        /// Also bound to the Go Offline button's hidden state, so unlock mode hides that button;
        /// the OK title reads this only once, in AwakeFromNib.
        /// </summary>
        [Export("unlockMode")]
        public bool UnlockMode
        {
            get { return this._unlockMode; }
            set
            {
                WillChangeValue("unlockMode");
                this._unlockMode = value;
                DidChangeValue("unlockMode");
            }
        }

        /// <summary>
        /// Typed access to the loaded view; the cast fails if the nib's view is of another class.
        /// </summary>
        public new RDMSLoginView View
        {
            get { return (RDMSLoginView)base.View; }
        }
        #endregion

        #region Outlets

        [Outlet]
        HeaderView hvHeaderView
        {
            get { return this._hvHeaderView; }
            set { this._hvHeaderView = value; }
        }

        [Outlet]
        RDMPasswordView pvPassword
        {
            get { return this._pvPassword; }
            set { this._pvPassword = value; }
        }

        #endregion

        #region Constructors

        public RDMSLoginViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RDMSLoginViewController(NSCoder coder) : base(coder)
        {
            
        }

        /// <summary>
        /// Loads the RDMSLoginView nib through the password base class.
        /// </summary>
        public RDMSLoginViewController() : base("RDMSLoginView")
        {
        }

        #endregion

        #region Base Overrides
        
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
			this._goOfflineButton.Title = UIResources.butGoOffline;
			this._goOfflineButton.SetButtonType(NSButtonType.MomentaryPushIn);
			this._goOfflineButton.BezelStyle = NSBezelStyle.Rounded;
			// Go Offline ends the dialog with Abort, a result distinct from the host's OK and
			// Cancel.
			this._goOfflineButton.Activated += (sender, args) =>
			{
				if (this.DialogHost != null)
				{
					this.DialogHost.Close(DialogResult.Abort);
				}
			};
            
			// The button is enabled when showGoOffline is true.
			this._goOfflineButton.Bind(new NSString("enabled"), this, "showGoOffline", null);
			this._goOfflineButton.Bind(new NSString("hidden"), this, "unlockMode", null);

			// Only the show/hide toggle is offered on the password field.
			this.pvPassword.ShowOptionButton = false;
			this.pvPassword.ShowToggleButton = true;

			// Continuous updates push each keystroke into password, so the OK button's enabled2
			// binding tracks typing instead of waiting for the field to end editing.
			this.pvPassword.TextField.Bind(new NSString("value"), this, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            
		    if (this.DialogHost != null)
		    {
		        // Example: with UnlockMode true OK reads Unlock, otherwise OK.
		        this.DialogHost.OKButton.Title = this.UnlockMode ? UIResources.butUnlock : UIResources.butOk;
                // The enabled and enabled2 bindings are ANDed by AppKit, so OK needs both a user
                // name and a password.
                this.DialogHost.OKButton.Bind(new NSString("enabled"), this, "userName", NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
                this.DialogHost.OKButton.Bind(new NSString("enabled2"), this, "password", NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            }

            // IsOfflinePrompt switches both image and title to the offline-security variant.
            this.hvHeaderView.Image = this.IsOfflinePrompt ? ImageResources.RibbonGoOfflineLarge : ImageResources.DataSourceDPSLarge;
            this.hvHeaderView.Title =  this.IsOfflinePrompt ? UIResources.FrmOfflineSecurity_WizardTitle : UIResources.FrmRDMSLogin_WizardTitle;
		}
        
        #endregion

        /// <summary>
        /// Disposes each connected outlet and clears it; the null checks make a repeated call a
        /// no-op.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }
	}
}
