/*
 * Dialog controller that loads the stored Dashlane username, password and device ID into
 * observable properties, edits them through two bound password fields, and writes them back when
 * OK is accepted. AwakeFromNib binds the text fields first and then assigns the stored values, so
 * the fields display them. After that, every keystroke flows back into the backing fields through
 * the bindings. The generate action replaces the device ID using the current username and
 * password. OnBeforeOKClick copies the backing fields into the user settings and saves them,
 * unless the base check refuses.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DashlaneMyAccountSettingsViewController")]
    public class DashlaneMyAccountSettingsViewController : BaseViewController
    {
        public DashlaneMyAccountSettingsViewController (IntPtr handle) : base (handle)
        {
        }

		[Export("initWithCoder:")]
        public DashlaneMyAccountSettingsViewController (NSCoder coder) : base (coder)
        {
        }

        public DashlaneMyAccountSettingsViewController() : base("DashlaneMyAccountSettingsViewController", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// OnBeforeOKClick reads these backing fields directly, so values edited through the
        /// bindings must land here.
        /// </summary>
        private string _deviceID;

        private string _password;

        private string _username;

        public new DashlaneMyAccountSettingsView View => (DashlaneMyAccountSettingsView)base.View;

        /// <summary>
        /// Exported under the key the text field binding uses; the Will/DidChangeValue pair tells
        /// Cocoa bindings to refresh the field when the value is set from code, such as a generated
        /// device ID.
        /// </summary>
        [Export("deviceID")]
        private string DeviceID
        {
            get => this._deviceID;
            set
            {
                WillChangeValue("deviceID");
                this._deviceID = value;
                this.DidChangeValue("deviceID");
            }
        }

        [Export("password")]
        private string Password
        {
            get => this._password;
            set
            {
                WillChangeValue("password");
                this._password = value;
                this.DidChangeValue("password");
            }
        }

        /// <summary>
        /// Filled from the settings in AwakeFromNib, passed to the device ID generator, and written
        /// back on OK.
        /// </summary>
        [Export("username")]
        private string Username
        {
            get => this._username;
            set
            {
                WillChangeValue("username");
                this._username = value;
                this.DidChangeValue("username");
            }
        }

        public override void AwakeFromNib()
        {
	        base.AwakeFromNib();
            this.hvHeader.Image = ImageResources.DashboardDashlaneLarge;
            this.hvHeader.Title = UIResources.gbDashlaneMyAccountSettings;
            // ContinuouslyUpdatesValue pushes each keystroke into the property instead of waiting
            // for editing to end, so the backing field is current when OK is clicked.
            this.pvPassword.TextField.Bind("Value", this, "password", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
            this.pvPassword.ShowToggleButton = true;
            this.pvPassword.ShowOptionButton = false;

            this.pvDeviceID.TextField.Bind("Value", this, "deviceID", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
            this.pvDeviceID.ShowToggleButton = true;
            this.pvDeviceID.ShowOptionButton = false;

            // These assignments go through the properties rather than the fields so that change
            // notifications reach the fields bound above; the bindings must already exist, which
            // is why this step comes last.
            this.Username = DataSourceManager.UserSettings.DashlaneUsername;
            this.Password = DataSourceManager.UserSettings.DashlanePassword;
            this.DeviceID = DataSourceManager.UserSettings.DashlaneUki;
        }

        public override bool OnBeforeOKClick()
        {
	        // A false result from the base check keeps the stored settings unchanged.
	        if (base.OnBeforeOKClick() == false) return false;

	        DataSourceManager.UserSettings.DashlaneUsername = this._username;
	        DataSourceManager.UserSettings.DashlanePassword = this._password;
	        DataSourceManager.UserSettings.DashlaneUki = this._deviceID;
	        DataSourceManager.SaveUserSettings();

	        return true;
        }

        [Action("butGenerateDeviceID_Click:")]
        private void butGenerateDeviceID_Click(NSObject sender)
        {
	        // The setter raises a change notification, so the new ID appears in pvDeviceID at once
	        // and is saved on OK.
	        this.DeviceID = DashlaneHelper.GetDeviceID(this.Username, this.Password);
        }

        #pragma warning disable 0169, 0649
        
        [Outlet]
    	private RDMPasswordView pvDeviceID { get; set; }

        [Outlet]
    	private RDMPasswordView pvPassword { get; set; }

        [Outlet]
    	private HeaderView hvHeader { get; set; }

        #pragma warning restore 0169, 0649

        /// <summary>
        /// Disposes each outlet and sets it to null, so a second call skips it.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (pvDeviceID != null)
            {
                pvDeviceID.Dispose();
                pvDeviceID = null;
            }

            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }
        }
    }
}
