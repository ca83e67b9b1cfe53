/*
 * Asks for a two-factor code and an optional remember-this-device choice. The constructor fixes
 * the mode and whether the checkbox is offered. AwakeFromNib sets the header, binds the masked
 * code field and the remember button to exported key-value-observed properties, and calls
 * InitializeDialog. InitializeDialog picks the header image and label text from the mode. The
 * caller reads AuthenticationCode and Remember afterwards. The remember button is built in code,
 * not loaded from the nib. It reaches the dialog only through AdditionalDialogControls.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PasswordManagerAccess2FAViewController")]
	public class PasswordManagerAccess2FAViewController : BaseViewController
	{
        #region Fields

	    /// <summary>
	    /// Fixed at construction. It decides whether rememberField is handed to the dialog at all.
	    /// </summary>
	    private readonly bool showRememberMe;
        /// <summary>
        /// Null and any mode without its own case both fall back to the generic code label.
        /// </summary>
        private readonly PasswordManagerAccessTwoFactorMode? mode;
        /// <summary>
        /// Created with the controller rather than loaded from the nib. AwakeFromNib configures it
        /// and binds its Value to "remember".
        /// </summary>
        private readonly NSButton rememberField = new NSButton();
	    private string authenticationCode;
	    private string authentificationLabelValue;
	    private bool remember;

        private bool showRememberThisDevice;

	    #endregion Fields

        #region Constructors

	    public PasswordManagerAccess2FAViewController(IntPtr handle) : base(handle)
	    { }

	    [Export("initWithCoder:")]
	    public PasswordManagerAccess2FAViewController(NSCoder coder) : base(coder)
	    { }

        /// <summary>
        /// The nib is loaded from the Controls folder of the main bundle. The handle and coder
        /// constructors leave mode null and showRememberMe false.
        /// </summary>
        public PasswordManagerAccess2FAViewController(PasswordManagerAccessTwoFactorMode? mode, bool showRememberMe) : base("Controls/PasswordManagerAccess2FAViewController", NSBundle.MainBundle)
	    {
            this.mode = mode;
	        this.showRememberMe = showRememberMe;
	    }
        #endregion Constructors

        #region Properties

	    /// <summary>
	    /// Returns the checkbox only when showRememberMe is true; otherwise it returns an empty
	    /// array, never null.
	    /// </summary>
	    public override IEnumerable<NSControl> AdditionalDialogControls => showRememberMe ? new[] {rememberField} : new NSControl[0];

	    /// <summary>
	    /// Each setter in this region sends WillChangeValue and DidChangeValue around the store, so
	    /// bound controls and observers see values set from code.
	    /// </summary>
	    [Export("authenticationCode")]
		public string AuthenticationCode
		{
	        get { return this.authenticationCode; }
		    set
		    {
		        this.WillChangeValue("authenticationCode");
                this.authenticationCode = value;
                this.DidChangeValue("authenticationCode");
		    }
		}

	    /// <summary>
	    /// The setter is private to the class. User clicks still reach it through the "remember"
	    /// binding made in AwakeFromNib.
	    /// </summary>
	    [Export("remember")]
	    public bool Remember
	    {
	        get { return this.remember; }
	        private set
	        {
	            this.WillChangeValue("remember");
                this.remember = value;
                this.DidChangeValue("remember");
	        }
	    }

	    public new PasswordManagerAccess2FAView View
	    {
			get { return (PasswordManagerAccess2FAView)base.View; }
	    }

	    /// <summary>
	    /// Holds the label text built in InitializeDialog, for example the YubiKey label followed
	    /// by a colon.
	    /// </summary>
	    [Export("authentificationLabelValue")]
		private string AuthentificationLabelValue
		{
	        get { return this.authentificationLabelValue; }
		    set
		    {
		        this.WillChangeValue("authentificationLabelValue");
                this.authentificationLabelValue = value;
                this.DidChangeValue("authentificationLabelValue");
		    }
		}

	    [Export("showRememberThisDevice")]
	    private bool ShowRememberThisDevice
	    {
	        get { return this.showRememberThisDevice; }
	        set
	        {
	            this.WillChangeValue("showRememberThisDevice");
                this.showRememberThisDevice = value;
                this.DidChangeValue("showRememberThisDevice");
	        }
	    }

	    #endregion Properties

	    #region Outlets

	    [Outlet]
	    private HeaderView hvHeader { get; set; }

	    [Outlet]
	    private Client.Controls.RDMPasswordView pvAuthentication { get; set; }

	    #endregion Outlets

	    #region Methods

		/// <summary>
		/// Order matters: base.AwakeFromNib first, then the header title, then InitializeDialog,
		/// which needs hvHeader. The bindings follow.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		    this.hvHeader.Title = UIResources.gbTwoFactorAuthentication;
            this.InitializeDialog();

	        // ContinuouslyUpdatesValue copies every keystroke into authenticationCode, so the code
	        // is current without leaving the field.
	        this.pvAuthentication.TextField.Bind("Value", this, "authenticationCode", new BindingOptions { ContinuouslyUpdatesValue = true });
            this.pvAuthentication.ShowToggleButton = true;
            this.pvAuthentication.ShowOptionButton = false;
            
            // Switch type turns the plain NSButton into a checkbox, whose Value binding then maps
            // to the bool Remember.
            this.rememberField.SetButtonType(NSButtonType.Switch);
		    this.rememberField.Title = UIResources.lblRememberThisDevice;

		    this.rememberField.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
		    rememberField.Bind("Value", this, "remember", null);
        }
        
		/// <summary>
		/// Sets the header image and the label text from the mode. Example: Email sets the mail
		/// image, and the label becomes the email label plus ":".
		/// </summary>
		private void InitializeDialog()
		{
		    var prefix = String.Empty;

		    if (this.mode != null)
		    {
		        switch (this.mode.Value)
		        {
		            case PasswordManagerAccessTwoFactorMode.Authenticator:
		                {
		                    hvHeader.Image = ImageResources.DashboardGoogleAuthenticatorLarge;
		                    prefix = UIResources.lblGoogleAuthenticator;
		                    break;
		                }
		            case PasswordManagerAccessTwoFactorMode.Yubikey:
		                {
		                    hvHeader.Image = ImageResources.DashboardYubikeyLarge;
		                    prefix = UIResources.lblYubiKey;
		                    break;
                        }
		            case PasswordManagerAccessTwoFactorMode.MicrosoftAuthenticator:
		                {
		                    hvHeader.Image = ImageResources.DashboardMicrosoftAuthenticatorLarge;
		                    prefix = UIResources.lblMicrosoftAuthenticator;
		                    break;
		                }
		            case PasswordManagerAccessTwoFactorMode.Duo:
		                {
		                    hvHeader.Image = ImageResources.DashboardDuoLarge;
		                    prefix = UIResources.lblDuo;
		                    break;
		                }
		            case PasswordManagerAccessTwoFactorMode.Email:
		                {
		                    hvHeader.Image = ImageResources.DashboardMailLarge;
		                    prefix = UIResources.lblEmail;
                        break;
		                }
		            // Other enum values keep the header image from the nib and get only the
		            // generic code label.
		            default:
		                {
		                    prefix = UIResources.lblCode;
		                    break;
		                }
		        }
		    }
		    else
		    {
		        // A null mode takes the same label as the default case, and the header image is
		        // left unchanged.
		        prefix = UIResources.lblCode;
            }

            // The colon is added once here for every branch, so the resource strings carry none.
            AuthentificationLabelValue = prefix + ":";
		}

	    /// <summary>
	    /// Disposes both outlets and nulls them; the null checks stop a second call from disposing
	    /// twice.
	    /// </summary>
	    private void ReleaseDesignerOutlets()
	    {
	        if (hvHeader != null)
	        {
	            hvHeader.Dispose();
	            hvHeader = null;
	        }

	        if (pvAuthentication != null)
	        {
	            pvAuthentication.Dispose();
	            pvAuthentication = null;
	        }
	    }

	    #endregion Methods
	}
}
