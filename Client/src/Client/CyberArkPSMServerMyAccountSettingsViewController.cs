/*
 * Edits a CyberArk PSM server account made of a user name, a domain and a password, each held in a
 * field exposed under an exported key. AddAccountSpecificRowsToBox binds one control to each key,
 * so edits flow into the fields and writes made in code flow back to the controls. LoadSettings
 * and SaveSettings copy the three values between the view and a DataSourceUserSettings object,
 * turning a null password into an empty string in both directions. ClearFields and ClearSettings
 * blank the view and the stored copy separately, and the save location is kept in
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
using Daldevel.Utils;

namespace Client
{
    public class CyberArkPSMServerMyAccountSettingsViewController : BaseMyAccountSettingsViewController
    {
        /// <summary>
        /// Backing fields for the exported properties below; they are read and written only through
        /// those properties, so each change raises a key-value notification.
        /// </summary>
        private string domain;
        private string password;
        private string username;

        public CyberArkPSMServerMyAccountSettingsViewController (NativeHandle handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public CyberArkPSMServerMyAccountSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        public CyberArkPSMServerMyAccountSettingsViewController(ConnectionEngine engine)
            : base(engine)
        {
        }

        protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.CyberArkPSMServer;

        [Export("domain")]
        private string Domain
        {
            get
            {
                return domain;
            }
            set
            {
                WillChangeValue("domain");
                domain = value;
                DidChangeValue("domain");
            }
        }

        /// <summary>
        /// The password goes through the same notifying setter as the other values, so the password
        /// view's text field is updated when a value is loaded or cleared.
        /// </summary>
        [Export("password")]
        private string Password
        {
            get
            {
                return password;
            }
            set
            {
                WillChangeValue("password");
                password = value;
                DidChangeValue("password");
            }
        }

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

            UITextFieldCell userNameCell = new UITextFieldCell();
            // With ContinuouslyUpdatesValue set, each keystroke reaches Username and Domain
            // immediately instead of only when editing ends.
            userNameCell.NativeTextField.Bind("value", this, "username", bindingOptions);

            UITextFieldCell domainCell = new UITextFieldCell();
            domainCell.NativeTextField.Bind("value", this, "domain", bindingOptions);

            // The password cell is built with the connection engine, and the binding targets the
            // text field inside its password view rather than the cell itself.
            UIPasswordViewCell passwordCell = new UIPasswordViewCell(this.Engine);
            passwordCell.NativePasswordView.TextField.Bind("value", this, "password", bindingOptions);
            // The toggle button is shown and the option button hidden, leaving a plain
            // reveal-or-hide password entry.
            passwordCell.NativePasswordView.ShowToggleButton = true;
            passwordCell.NativePasswordView.ShowOptionButton = false;

            // The rows appear in the order they are created here: user name, then domain, then
            // password.
            box.CreateStandardRow(new UICell[] {
                new UILabelCell(UIResources.lblUserName),
                userNameCell
            });

            box.CreateStandardRow(new UICell[] {
                new UILabelCell(UIResources.lblDomain),
                domainCell
            });

            box.CreateStandardRow(new UICell[] {
                new UILabelCell(UIResources.lblPassword),
                passwordCell
            });
        }

        protected override void ClearFields()
        {
            // Clearing goes through the properties so all three bound controls are emptied
            // together.
            this.Username = string.Empty;
            this.Domain = string.Empty;
            this.Password = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.CyberArkPSMServerUsername = string.Empty;
            userSettings.CyberArkPSMServerDomain = string.Empty;
            userSettings.CyberArkPSMServerPassword = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            this.Username = userSettings.CyberArkPSMServerUsername;
            this.Domain = userSettings.CyberArkPSMServerDomain;
            // NullToEmpty turns a stored null password into "", so the password text field always
            // receives a string; user name and domain are passed through unchanged, null included.
            this.Password = StringUtils.NullToEmpty(userSettings.CyberArkPSMServerPassword);
        }

        protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
        {
            return DataSourceManager.UserSettings.CyberArkPSMServerSaveLocation;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.CyberArkPSMServerUsername = this.Username;
            userSettings.CyberArkPSMServerDomain = this.Domain;
            // The same normalization on save means an untouched password is stored as "" rather
            // than null.
            userSettings.CyberArkPSMServerPassword = StringUtils.NullToEmpty(this.Password);
        }

        protected override void SaveSettingsGeneral()
        {
            // Copies the inherited saveLocation value into the CyberArk PSM server slot of the
            // shared user settings.
            DataSourceManager.UserSettings.CyberArkPSMServerSaveLocation = saveLocation;
        }
    }
}
