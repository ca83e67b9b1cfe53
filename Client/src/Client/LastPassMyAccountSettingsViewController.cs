/*
 * Lets the user view and edit a LastPass email and master password on an account settings page
 * built by the base controller. Stored settings reach the Email and MasterPassword properties in
 * LoadSettings. Two-way text field bindings show those properties and write edits back into them.
 * SaveSettings copies them into the LastPass username and password settings. ClearFields empties
 * only the on-screen values, and ClearSettings empties only the stored ones. The save location is
 * read from and written to DataSourceManager.UserSettings on its own, through the inherited
 * saveLocation field.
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
    public partial class LastPassMyAccountSettingsViewController : BaseMyAccountSettingsViewController
    {
        /// <summary>
        /// Changed only through the Email setter, so bindings see each update.
        /// </summary>
        private string email;
        /// <summary>
        /// Changed only through the MasterPassword setter, which raises the notifications that
        /// bindings need.
        /// </summary>
        private string masterPassword;

        public LastPassMyAccountSettingsViewController(NativeHandle handle) : base(handle)
        {
        }

        /// <summary>
        /// The exported initWithCoder: selector lets this controller be created from an archive.
        /// </summary>
        [Export("initWithCoder:")]
        public LastPassMyAccountSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The engine is passed up to the base class and is used later as Engine for the password
        /// cell.
        /// </summary>
        public LastPassMyAccountSettingsViewController(ConnectionEngine engine) : base(engine)
        {
        }

        /// <summary>
        /// Selects the LastPass account type for the base page.
        /// </summary>
        protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.LastPass;

        /// <summary>
        /// Raising change notifications keeps the bound text field in step when code assigns the
        /// email.
        /// </summary>
        [Export("email")]
        private string Email
        {
            get => email;
            set
            {
                WillChangeValue("email");
                email = value;
                DidChangeValue("email");
            }
        }

        /// <summary>
        /// The exported key "masterPassword" must match the key path bound in
        /// AddAccountSpecificRowsToBox.
        /// </summary>
        [Export("masterPassword")]
        private string MasterPassword
        {
            get => masterPassword;
            set
            {
                WillChangeValue("masterPassword");
                masterPassword = value;
                DidChangeValue("masterPassword");
            }
        }

        protected override void AddAccountSpecificRowsToBox(UIBox box)
        {
            // A single options object is shared by the email and password bindings.
            var sharedBinding = new BindingOptions()
            {
                ContinuouslyUpdatesValue = true
            };

            var txtEmail = new UITextFieldCell(300f);
            // ContinuouslyUpdatesValue writes every keystroke back, so a save made while the field
            // still has focus keeps the latest input.
            txtEmail.NativeTextField.Bind("value", this, "email", sharedBinding);

            box.CreateStandardRow(new UILabelCell(UIResources.lblEmail, 150, true), txtEmail);

            // The password cell takes the engine, which the plain email cell does not.
            var txtPassword = new UIPasswordViewCell(Engine, 300f);
            txtPassword.NativePasswordView.TextField.Bind("value", this, "masterPassword", sharedBinding);
            txtPassword.NativePasswordView.ShowOptionButton = false;
            txtPassword.NativePasswordView.ShowToggleButton = true;

            box.CreateStandardRow(new UILabelCell(UIResources.lblMasterPassword, 150, true), txtPassword);
        }

        protected override void ClearFields()
        {
            // Assigning through the properties also blanks both bound fields.
            Email = string.Empty;
            MasterPassword = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            // Only stored values are emptied here; the fields on screen stay as they are.
            userSettings.LastPassUsername = string.Empty;
            userSettings.LastPassPassword = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            // The email entered here is stored as the LastPass username setting, and the master
            // password as LastPassPassword.
            Email = userSettings.LastPassUsername;
            // A null stored password stays null in MasterPassword.
            MasterPassword = userSettings.LastPassPassword;
        }

        protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
        {
            // Taken from the global user settings rather than from a settings object argument.
            return DataSourceManager.UserSettings.LastPassSaveLocation;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            // The properties hold the latest typed text because the bindings update on each
            // keystroke.
            userSettings.LastPassUsername = Email;
            userSettings.LastPassPassword = MasterPassword;
        }

        protected override void SaveSettingsGeneral()
        {
            // Mirrors LoadSettingsGeneral by storing the inherited saveLocation value as the
            // LastPass save location.
            DataSourceManager.UserSettings.LastPassSaveLocation = saveLocation;
        }
    }
}
