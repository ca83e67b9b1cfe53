/*
 * Provides the account-specific part of a my-account settings screen that holds a single user
 * name, stored in DPSPamUsername. One text field is bound through Cocoa bindings to the exported
 * username key, so typing updates the backing field and writes made in code refresh the field. The
 * overrides move that value between the view and a DataSourceUserSettings object, and read or
 * write this account type's save location in DataSourceManager.UserSettings.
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
    public class BRAROVANPrivilegiedAccountMyAccountSettingsViewController : BaseMyAccountSettingsViewController
    {
        private string username;

        public BRAROVANPrivilegiedAccountMyAccountSettingsViewController (NativeHandle handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public BRAROVANPrivilegiedAccountMyAccountSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        public BRAROVANPrivilegiedAccountMyAccountSettingsViewController(ConnectionEngine engine)
            : base(engine)
        {
        }

        protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.BRAROVANPam;

        /// <summary>
        /// The setter brackets the write with WillChangeValue/DidChangeValue using the same key as
        /// the Export name; that is what lets the bound text field notice writes made in code, and
        /// a mismatched key string would leave the field showing a stale value.
        /// </summary>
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
            // The key path "self.username" resolves to the same exported property as "username";
            // ContinuouslyUpdatesValue pushes every keystroke into Username instead of waiting for
            // editing to end.
            userNameCell.NativeTextField.Bind("value", this, "self.username", bindingOptions);

            box.CreateStandardRow(new UICell[] {
                new UILabelCell(UIResources.lblUserName),
                userNameCell
            });
        }

        protected override void ClearFields()
        {
            // Written through the property rather than the field so the bound text field is
            // emptied as well.
            this.Username = string.Empty;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.DPSPamUsername = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            this.Username = userSettings.DPSPamUsername;
        }

        protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
        {
            return DataSourceManager.UserSettings.DPSPamSaveLocation;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.DPSPamUsername = this.Username;
        }

        protected override void SaveSettingsGeneral()
        {
            // Copies the inherited saveLocation value into the DPS PAM slot of the shared user
            // settings.
            DataSourceManager.UserSettings.DPSPamSaveLocation = saveLocation;
        }
    }
}
