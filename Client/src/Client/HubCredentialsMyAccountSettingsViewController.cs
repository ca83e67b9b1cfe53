/*
 * Edits a single user name for one of two hub account kinds, chosen by the isPam flag passed to
 * the engine constructor. The flag selects the reported settings type and which
 * DataSourceUserSettings username and save-location members each override reads, writes or clears,
 * so one instance only ever touches one kind. The user name is exposed under an exported key and
 * bound to a text field with continuous updates.
 */
using ObjCRuntime;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using AppKit;

namespace Client
{
    public class HubCredentialsMyAccountSettingsViewController : BaseMyAccountSettingsViewController
    {
        /// <summary>
        /// Fixed at construction; the handle and coder constructors never assign it, so instances
        /// created through them keep the default false and act as the HubCredential kind.
        /// </summary>
        private readonly bool isPam;
        private string username;

        public HubCredentialsMyAccountSettingsViewController (NativeHandle handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public HubCredentialsMyAccountSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        public HubCredentialsMyAccountSettingsViewController(ConnectionEngine engine, bool isPam)
            : base(engine)
        {
            this.isPam = isPam;
        }

        /// <summary>
        /// Example: constructed with isPam true, this reports HubPam and every override below uses
        /// the HubPam members; with false it reports HubCredential and uses the Hub members.
        /// </summary>
        protected override MyAccountSettingsType MyAccountSettingsType => isPam ? MyAccountSettingsType.HubPam : MyAccountSettingsType.HubCredential;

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

        protected override void AddAccountSpecificRowsToBox(UIBox box)
        {
            BindingOptions bindingOptions = new BindingOptions
            {
                ContinuouslyUpdatesValue = true,
            };

            UITextFieldCell emailCell = new UITextFieldCell();
            // Although the cell is named for an email, it is bound to the username key and
            // labelled as a user name.
            emailCell.NativeTextField.Bind("value", this, "username", bindingOptions);

            box.CreateStandardRow(new UICell[] {
                new UILabelCell(UIResources.lblUserName),
                emailCell
            });
        }

        protected override void ClearFields()
        {
            this.Username = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            // Only the member for the current kind is blanked; the other kind's stored user name
            // is left as it was.
            if (this.isPam)
            {
                userSettings.HubPamUsername = string.Empty;
            }
            else
            {
                userSettings.HubUsername = string.Empty;
            }
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            // Writes the property, so the change notification fires and a bound field already on
            // screen shows the loaded name.
            this.Username = this.isPam ? userSettings.HubPamUsername : userSettings.HubUsername;
        }

        protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
        {
            // The save location comes from the same branch as the user name, so both stay with one
            // kind.
            return this.isPam ? DataSourceManager.UserSettings.HubPamSaveLocation : DataSourceManager.UserSettings.HubSaveLocation;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            if (this.isPam)
            {
                // Reads the backing field directly while the other branch uses the property; the
                // getter returns that same field, so both branches save the same value.
                userSettings.HubPamUsername = this.username;
            }
            else
            {
                userSettings.HubUsername = this.Username;
            }
        }

        protected override void SaveSettingsGeneral()
        {
            if (this.isPam)
            {
                // Copies the inherited saveLocation value into whichever hub save-location member
                // matches isPam.
                DataSourceManager.UserSettings.HubPamSaveLocation = this.saveLocation;
            }
            else
            {
                DataSourceManager.UserSettings.HubSaveLocation = this.saveLocation;
            }
        }
    }
}
