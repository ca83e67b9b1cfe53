/*
 * Edits the DPS account settings: a user name shown in a bound text field, plus a
 * Windows-authentication flag. Both values are exported for key-value observing and travel
 * together through clear, load and save, so the flag read from DataSourceUserSettings is written
 * back unchanged unless code sets it. The save location is read from and written to
 * DataSourceManager.UserSettings.
 */
using ObjCRuntime;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Client
{
    public class DPSMyAccountSettingsViewController : BaseMyAccountSettingsViewController
    {
        private string username;
        /// <summary>
        /// Holds the DPSUseWindowsAuthentication value between LoadSettings and SaveSettings; it is
        /// reset to false by ClearFields.
        /// </summary>
        private bool useWindowsAuthentication;

        public DPSMyAccountSettingsViewController (NativeHandle handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public DPSMyAccountSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        public DPSMyAccountSettingsViewController(ConnectionEngine engine)
            : base(engine)
        {
        }

        protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.DPS;

        [Export("username")]
        private string Username
        {
            get
            {
                return username;
            }
            set
            {
                WillChangeValue("username");
                username = value;
                DidChangeValue("username");
            }
        }

        /// <summary>
        /// Exported and notifying like Username, so any binding to the "useWindowsAuthentication"
        /// key follows writes made in code.
        /// </summary>
        [Export("useWindowsAuthentication")]
        private bool UseWindowsAuthentication
        {
            get
            {
                return useWindowsAuthentication;
            }
            set
            {
                WillChangeValue("useWindowsAuthentication");
                useWindowsAuthentication = value;
                DidChangeValue("useWindowsAuthentication");
            }
        }

        protected override void AddAccountSpecificRowsToBox(UIBox box)
        {
            BindingOptions bindingOptions = new BindingOptions
            {
                ContinuouslyUpdatesValue = true,
            };

            UITextFieldCell userNameCell = new UITextFieldCell();
            // "self.username" names the same exported property as "username";
            // ContinuouslyUpdatesValue sends each keystroke to it.
            userNameCell.NativeTextField.Bind("value", this, "self.username", bindingOptions);

            box.CreateStandardRow(new UICell[] {
                new UILabelCell(UIResources.lblUserName),
                userNameCell
            });
        }

        protected override void ClearFields()
        {
            this.Username = string.Empty;
            // Resets both values through their properties so observers are notified; false matches
            // what ClearSettings stores.
            this.UseWindowsAuthentication = false;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.DPSUsername = string.Empty;
            userSettings.DPSUseWindowsAuthentication = false;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            this.Username = userSettings.DPSUsername;
            // The flag is copied as-is from the stored settings.
            this.UseWindowsAuthentication = userSettings.DPSUseWindowsAuthentication;
        }

        protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
        {
            return DataSourceManager.UserSettings.DPSSaveLocation;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.DPSUsername = this.Username;
            // The flag is written back together with the user name, so a value loaded earlier
            // survives a save.
            userSettings.DPSUseWindowsAuthentication = this.UseWindowsAuthentication;
        }

        protected override void SaveSettingsGeneral()
        {
            // Copies the inherited saveLocation value into the DPS slot of the shared user
            // settings.
            DataSourceManager.UserSettings.DPSSaveLocation = saveLocation;
        }
    }
}
