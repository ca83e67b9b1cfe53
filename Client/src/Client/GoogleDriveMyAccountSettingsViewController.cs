/*
 * Links a Google Drive account by pairing an email with a refresh token that the validate button
 * obtains from GoogleDriveManager. The token is kept in a plain field with no exported key, while
 * two exported values derived from it, a status text and hasValidRefreshToken, drive the UI
 * through bindings. Once a token is present, the email field is disabled, so the email that was
 * validated cannot be edited without clearing first. LoadSettings and the button handler apply the
 * same rule: an empty or null token means not validated, anything else means validated. Only the
 * email and the token are persisted in DataSourceUserSettings.
 */
using System;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using AppKit;

namespace Client
{
    public class GoogleDriveMyAccountSettingsViewController : BaseMyAccountSettingsViewController
    {
        /// <summary>
        /// Status text shown in the multi-line label; it is always recomputed from refreshToken and
        /// never persisted.
        /// </summary>
        private string accountStatus;
        private string email;
        private bool hasValidRefreshToken;
        /// <summary>
        /// Null or empty means no validated account; it is written only by LoadSettings,
        /// ClearFields and the validate handler, and no control is bound to it.
        /// </summary>
        private string refreshToken;

        public GoogleDriveMyAccountSettingsViewController (NativeHandle handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public GoogleDriveMyAccountSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        public GoogleDriveMyAccountSettingsViewController(ConnectionEngine engine)
            : base(engine)
        {
        }

        protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.GoogleDrive;

        [Export("accountStatus")]
        private string AccountStatus
        {
            get
            {
                return accountStatus;
            }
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
            get
            {
                return email;
            }
            set
            {
                WillChangeValue("email");
                email = value;
                DidChangeValue("email");
            }
        }

        /// <summary>
        /// Mirrors whether refreshToken is non-empty; its only consumer here is the email field's
        /// enabled binding.
        /// </summary>
        [Export("hasValidRefreshToken")]
        private bool HasValidRefreshToken
        {
            get
            {
                return hasValidRefreshToken;
            }
            set
            {
                WillChangeValue("hasValidRefreshToken");
                hasValidRefreshToken = value;
                DidChangeValue("hasValidRefreshToken");
            }
        }

        protected override void AddAccountSpecificRowsToBox(UIBox box)
        {
            BindingOptions bindingOptions = new BindingOptions
            {
                ContinuouslyUpdatesValue = true,
            };

            UITextFieldCell emailCell = new UITextFieldCell();
            emailCell.NativeTextField.Bind("value", this, "email", bindingOptions);
            // The negating transformer makes enabled the opposite of hasValidRefreshToken: with no
            // token the email field is editable, and once validation returns a token it becomes
            // read-only.
            emailCell.NativeTextField.Bind("enabled", this, "hasValidRefreshToken", new BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            UIMultiLineLabelCell accountStatusCell = new UIMultiLineLabelCell(string.Empty);
            // The status label uses the same continuous binding options, so each write to
            // AccountStatus shows up right away.
            accountStatusCell.NativeLabel.Bind("value", this, "accountStatus", bindingOptions);

            UIButtonCell validateButtonCell = new UIButtonCell(UIResources.butValidateGoogleDrive);
            // The validate button runs butValidate_Activated, which fetches a token and refreshes
            // the status and lock state.
            validateButtonCell.NativeButton.Activated += butValidate_Activated;

            box.CreateStandardRow(new UICell[] {
                new UILabelCell(UIResources.lblGoogleEmail),
                emailCell
            });

            box.CreateRow(50, new UICell[] {
                new UILabelCell(UIResources.lblAccountStatus),
                accountStatusCell
            });

            box.CreateStandardRow(new UICell[] {
                new UISpaceCell(150),
                validateButtonCell
            });
        }

        protected override void ClearFields()
        {
            // The refresh token, status text and the flag that disables the email field are reset
            // along with the email.
            this.Email = string.Empty;
            // Assigned to the field directly because nothing observes the token; the derived
            // properties below are what update the UI.
            this.refreshToken = string.Empty;
            this.AccountStatus = MsgResources.TheAccountNotValidatedYet;
            this.HasValidRefreshToken = false;
        }

        protected override void ClearSettings(DataSourceUserSettings userSettings)
        {
            userSettings.GoogleDriveUsername = string.Empty;
            userSettings.GoogleDriveRefreshToken = string.Empty;
        }

        protected override void LoadSettings(DataSourceUserSettings userSettings)
        {
            this.Email = userSettings.GoogleDriveUsername;
            this.refreshToken = userSettings.GoogleDriveRefreshToken;
            // Worked example: with a stored token of "" the status becomes
            // TheAccountNotValidatedYet and the email stays editable; with any non-empty token it
            // becomes TheAccountHasBeenValidatedShouldWorkProperly formatted with the loaded
            // email.
            this.AccountStatus = string.IsNullOrEmpty(this.refreshToken) ? MsgResources.TheAccountNotValidatedYet : string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, this.Email);
            // Set after the status so both derived values agree with the token just loaded.
            this.HasValidRefreshToken = !string.IsNullOrEmpty(this.refreshToken);
        }

        protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
        {
            return DataSourceManager.UserSettings.GoogleDriveSaveLocation;
        }

        protected override void SaveSettings(DataSourceUserSettings userSettings)
        {
            userSettings.GoogleDriveUsername = this.Email;
            // The token is saved as currently held, so a saved account that has not been validated
            // stores an empty or null token.
            userSettings.GoogleDriveRefreshToken = this.refreshToken;
        }

        protected override void SaveSettingsGeneral()
        {
            // Copies the inherited saveLocation value into the Google Drive slot of the shared
            // user settings.
            DataSourceManager.UserSettings.GoogleDriveSaveLocation = saveLocation;
        }

        void butValidate_Activated(object sender, EventArgs e)
        {
            // Whatever the call returns replaces the token unconditionally; a null or empty result
            // puts the view back into the not-validated state even if a token was held before.
            this.refreshToken = GoogleDriveManager.ValidateGoogleDriveAccount(this.Engine, "YOUR_GOOGLE_CLIENT_ID", "YOUR_GOOGLE_CLIENT_SECRET", false);
            // Must stay identical to the status rule in LoadSettings, so a freshly validated
            // account and a reloaded one show the same text.
            this.AccountStatus = string.IsNullOrEmpty(this.refreshToken) ? MsgResources.TheAccountNotValidatedYet : string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, this.Email);
            this.HasValidRefreshToken = !string.IsNullOrEmpty(this.refreshToken);
        }
    }
}
