/*
 * Supplies the BeyondTrust Password Safe page of the my-account settings dialog. It adds username,
 * domain and password rows to the base controller's grid. It also copies those three values
 * between key-value-coded fields and the BeyondTrustPasswordSafe properties of a
 * DataSourceUserSettings object. The base class chooses the save location and the settings object
 * and calls LoadSettings, SaveSettings and ClearSettings, while the bound controls edit the fields
 * directly.
 */
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client
{
    public class BeyondTrustPasswordSafeMyAccountSettingsViewController : BaseMyAccountSettingsViewController
    {
        /// <summary>
        /// Label column width shared by all three rows, so the labels line up.
        /// </summary>
        private const int LABEL_WIDTH = 150;

        private const int TEXTFIELD_WIDTH = 300;

        private string domain;

        private string password;

        private string username;

        public BeyondTrustPasswordSafeMyAccountSettingsViewController(ConnectionEngine engine) : base(engine) { }

        protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.BeyondTrustPasswordSafe;

        [Export("domain")]
        private string Domain
        {
            get { return domain; }
            set {
                // The key passed here must match the Export name and the binding key "domain".
                // Assigning through this setter is what refreshes the bound text field.
                WillChangeValue("domain");
                domain = value;
                DidChangeValue("domain");
            }
        }

        [Export("password")]
        private string Password
        {
            get { return password; }
            set {
                WillChangeValue("password");
                password = value;
                DidChangeValue("password");
            }
        }

        [Export("username")]
        private string Username
        {
            get { return username; }
            set {
                WillChangeValue("username");
                username = value;
                DidChangeValue("username");
            }
        }

        protected override void AddAccountSpecificRowsToBox(UIBox box)
        {
            // ContinuouslyUpdatesValue copies each keystroke into the fields, so SaveSettings
            // reads the latest text even while a field is still being edited.
            var opts = new BindingOptions { ContinuouslyUpdatesValue = true };

            var textField1 = new UITextFieldCell(TEXTFIELD_WIDTH);
            textField1.NativeTextField.Bind("value", this, "username", opts);
            box.CreateStandardRow(new UILabelCell(UIResources.lblUserName, LABEL_WIDTH), textField1);

            var textField2 = new UITextFieldCell(TEXTFIELD_WIDTH);
            textField2.NativeTextField.Bind("value", this, "domain", opts);
            box.CreateStandardRow(new UILabelCell(UIResources.lblDomain, LABEL_WIDTH), textField2);

            // The password cell is 320 wide, against 300 for the plain text fields.
            var textField3 = new UIPasswordViewCell(Engine, TEXTFIELD_WIDTH + 20);
            textField3.NativePasswordView.TextField.Bind("value", this, "password", opts);
            textField3.NativePasswordView.ShowToggleButton = true;
            textField3.NativePasswordView.ShowOptionButton = false;
            box.CreateStandardRow(new UILabelCell(UIResources.lblPassword, LABEL_WIDTH), textField3);
        }

        protected override void ClearFields()
        {
            // Goes through the properties so the bound controls empty too; saved settings stay
            // unchanged until OK.
            Domain = string.Empty;
            Username = string.Empty;
            Password = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.BeyondTrustPasswordSafeUsername = string.Empty;
            userSettings.BeyondTrustPasswordSafeDomain = string.Empty;
            userSettings.BeyondTrustPasswordSafePassword = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            // Uses the notifying setters, so the values reach the controls whether or not the
            // bindings already exist.
            Password = userSettings.BeyondTrustPasswordSafePassword;
            Domain = userSettings.BeyondTrustPasswordSafeDomain;
            Username = userSettings.BeyondTrustPasswordSafeUsername;
        }

        protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
        {
            return DataSourceManager.UserSettings.BeyondTrustPasswordSafeSaveLocation;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            // Writes the current field values. The base class decides whether the target is local
            // or data-source settings and clears the other.
            userSettings.BeyondTrustPasswordSafeUsername = Username;
            userSettings.BeyondTrustPasswordSafeDomain = Domain;
            userSettings.BeyondTrustPasswordSafePassword = Password;
        }

        protected override void SaveSettingsGeneral()
        {
            DataSourceManager.UserSettings.BeyondTrustPasswordSafeSaveLocation = saveLocation;
        }
    }
}
