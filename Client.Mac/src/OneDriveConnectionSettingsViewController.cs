/*
 * Builds the settings editor for OneDriveExplorerConnectionTypeDescriptor in code rather than from
 * a nib, laying out rows on a UIGrid and binding each control by key path to this controller. The
 * exported private properties raise will/did-change notifications so those bindings refresh when
 * code assigns them. The validate button toggles ConnectionModel.SkyDrive.RefreshToken between a
 * token obtained from Core.OneDriveHelper and an empty string. UpdateStatus runs once the grid is
 * built and again after each click, and sets the status text, the button title and the enabled
 * state of the account-settings checkbox from whether that token is empty.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    [Client.EditorForTypeDescriptor(typeof(OneDriveExplorerConnectionTypeDescriptor))]
    public class OneDriveConnectionSettingsViewController : BaseSettingsViewController
    {
        private UIButtonCell cellValidateAccount;
        private string accountStatus;
        private bool accountValidated;
        private string butValidatedTitle;
        private bool loginEnabled;
        private bool myAccountSettingEnabled;
        /// <summary>
        /// Starts true, while the other flags start false.
        /// </summary>
        private bool businessTypeHidden = true;

        public OneDriveConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public OneDriveConnectionSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        public OneDriveConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "OneDriveConnectionSettingsViewController", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Assigning through this setter, not the field, wraps the change in
        /// WillChangeValue/DidChangeValue so the bound label updates; the other exported properties
        /// below follow the same pattern.
        /// </summary>
        [Export("accountStatus")]
        private string AccountStatus
        {
            get { return accountStatus; }
            set { WillChangeValue("accountStatus"); accountStatus = value; DidChangeValue("accountStatus"); }
        }

        [Export("accountValidated")]
        private bool AccountValidated
        {
            get { return accountValidated; }
            set { WillChangeValue("accountValidated"); accountValidated = value; DidChangeValue("accountValidated"); }
        }

        [Export("butValidatedTitle")]
        private string ButValidatedTitle
        {
            get { return butValidatedTitle; }
            set { WillChangeValue("butValidatedTitle"); butValidatedTitle = value; DidChangeValue("butValidatedTitle"); }
        }

        [Export("businessTypeHidden")]
        private bool BusinessTypeHidden
        {
            get { return businessTypeHidden; }
            set { WillChangeValue("businessTypeHidden"); businessTypeHidden = value; DidChangeValue("businessTypeHidden"); }
        }

        [Export("loginEnabled")]
        private bool LoginEnabled
        {
            get { return loginEnabled; }
            set { WillChangeValue("loginEnabled"); loginEnabled = value; DidChangeValue("loginEnabled"); }
        }

        [Export("myAccountSettingEnabled")]
        private bool MyAccountSettingEnabled
        {
            get { return myAccountSettingEnabled; }
            set { WillChangeValue("myAccountSettingEnabled"); myAccountSettingEnabled = value; DidChangeValue("myAccountSettingEnabled"); }
        }

        public override void LoadView()
        {
            // A plain BaseView replaces any nib view; the grid is embedded into it at the end of
            // this method.
            View = new Client.BaseView();

            var grid = new UIGrid.UIGrid("FrameGridLeft");

            var box = grid.CreateBox();
            var cellUseMyAccountSettings = new UICheckBoxCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblUseMyAccountSettings);
            cellUseMyAccountSettings.NativeButton.Bind("value", this, "useMyAccountSettings");
            // Enabled follows MyAccountSettingEnabled, which only UpdateStatus assigns.
            cellUseMyAccountSettings.NativeButton.Bind("enabled", this, "myAccountSettingEnabled");

            var rowUseMyAccountSettings = box.CreateCheckboxRow(new UISpaceCell(200), cellUseMyAccountSettings);

            var cellMicrosoftAccount = new UILabelCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblMicrosoftAccount, 200, true);
            var cellMicrosoftAccountTextField = new UITextFieldCell(250);
            cellMicrosoftAccountTextField.NativeTextField.Bind("value", this, "email");
            // Through the negate transformer, the account field is editable only while
            // useMyAccountSettings is false; the validate button below uses the same rule.
            cellMicrosoftAccountTextField.NativeTextField.Bind("enabled", this, "useMyAccountSettings", new NSObjectExtensions.BindingOptions()
            {
                ValueTransformerName = Client.AppkitConstants.NSNegateBooleanTransformerName
            });
            var rowMicrosoftAccount = box.CreateStandardRow(cellMicrosoftAccount, cellMicrosoftAccountTextField);

            var cellAccountStatusLabel = new UILabelCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblAccountStatus, 200, true);
            // Both status cells bind hidden to useMyAccountSettings, so the status row vanishes
            // when my-account settings are used.
            cellAccountStatusLabel.NativeLabel.Bind("hidden", this, "useMyAccountSettings");

            var cellAccountStatus = new UILabelCell(string.Empty, 200, true);
            cellAccountStatus.NativeLabel.TextColor = NSColor.SystemBlueColor;
            cellAccountStatus.NativeLabel.Bind("value", this, "accountStatus");
            cellAccountStatus.NativeLabel.Bind("hidden", this, "useMyAccountSettings");
            var rowAccountStatus = box.CreateStandardRow(cellAccountStatusLabel, cellAccountStatus);

            // Kept in a field so the Activated handler can be attached; its empty title is
            // replaced by the butValidatedTitle binding.
            cellValidateAccount = new UIButtonCell(string.Empty, 200, false);
            cellValidateAccount.Activated += CellValidateAccount_Activated;
            cellValidateAccount.NativeButton.Bind("title", this, "butValidatedTitle");
            cellValidateAccount.NativeButton.Bind("enabled", this, "useMyAccountSettings", new NSObjectExtensions.BindingOptions()
            {
                ValueTransformerName = Client.AppkitConstants.NSNegateBooleanTransformerName
            });

            var rowValidateAccount = box.CreateStandardRow(new UISpaceCell(200), cellValidateAccount);

            var cellDefaultDirectoryLabel = new UILabelCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblDefaultDirectory, 200, true);
            var cellDefaultDirectory = new UITextFieldCell(250);
            cellDefaultDirectory.NativeTextField.Bind("value", this, "defaultDirectory");

            var rowDefaultDirectory = box.CreateStandardRow(cellDefaultDirectoryLabel, cellDefaultDirectory);

            var cellShowFilesInTree = new UICheckBoxCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblShowFilesInTreeView);
            cellShowFilesInTree.NativeButton.Bind("value", this, "showFiles");
            var rowShowFilesInTree = box.CreateCheckboxRow(new UISpaceCell(200), cellShowFilesInTree);

            grid.EmbedUnder(this.View);

            // Run after the grid is built so the first display already reflects any token stored
            // on the connection.
            UpdateStatus();
        }

        void CellValidateAccount_Activated(object sender, EventArgs e)
        {
            var connection = ConnectionModel.SkyDrive;
            // Acts as a toggle: with no token it runs the validation and stores the returned
            // refresh token; with one it clears it to empty. If the helper returns null or no
            // AccessToken, the null-conditional chain stores null, which UpdateStatus treats as
            // empty.
            connection.RefreshToken = string.IsNullOrEmpty(ConnectionModel.SkyDrive.RefreshToken) ?
                Core.OneDriveHelper.ValidateOneDriveAccount()?.AccessToken?.RefreshToken :
                string.Empty;

            UpdateStatus();
        }

        private void UpdateStatus()
        {
            // True when RefreshToken is null or empty. For example, an empty token shows
            // TheAccountNotValidatedYet, titles the button butValidate and enables the checkbox; a
            // stored token shows the validated message, titles it butClearValidation and disables
            // the checkbox.
            var isValidated = string.IsNullOrEmpty(ConnectionModel.SkyDrive.RefreshToken);
            AccountStatus = isValidated ?
                Properties.MsgResources.TheAccountNotValidatedYet :
                $"{string.Format(Properties.MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, string.Empty)}";

            ButValidatedTitle = isValidated ? 
                Properties.UIResources.butValidate :
                Properties.UIResources.butClearValidation;

            MyAccountSettingEnabled = isValidated;
        }
    }
}
