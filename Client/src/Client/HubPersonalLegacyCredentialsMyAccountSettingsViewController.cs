/*
 * Holds the per-user account settings for the personal hub kind, which here is a single username
 * shown in one bound text field. The base class drives the flow and calls the Load, Save and Clear
 * hooks with a DataSourceUserSettings object. The username reaches the screen only through
 * key-value binding, so it must always be assigned through the Username property. The chosen save
 * location lives on DataSourceManager.UserSettings, not in the per-location settings object.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Client
{
    public class HubPersonalLegacyCredentialsMyAccountSettingsViewController : BaseMyAccountSettingsViewController
	{
		public HubPersonalLegacyCredentialsMyAccountSettingsViewController (ObjCRuntime.NativeHandle handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public HubPersonalLegacyCredentialsMyAccountSettingsViewController(NSCoder coder) : base(coder)
		{
		}

        public HubPersonalLegacyCredentialsMyAccountSettingsViewController(ConnectionEngine engine) : base(engine, USER_CONTROL_NAME, NSBundle.MainBundle)
        { }

        private String username;
        /// <summary>
        /// Name of the view resource the base constructor loads from the main bundle.
        /// </summary>
        private const String USER_CONTROL_NAME = "HubPersonalCredentialsMyAccountSettingsView";

        /// <summary>
        /// Tells the base class which kind of account settings this controller edits.
        /// </summary>
        protected override MyAccountSettingsType MyAccountSettingsType
        {
            get => MyAccountSettingsType.DaldevelHubPersonal;
        }
        
        /// <summary>
        /// Exported as "username" so the key path bound in AddAccountSpecificRowsToBox resolves.
        /// The setter wraps the assignment in WillChangeValue and DidChangeValue, which is what
        /// makes the text field refresh after LoadSettings or ClearFields.
        /// </summary>
        [Export("username")]
        private String Username
        {
            get
            {
				return this.username;
            }
            set
            {
                WillChangeValue("username");
				this.username = value;
                DidChangeValue("username");
            }
        }

        protected override void AddAccountSpecificRowsToBox(UIBox box)
        {
			// With ContinuouslyUpdatesValue, each keystroke is pushed into Username instead of
			// only when editing ends.
			BindingOptions continuousUpdate = new BindingOptions { ContinuouslyUpdatesValue = true };

            // username
            UITextFieldCell txUsername = new UITextFieldCell(300);
            txUsername.NativeTextField.Bind("value", this, "username", continuousUpdate);
            box.CreateStandardRow(new UILabelCell(UIResources.lblUserName, 150, true), txUsername);
        }

        protected override void ClearFields()
        {
			Username = string.Empty;
        }

        /// <summary>
        /// Clears only the stored value. The on-screen field is reset separately by ClearFields.
        /// </summary>
        protected override void ClearSettings(DataSourceUserSettings userSettings)
		{
			userSettings.HubPersonalUsername = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
			Username = userSettings.HubPersonalUsername;
        }

        protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
        {
			return DataSourceManager.UserSettings.HubPersonalSaveLocation;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.HubPersonalUsername = Username;
        }

        /// <summary>
        /// saveLocation comes from the base class and is written to the global user settings.
        /// </summary>
        protected override void SaveSettingsGeneral()
        {
			DataSourceManager.UserSettings.HubPersonalSaveLocation = this.saveLocation;
        }
    }
}
