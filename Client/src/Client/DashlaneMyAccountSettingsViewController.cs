/*
 * Edits a Dashlane account made of a user name and a password. Each value lives in a field exposed
 * through a notifying, exported property, and AddAccountSpecificRowsToBox binds a text field and a
 * password view to those keys with continuous updates. LoadSettings, SaveSettings, ClearFields and
 * ClearSettings move or blank the pair between the view and a DataSourceUserSettings object, and
 * the save location is kept in DataSourceManager.UserSettings.
 */
using Foundation;
using AppKit;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Client
{
    public class DashlaneMyAccountSettingsViewController : BaseMyAccountSettingsViewController
    {
        private string password;
        private string username;

        public DashlaneMyAccountSettingsViewController (NativeHandle handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public DashlaneMyAccountSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        public DashlaneMyAccountSettingsViewController(ConnectionEngine engine)
            : base(engine)
        {
        }

        protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.Dashlane;

        /// <summary>
        /// The setter raises change notifications on the "password" key so the password view's text
        /// field follows values loaded or cleared in code.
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
            // With ContinuouslyUpdatesValue set, every keystroke is pushed into Username
            // immediately.
            userNameCell.NativeTextField.Bind("value", this, "username", bindingOptions);

            // The password cell takes the connection engine; the binding targets the text field
            // inside its password view.
            UIPasswordViewCell passwordCell = new UIPasswordViewCell(this.Engine);
            passwordCell.NativePasswordView.TextField.Bind("value", this, "password", bindingOptions);
            // Shows the reveal toggle and hides the option button, leaving a plain password entry.
            passwordCell.NativePasswordView.ShowToggleButton = true;
            passwordCell.NativePasswordView.ShowOptionButton = false;

            // Rows are laid out in creation order: user name, then password.
            box.CreateStandardRow(new UICell[] {
                new UILabelCell(UIResources.lblUserName),
                userNameCell
            });

            box.CreateStandardRow(new UICell[] {
                new UILabelCell(UIResources.lblPassword),
                passwordCell
            });
        }

        protected override void ClearFields()
        {
            this.Username = string.Empty;
            // Uses the properties rather than the fields so both bound controls are emptied.
            this.Password = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.DashlaneUsername = string.Empty;
            userSettings.DashlanePassword = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            this.Username = userSettings.DashlaneUsername;
            // Both values are copied without normalization, so a null stored password reaches the
            // property and its bound field as null.
            this.Password = userSettings.DashlanePassword;
        }

        protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
        {
            return DataSourceManager.UserSettings.DashlaneSaveLocation;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.DashlaneUsername = this.Username;
            // The password is saved exactly as held, so an empty field is stored as "".
            userSettings.DashlanePassword = this.Password;
        }

        protected override void SaveSettingsGeneral()
        {
            // Copies the inherited saveLocation value into the Dashlane slot of the shared user
            // settings.
            DataSourceManager.UserSettings.DashlaneSaveLocation = saveLocation;
        }
    }
}
