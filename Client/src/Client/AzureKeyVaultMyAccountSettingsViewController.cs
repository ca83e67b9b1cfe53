/*
 * Supplies the Azure Key Vault page of the my-account settings dialog. It adds a client ID field
 * and a client secret field to the grid that the base controller builds. It also copies those two
 * values to and from the AzureKeyVault properties of a DataSourceUserSettings object. Both values
 * sit in key-value-coded fields that the text controls edit in place, and the base class decides
 * which settings object is read or written and when.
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
    public class AzureKeyVaultMyAccountSettingsViewController : BaseMyAccountSettingsViewController
    {
        private string clientID;

        private string clientSecret;

        public AzureKeyVaultMyAccountSettingsViewController(ObjCRuntime.NativeHandle handle) : base(handle) { }

        [Export("initWithCoder:")]
        public AzureKeyVaultMyAccountSettingsViewController(NSCoder coder) : base(coder) { }

        public AzureKeyVaultMyAccountSettingsViewController(ConnectionEngine engine) : base(engine) { }

        /// <summary>
        /// Selects the entry that MyAccountSettingManager.Find returns, which supplies the header
        /// image and title in the base LoadView.
        /// </summary>
        protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.AzureKeyVault;

        // binded
        [Export("clientID")]
        private string ClientID
        {
            get { return clientID; }
            // The key "clientID" must match the Export name and the binding key in
            // AddAccountSpecificRowsToBox. Assigning through this setter notifies the bound text
            // field, which is how ClearFields empties it.
            set {
                WillChangeValue("clientID");
                clientID = value;
                DidChangeValue("clientID");
            }
        }

        // binded
        [Export("clientSecret")]
        private string ClientSecret
        {
            get { return clientSecret; }
            set {
                WillChangeValue("clientSecret");
                clientSecret = value;
                DidChangeValue("clientSecret");
            }
        }

        protected override void AddAccountSpecificRowsToBox(UIBox box)
        {
            // ContinuouslyUpdatesValue pushes each keystroke into the fields, so SaveSettings sees
            // the current text when OK is pressed even if a field still has focus.
            var opts = new BindingOptions { ContinuouslyUpdatesValue = true };

            var textField1 = new UITextFieldCell(300);
            textField1.NativeTextField.Bind("value", this, "clientID", opts);
            box.CreateStandardRow(new UILabelCell(UIResources.lblClientId, 150), textField1);

            var textField2 = new UIPasswordViewCell(Engine, 300);
            textField2.NativePasswordView.TextField.Bind("value", this, "clientSecret", opts);
            textField2.NativePasswordView.ShowToggleButton = true;
            textField2.NativePasswordView.ShowOptionButton = false;
            box.CreateStandardRow(new UILabelCell(UIResources.lblClientSecret, 150), textField2);
        }

        protected override void ClearFields()
        {
            ClientID = string.Empty;
            ClientSecret = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.AzureKeyVaultClientID = string.Empty;
            userSettings.AzureKeyVaultClientSecret = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            // LoadView calls this before the rows are bound, so writing the fields without change
            // notifications is enough: the bindings read these values when they are created.
            clientID = userSettings.AzureKeyVaultClientID;
            clientSecret = userSettings.AzureKeyVaultClientSecret;
        }

        protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
        {
            return DataSourceManager.UserSettings.AzureKeyVaultSaveLocation;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.AzureKeyVaultClientID = ClientID;
            userSettings.AzureKeyVaultClientSecret = clientSecret;
        }

        protected override void SaveSettingsGeneral()
        {
            DataSourceManager.UserSettings.AzureKeyVaultSaveLocation = saveLocation;
        }
    }
}
