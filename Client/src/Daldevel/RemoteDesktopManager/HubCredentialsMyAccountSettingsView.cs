/*
 * Edits the username stored in the user-wide Hub settings. AwakeFromNib loads HubUsername into the
 * KVO-exposed Username property and sets up a Clear button created in code. The button is handed
 * to the dialog host through AdditionalDialogControls. An accepted OK writes the username back and
 * saves the settings, and Release detaches the button's handler.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.Collections.Generic;
	using AppKit;
	using Client;
	using Foundation;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.RemoteDesktopManager.Properties;

	[Register("HubCredentialsMyAccountSettingsView")]
    public class HubCredentialsMyAccountSettingsView : BaseView
    {
        public HubCredentialsMyAccountSettingsView (IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public HubCredentialsMyAccountSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
    
    [Register("HubCredentialsMyAccountSettingsViewController")]
    public class HubCredentialsMyAccountSettingsViewController : BaseViewController
    {
        #region Private Properties
        
        private string usernameValue;

        private HeaderView hvHeaderValue;

        /// <summary>
        /// Created in code rather than in the nib; its handler is attached in AwakeFromNib and
        /// detached in Release.
        /// </summary>
        private readonly NSButton btnResetUsername = new();

        #endregion

        #region Constructors

        public HubCredentialsMyAccountSettingsViewController (IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public HubCredentialsMyAccountSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public HubCredentialsMyAccountSettingsViewController() : base("HubCredentialsMyAccountSettingsViewController", NSBundle.MainBundle)
        {
        }

        #endregion

        /// <summary>
        /// Each read returns a new array, but it always holds the same button instance.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls =>
	        new NSControl[]{this.btnResetUsername};

        #region Properties

        public new HubCredentialsMyAccountSettingsView View => (HubCredentialsMyAccountSettingsView)base.View;

        // { KVO will require this setter and getter. }

        [Export("username")]
        private string Username
        {
	        get => this.usernameValue;
	        set
	        {
		        WillChangeValue("username");
		        this.usernameValue = value;
		        DidChangeValue("username");
	        }
        }

        [Outlet]
        private HeaderView hvHeader
        {
	        get => this.hvHeaderValue;
	        set => this.hvHeaderValue = value;
        }

		#endregion

		#region Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.hvHeader.Title = UIResources.gbDaldevelHubMyAccountSettings;
			this.hvHeader.Image = ImageResources.CredentialHubLarge;

			// Styles the button as a rounded, bordered momentary push button in the system font.
			this.btnResetUsername.Title = UIResources.butClear;
			this.btnResetUsername.BezelStyle = NSBezelStyle.Rounded;
			this.btnResetUsername.Bordered = true;
			this.btnResetUsername.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
			this.btnResetUsername.SetButtonType(NSButtonType.MomentaryPushIn);
			this.btnResetUsername.Activated += this.ResetUsernameActivated;

			// A null stored name becomes an empty string, so Username starts non-null.
			this.Username = DataSourceManager.UserSettings.HubUsername ?? string.Empty;
		}

		public override bool OnBeforeOKClick()
		{
			// Settings are written only when the base accepts the click. An empty username is
			// saved as an empty string.
			if (!base.OnBeforeOKClick()) { return false; }

			DataSourceManager.UserSettings.HubUsername = this.Username ?? string.Empty;
			DataSourceManager.SaveUserSettings();

			return true;
		}

        public override bool Release()
        {
            // If the base refuses the release, false is returned and the handler stays attached.
            if (!base.Release()) { return false; }

            this.btnResetUsername.Activated -= this.ResetUsernameActivated;

            return true;
        }

        private void ReleaseDesignerOutlets()
        {
	        if (this.hvHeader != null)
	        {
		        this.hvHeader.Dispose();
		        this.hvHeader = null;
	        }
        }
        
        #endregion
			
	    #region GUI Events

	    /// <summary>
	    /// Changes only the bound property; the stored setting changes only if OK is then accepted.
	    /// </summary>
	    private void ResetUsernameActivated(object sender, EventArgs e)
	    {
		    this.Username = string.Empty;
	    }

	    #endregion
    }
}
