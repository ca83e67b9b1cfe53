/*
 * Edits the OneDrive part of the user's account settings: an email and a refresh token obtained by
 * validating the account. The exported properties raise change notifications, so the email field,
 * the status label and the email field's enabled state follow changes made from code. The validate
 * button toggles between fetching a token and dropping the one already held. LoadSettings,
 * ClearFields and that handler all derive the status text and the flag from whether refreshToken
 * is empty. SaveSettings and ClearSettings move only the email and the token.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;
using AppKit;

namespace Client
{
    public partial class OneDriveMyAccountSettingsViewController : BaseMyAccountSettingsViewController
    {
        private string accountStatus;
        private string email;
        /// <summary>
        /// Drives both the email field's enabled state and the page's validation state. It is set
        /// by butValidate_Activated, LoadSettings and ClearFields, so it follows whether a token is
        /// held.
        /// </summary>
        private bool hasValidRefreshToken;
        /// <summary>
        /// Not bound to any control. Whether this string is empty is the single input from which
        /// the status text and the flag are computed.
        /// </summary>
        private string refreshToken;

        public OneDriveMyAccountSettingsViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public OneDriveMyAccountSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public OneDriveMyAccountSettingsViewController(ConnectionEngine engine) : base(engine)
        {
        }

        protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.OneDrive;

        /// <summary>
        /// Shown in the multi-line status label and only ever set from code.
        /// </summary>
        [Export("accountStatus")]
        private string AccountStatus
        {
            get => accountStatus;
            set
            {
                WillChangeValue("accountStatus");
                accountStatus = value;
                DidChangeValue("accountStatus");
            }
        }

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

        [Export("hasValidRefreshToken")]
        private bool HasValidRefreshToken
        {
            get => hasValidRefreshToken;
            set
            {
                WillChangeValue("hasValidRefreshToken");
                hasValidRefreshToken = value;
                DidChangeValue("hasValidRefreshToken");
            }
        }

        /// <summary>
        /// The email field is enabled through a negated binding on hasValidRefreshToken, so it
        /// locks while a token is held and unlocks once the token is dropped.
        /// </summary>
        protected override void AddAccountSpecificRowsToBox(UIBox box)
        {
            var sharedBinding = new BindingOptions()
            {
                ContinuouslyUpdatesValue = true
            };

            var txtEmail = new UITextFieldCell(300f);
            txtEmail.NativeTextField.Bind("value", this, "email", sharedBinding);
            txtEmail.NativeTextField.Bind("enabled", this, "hasValidRefreshToken", new BindingOptions
            {
                ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName
            });
            box.CreateStandardRow(new UILabelCell(UIResources.lblEmail, 150, true), txtEmail);
            
            var txtAccountStatus = new UIMultiLineLabelCell(string.Empty, 300, 50);
            txtAccountStatus.NativeLabel.Bind("value", this, "accountStatus", sharedBinding);
            txtAccountStatus.NativeLabel.Alignment = NSTextAlignment.Left;
            
            // A row height of 50 gives the status label room for a wrapped message and matches the
            // cell's 50-point height.
            box.CreateRow(50, new UILabelCell(UIResources.lblAccountStatus, 150, true), txtAccountStatus);

            var btnValidation = new UIButtonCell(UIResources.butValidateWithOneDrive);
            btnValidation.NativeButton.Activated += butValidate_Activated;

            box.CreateStandardRow(new UISpaceCell(150f), btnValidation);
        }

        protected override void ClearFields()
        {
            Email = string.Empty;
            // AccountStatus and the validated flag are reset along with the token.
            refreshToken = string.Empty;
            AccountStatus = MsgResources.TheAccountNotValidatedYet;
            HasValidRefreshToken = false;
        }

        /// <summary>
        /// Only two values are stored for OneDrive. The status and the flag are rebuilt from the
        /// token on each load.
        /// </summary>
        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.OneDriveUsername = string.Empty;
            userSettings.OneDriveRefreshToken = string.Empty;
        }

        /// <summary>
        /// Example: a stored token "abc" with username "u" yields the validated message formatted
        /// with "u" and a true flag, which disables the email field.
        /// </summary>
        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            Email = userSettings.OneDriveUsername;
            refreshToken = userSettings.OneDriveRefreshToken;
            AccountStatus = string.IsNullOrEmpty(refreshToken) ? 
                MsgResources.TheAccountNotValidatedYet : 
                string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, Email);
            HasValidRefreshToken = !string.IsNullOrEmpty(refreshToken);
        }

        protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
        {
            return DataSourceManager.UserSettings.OneDriveSaveLocation;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            // The email is saved as typed. The token is whatever the last validation or load left,
            // which can be empty or null.
            userSettings.OneDriveUsername = Email;
            userSettings.OneDriveRefreshToken = refreshToken;
        }

        protected override void SaveSettingsGeneral()
        {
            DataSourceManager.UserSettings.OneDriveSaveLocation = saveLocation;
        }
        
        /// <summary>
        /// Works as a toggle. With no token, it runs the OneDrive validation and keeps the refresh
        /// token; the null-conditional chain turns a null result or access token into a null token,
        /// which counts as not validated. With a token already held, it clears it, so the next
        /// click validates again. The status and the flag are then recomputed from the token.
        /// </summary>
        private void butValidate_Activated(object sender, EventArgs e)
        {
            refreshToken = string.IsNullOrEmpty(refreshToken) ? Core.OneDriveHelper.ValidateOneDriveAccount()?.AccessToken?.RefreshToken : string.Empty;
            AccountStatus = string.IsNullOrEmpty(refreshToken) ? 
                MsgResources.TheAccountNotValidatedYet : 
                string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, Email);
            HasValidRefreshToken = !string.IsNullOrEmpty(refreshToken);
        }
    }
}
