/*
 * Lets the user view and edit a Keeper email and master password on an account settings page whose
 * layout and flow come from the base controller. LoadSettings copies stored values into the Email
 * and Password properties, and the text field bindings show those values and write edits back.
 * SaveSettings copies them into the settings object, while ClearSettings blanks the stored values
 * and ClearFields blanks only the fields. The save location travels separately, through the
 * General hooks, the global DataSourceManager.UserSettings and the inherited saveLocation field.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;

namespace Client
{   
    public partial class KeeperMyAccountSettingsViewController : BaseMyAccountSettingsViewController
    {
        /// <summary>
        /// Written only through the Email setter, so bound fields are told of each change.
        /// </summary>
        private string email;
        /// <summary>
        /// Written only through the Password setter, for the same reason as email.
        /// </summary>
        private string password;
       
        public KeeperMyAccountSettingsViewController(NativeHandle handle) : base(handle)
        {
        }

        /// <summary>
        /// The exported initWithCoder: selector lets the runtime build this controller when it is
        /// unarchived.
        /// </summary>
        [Export("initWithCoder:")]
        public KeeperMyAccountSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The engine goes to the base class and is read back as Engine when the password cell is
        /// built.
        /// </summary>
        public KeeperMyAccountSettingsViewController(ConnectionEngine engine) : base(engine)
        {
        }

        /// <summary>
        /// Raising change notifications lets the bound email field show values set by LoadSettings
        /// and ClearFields.
        /// </summary>
        [Export("email")]
        private string Email
        {
            get => email;
            set
            {
                // The assignment sits between WillChangeValue and DidChangeValue, so observers can
                // read both the old and the new value.
                WillChangeValue("email");
                email = value;
                DidChangeValue("email");
            }
        }

        /// <summary>
        /// The exported key "password" is what the bindings in AddAccountSpecificRowsToBox refer to
        /// as "self.password".
        /// </summary>
        [Export("password")]
        private string Password
        {
            get => password;
            set
            {
                WillChangeValue("password");
                password = value;
                DidChangeValue("password");
            }
        }

        /// <summary>
        /// Tells the base page which account type this controller handles.
        /// </summary>
        protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.Keeper;

        protected override void AddAccountSpecificRowsToBox(UIBox box)
        {
            // One options object serves both text bindings.
            var sharedBinding = new BindingOptions()
            {
                ContinuouslyUpdatesValue = true
            };

            var txtEmail = new UITextFieldCell(300f);
            // ContinuouslyUpdatesValue copies each keystroke into the property, so saving without
            // leaving the field keeps the text typed so far.
            txtEmail.NativeTextField.Bind("value", this, "self.email", sharedBinding);

            box.CreateStandardRow(new UILabelCell(UIResources.lblEmail, 150, true), txtEmail);

            // The password cell is built with the engine, unlike the plain email cell.
            var txtPassword = new UIPasswordViewCell(Engine, 300f);
            txtPassword.NativePasswordView.TextField.Bind("value", this, "self.password", sharedBinding);
            txtPassword.NativePasswordView.ShowToggleButton = true;
            txtPassword.NativePasswordView.ShowOptionButton = false;

            box.CreateStandardRow(new UILabelCell(UIResources.lblMasterPassword, 150, true), txtPassword);
        }

        protected override void ClearFields()
        {
            // Going through the setters rather than the fields makes the bound text fields blank
            // as well.
            Email = string.Empty;
            Password = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            // Only the settings object is changed here; the on-screen fields keep their values
            // until ClearFields runs.
            userSettings.KeeperUsername = string.Empty;
            userSettings.KeeperPassword = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            // The email entered here is stored as the Keeper username setting.
            Email = userSettings.KeeperUsername;
            Password = userSettings.KeeperPassword;
        }

        protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
        {
            // Read from the global user settings, not from a settings object passed in like the
            // other hooks.
            return DataSourceManager.UserSettings.KeeperSaveLocation;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            // A null loaded into Email and left unedited is written back as null.
            userSettings.KeeperUsername = Email;
            userSettings.KeeperPassword = Password;
        }

        protected override void SaveSettingsGeneral()
        {
            // Mirrors LoadSettingsGeneral, storing the inherited saveLocation value in the Keeper
            // slot.
            DataSourceManager.UserSettings.KeeperSaveLocation = saveLocation;
        }
    }
}
