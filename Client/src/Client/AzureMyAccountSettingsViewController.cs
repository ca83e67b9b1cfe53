/*
 * Keeps the Azure sign-in options in four properties that Cocoa bindings tie to three checkboxes
 * and a text field, and copies them to and from a DataSourceUserSettings object. The base LoadView
 * first reads the save location through LoadSettingsGeneral, then fills the properties through
 * LoadSettings, and only after that builds the rows. The bound controls therefore show the loaded
 * values as soon as they appear. On OK, the base class calls SaveSettingsGeneral and then either
 * SaveSettings or ClearSettings on the local or data source settings, depending on the resolved
 * location.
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
    /// <summary>
    /// Azure sign-in options: interactive prompt, az CLI, PowerShell and a login hint.
    /// </summary>
    public class AzureMyAccountSettingsViewController : BaseMyAccountSettingsViewController
    {
        /// <summary>
        /// Each backing field is written only through its property, whose WillChangeValue and
        /// DidChangeValue pair tells the bound control to refresh; assigning the field directly
        /// would leave the control showing the old value.
        /// </summary>
        private bool azCliLogin;

        private bool powershellLogin;

        private bool usePromptCred;

        private string username;

        public AzureMyAccountSettingsViewController(ObjCRuntime.NativeHandle handle) : base(handle) { }

        [Export("initWithCoder:")]
        public AzureMyAccountSettingsViewController(NSCoder coder) : base(coder) { }

        public AzureMyAccountSettingsViewController(ConnectionEngine engine) : base(engine) { }

        /// <summary>
        /// Reports the key vault settings type, so the header image and title come from the key
        /// vault entry.
        /// </summary>
        protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.AzureKeyVault;

        // Binded
        [Export("azCliLogin")]
        private bool AzCliLogin
        {
            get { return azCliLogin; }
            set {
                WillChangeValue("azCliLogin");
                azCliLogin = value;
                DidChangeValue("azCliLogin");
            }
        }

        // Binded
        [Export("powershellLogin")]
        private bool PowershellLogin
        {
            get { return powershellLogin; }
            set {
                WillChangeValue("powershellLogin");
                powershellLogin = value;
                DidChangeValue("powershellLogin");
            }
        }

        // Binded
        [Export("usePromptCred")]
        private bool UsePromptCred
        {
            get { return usePromptCred; }
            set {
                WillChangeValue("usePromptCred");
                usePromptCred = value;
                DidChangeValue("usePromptCred");
            }
        }

        // Binded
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
            // The warning row uses the same 150-point leading space as the checkbox rows, so its
            // text lines up with them.
            var label = new UILabelCell("Please note that Powershell login is not surpported and can cause issues on RDM Mac.", false);
            label.NativeLabel.TextColor = NSColor.SystemRed;
            label.NativeLabel.Alignment = NSTextAlignment.Left;
            // The 150-point space cell matches the width of the label cell on the username row, so
            // all controls start in one column.
            box.CreateStandardRow(
                new UISpaceCell(150),
                label);

            var check1 = new UICheckBoxCell(UIResources.lblUseAzurePwshAuth);
            // Key paths here are prefixed with "self.", which resolves to the same exported
            // properties as a bare key.
            check1.NativeButton.Bind("value", this, "self.powershellLogin");
            box.CreateCheckboxRow(
                new UISpaceCell(150),
                check1);

            // The Azure CLI checkbox is not tied to the PowerShell one, so both options can be
            // ticked at the same time.
            var check2 = new UICheckBoxCell(UIResources.lblUseAzureCliAuth);
            check2.NativeButton.Bind("value", this, "self.azCliLogin");
            box.CreateCheckboxRow(
                new UISpaceCell(150),
                check2);

            var check3 = new UICheckBoxCell(UIResources.lblPromptForCredentials, 300);
            check3.NativeButton.Bind("value", this, "self.usePromptCred");
            box.CreateCheckboxRow(
                new UISpaceCell(150),
                check3);

            var textField1 = new UITextFieldCell(300);
            // No ContinuouslyUpdatesValue here, so the username reaches the property only when the
            // field commits its edit.
            textField1.NativeTextField.Bind("value", this, "self.username", null);
            box.CreateStandardRow(new UILabelCell(UIResources.lblPromptForCredentials, 150), textField1);
        }

        /// <summary>
        /// The Clear button turns every option off, matching the false values ClearSettings writes
        /// into the stored settings.
        /// </summary>
        protected override void ClearFields()
        {
            // These go through the property setters, so the bound checkboxes and text field reset
            // at once; nothing is written to stored settings until OK runs SaveSettings with these
            // values.
            PowershellLogin = false;
            AzCliLogin = false;
            UsePromptCred = false;
            Username = string.Empty;
        }

        /// <summary>
        /// Only resets the stored settings object; the on-screen values stay as they are.
        /// </summary>
        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.AzureUseInteractiveAuthentication = false;
            userSettings.AzureUseAzCliAuthentication = false;
            userSettings.AzureUsePowerShellAuthentication = false;
            userSettings.AzureLoginHint = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            UsePromptCred = userSettings.AzureUseInteractiveAuthentication;
            Username = userSettings.AzureLoginHint;
            PowershellLogin = userSettings.AzureUsePowerShellAuthentication;
            AzCliLogin = userSettings.AzureUseAzCliAuthentication;
        }

        protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
        {
            // This value may be Default; the base class turns it into an actual place through
            // MyAccountSettingsManager.GetSaveLocation only at save time, and calls this only when
            // the data source supports account settings.
            return DataSourceManager.UserSettings.AzureSaveLocation;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            // The prompt checkbox maps to interactive authentication, and the username field is
            // stored as the login hint.
            userSettings.AzureUseInteractiveAuthentication = UsePromptCred;
            userSettings.AzureUseAzCliAuthentication = AzCliLogin;
            userSettings.AzureUsePowerShellAuthentication = PowershellLogin;
            userSettings.AzureLoginHint = Username;
        }

        protected override void SaveSettingsGeneral()
        {
            // saveLocation is the base field, which SaveDataFromControls may have forced to Local
            // just before this call when the engine's data source cannot hold account settings.
            DataSourceManager.UserSettings.AzureSaveLocation = saveLocation;
        }
    }
}
