/*
 * Edits the user's own CyberArk PSM server username, domain and password in a dialog. AwakeFromNib
 * copies the three values from DataSourceManager.UserSettings into properties exported under the
 * keys username, domain and password, and OnBeforeOKClick writes them back and saves. The password
 * field is bound in code with continuous updates. An extra Clear button, exposed through
 * AdditionalDialogControls, blanks all three values, and Release detaches its handler.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;

using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CyberArkPSMServerMyAccountSettingsViewController")]
    public class CyberArkPSMServerMyAccountSettingsViewController : BaseViewController
	{
		#region Fields

        /// <summary>
        /// Created in code rather than in the nib, so it is configured in AwakeFromNib and handed
        /// to the dialog through AdditionalDialogControls.
        /// </summary>
        private readonly NSButton _buttonClear = new NSButton();

		#endregion
		
		
		#region Constructors

	    public CyberArkPSMServerMyAccountSettingsViewController(IntPtr handle) : base(handle)
	    {
	    }

	    [Export("initWithCoder:")]
        public CyberArkPSMServerMyAccountSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named CyberArkPSMServerMyAccountSettings from the main bundle.
        /// </summary>
        public CyberArkPSMServerMyAccountSettingsViewController()
            : base("CyberArkPSMServerMyAccountSettings", NSBundle.MainBundle)
        {
        }
		#endregion

        #region Outlets

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private RDMPasswordView passwordView { get; set; }

        #endregion

        #region Properties
        
        /// <summary>
        /// The exported name must match the key used by bindings; here it is the lowercase
        /// username.
        /// </summary>
        [Export("username")]
        string Username
        {
            get { return _username; }
            set
            {
                // The will/did-change pair is what lets bound controls see assignments made from
                // code, such as by the Clear handler; a plain field write would leave the field
                // showing its old text.
                this.WillChangeValue("username");
                this._username = value;
                this.DidChangeValue("username");
            }
        }

        [Export("domain")]
        string Domain
        {
            get { return this._domain; }
            set
            {
                this.WillChangeValue("domain");
                this._domain = value;
                this.DidChangeValue("domain");
            }
        }

        [Export("password")]
        string Password
        {
            get { return _password; }
            set
            {
                this.WillChangeValue("password");
                _password = value;
                this.DidChangeValue("password");
            }
        }

        /// <summary>
        /// Returns the same button instance each time, since it lives in a readonly field.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get { return new[] { _buttonClear }; }
        }

        public CyberArkPSMServerMyAccountSettingsView View
        {
            // The cast throws if the nib supplies a view of another class.
            get { return (CyberArkPSMServerMyAccountSettingsView)base.View; }
        }
        #endregion

		#region Base Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = UIResources.gbCyberArkPSMServerMyAccountSettings;
            this.headerView.Image = ImageResources.DashboardCyberArkPSMLarge;

            this.passwordView.ShowToggleButton = true;
            this.passwordView.ShowOptionButton = false;
            // ContinuouslyUpdatesValue pushes each keystroke into Password, so OK saves the
            // current text even if the field still has focus.
            this.passwordView.TextField.Bind("value", this, "password", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });

            this._buttonClear.Title = UIResources.butClear;
            this._buttonClear.BezelStyle = NSBezelStyle.Rounded;
            this._buttonClear.SetButtonType(NSButtonType.MomentaryPushIn);
            // Paired with the removal in Release.
            this._buttonClear.Activated += ButtonReset_Activated;

            // Assigned through the setters after the password binding exists, so the change
            // notifications fill the bound fields with the stored settings.
            this.Username = DataSourceManager.UserSettings.CyberArkPSMServerUsername;
            this.Domain = DataSourceManager.UserSettings.CyberArkPSMServerDomain;
            this.Password = DataSourceManager.UserSettings.CyberArkPSMServerPassword;
        }

        public override bool OnBeforeOKClick()
        {
            // When the base check fails, nothing is written to the settings.
            if (!base.OnBeforeOKClick())
                return false;

            DataSourceManager.UserSettings.CyberArkPSMServerUsername = this.Username;
            DataSourceManager.UserSettings.CyberArkPSMServerDomain = this.Domain;
            DataSourceManager.UserSettings.CyberArkPSMServerPassword = this.Password;
            // All three values are persisted together, so Clear followed by OK saves three empty
            // strings.
            DataSourceManager.SaveUserSettings();
            
            return true;
        }

        public override bool Release()
        {
            if (!base.Release())
                return false;


            // Removing the handler drops the button's reference back to this controller.
            this._buttonClear.Activated -= this.ButtonReset_Activated;

            return true;
        }
		#endregion


	    #region Event Handlers

        /// <summary>
        /// Clears to empty strings rather than null; the bound fields update at once, but the
        /// settings change only if OK is pressed.
        /// </summary>
        private void ButtonReset_Activated(object sender, EventArgs e)
        {
            this.Username = string.Empty;
            this.Domain = string.Empty;
            this.Password = string.Empty;
        }

	    #endregion



		#region Private Methods

	    /// <summary>
	    /// The null checks and the nulling make a second call do nothing.
	    /// </summary>
	    private void CleanUp()
	    {
	        if (this.headerView != null)
	        {
	            this.headerView.Dispose();
	            this.headerView = null;
	        }

	        if (this.passwordView != null)
	        {
	            this.passwordView.Dispose();
	            this.passwordView = null;
	        }
	    }
		#endregion


        #region Fields

        /// <summary>
        /// Backing fields for the KVO properties; they stay null until AwakeFromNib loads the
        /// stored settings.
        /// </summary>
        private string _username;
        private string _domain;
        private string _password;

        #endregion
        
    }
}
