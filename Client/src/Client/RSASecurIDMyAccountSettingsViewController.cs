/*
 * Edits an RSA SecurID user name and PIN through two exported, bound properties and copies them to
 * and from DataSourceUserSettings. The save location is kept separately in
 * DataSourceManager.UserSettings. There is no credentials connection here, so loading and saving
 * always go through the global user settings.
 */
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client
{
    public class RSASecurIDMyAccountSettingsViewController : BaseMyAccountSettingsViewController
    {
        private string pin;
        private string username;

        public RSASecurIDMyAccountSettingsViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RSASecurIDMyAccountSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public RSASecurIDMyAccountSettingsViewController(ConnectionEngine engine) : base(engine)
        {
        }

        protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.RSASecurID;

        /// <summary>
        /// The key "pin" must match the string given to Bind. The change notifications refresh the
        /// PIN field when ClearFields or LoadSettings assign the property.
        /// </summary>
        [Export("pin")]
        private string Pin
        {
            get => pin;
            set
            {
                WillChangeValue("pin");
                pin = value;
                DidChangeValue("pin");
            }
        }

        [Export("username")]
        private string Username
        {
            get => username;
            set
            {
                WillChangeValue("username");
                username = value;
                DidChangeValue("username");
            }
        }
        
        protected override void AddAccountSpecificRowsToBox(UIBox box)
        {
            // With continuous updates, each property follows its field keystroke by keystroke
            // rather than only when editing ends.
            var bindingOptions = new BindingOptions {ContinuouslyUpdatesValue = true};
            
            var txtUsername = new UITextFieldCell(300.0f);
            txtUsername.NativeTextField.Bind("value", this, "username", bindingOptions);
            
            box.CreateStandardRow(new UILabelCell(UIResources.lblUserName, 150.0f), txtUsername);

            // The PIN is masked in a password view; its toggle button can reveal it and the
            // options button is hidden.
            var txtPin = new UIPasswordViewCell(Engine, 300.0f);
            txtPin.NativePasswordView.TextField.Bind("value", this, "pin", bindingOptions);
            txtPin.NativePasswordView.ShowToggleButton = true;
            txtPin.NativePasswordView.ShowOptionButton = false;
            
            box.CreateStandardRow(new UILabelCell(UIResources.lblPIN, 150.0f), txtPin);
        }

        /// <summary>
        /// Blanks only the bound properties, and through them the fields; ClearSettings blanks the
        /// stored values.
        /// </summary>
        protected override void ClearFields()
        {
            Username = string.Empty;
            Pin = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.RSASecurIDUsername = string.Empty;
            userSettings.RSASecurIDPin = string.Empty;
        }

        /// <summary>
        /// Copies both stored values into the properties, which pushes them into the bound fields.
        /// </summary>
        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            Username = userSettings.RSASecurIDUsername;
            Pin = userSettings.RSASecurIDPin;
        }

        protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
        {
            return DataSourceManager.UserSettings.RSASecurIDSaveLocation;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.RSASecurIDUsername = Username;
            userSettings.RSASecurIDPin = Pin;
        }

        /// <summary>
        /// Writes the inherited saveLocation to the same property that LoadSettingsGeneral reads.
        /// </summary>
        protected override void SaveSettingsGeneral()
        {
            DataSourceManager.UserSettings.RSASecurIDSaveLocation = saveLocation;
        }
    }
}
