/*
 * Edits the OneDrive account kept in user settings, which is a username and a refresh token.
 * AwakeFromNib copies both values from DataSourceManager.UserSettings into fields, and LayoutUI
 * derives the status message and the button title from whether a token is held. The validate
 * button either clears the token or gets a new one through OneDriveHelper, then lays the UI out
 * again. Only OnBeforeOKClick writes the values back and saves them, so nothing reaches settings
 * before OK.
 */
using System;
using AppKit;
using Client;
using Foundation;
using Core;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("OneDriveMyAccountSettingsViewController")]
    public class OneDriveMyAccountSettingsViewController : BaseViewController
    {
        #region Fields

        private string _accountStatusMessage;
        private string _butValidateTitle;
        /// <summary>
        /// Held in a plain field, not a key-value property, so the UI reflects it only through
        /// LayoutUI.
        /// </summary>
        private string _refreshtoken;
        private string _liveID;
        private HeaderView _hvHeader;
        
        #endregion

        #region Constructors

        public OneDriveMyAccountSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public OneDriveMyAccountSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public OneDriveMyAccountSettingsViewController() : base(nameof(OneDriveMyAccountSettingsViewController), NSBundle.MainBundle)
        {
        }
        #endregion

        #region Properties

        public OneDriveMyAccountSettingsView View => (OneDriveMyAccountSettingsView)base.View;


        /// <summary>
        /// Exported under butValidateTitle; the Will/DidChangeValue pair notifies key-value
        /// observers of that key.
        /// </summary>
        [Export("butValidateTitle")]
        string ButValidateTitle
        {
            get => _butValidateTitle;
            set
            {
                WillChangeValue(nameof(ButValidateTitle));
                _butValidateTitle = value;
                DidChangeValue(nameof(ButValidateTitle));
            }
        }

        [Export("accountStatusMessage")]
        string AccountStatusMessage
        {
            get => _accountStatusMessage;
            set
            {
                WillChangeValue(nameof(AccountStatusMessage));
                _accountStatusMessage = value;
                DidChangeValue(nameof(AccountStatusMessage));
            }
        }
        
        /// <summary>
        /// Holds the OneDrive username: it is loaded from settings on wake and written back on OK.
        /// </summary>
        [Export("liveID")]
        private string LiveID
        {
            get => _liveID;
            set
            {
                WillChangeValue(nameof(LiveID));
                _liveID = value;
                DidChangeValue(nameof(LiveID));
            }
        }

        #endregion

        #region Overrides
        public override void AwakeFromNib()
        {
            this.hvHeader.Title = UIResources.gbOneDriveMyAccountSettings;
            this.hvHeader.Image = ImageResources.DashboardOneDriveLarge;
            base.AwakeFromNib();

            // Both values are read from settings before LayoutUI, which depends on the token.
            this.LiveID = DataSourceManager.UserSettings.OneDriveUsername;
            _refreshtoken = DataSourceManager.UserSettings.OneDriveRefreshToken;
            this.LayoutUI();
        }

        /// <summary>
        /// Both values are saved only when the base check passes; a false from the base leaves
        /// settings untouched.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            DataSourceManager.UserSettings.OneDriveUsername = this.LiveID;
            DataSourceManager.UserSettings.OneDriveRefreshToken = _refreshtoken;
            DataSourceManager.SaveUserSettings();
            return true;
        }
        #endregion

        /// <summary>
        /// "Validated" means only that a refresh token is held. For example, after clearing, the
        /// token is empty, so the status reads not-validated and the button reads Validate.
        /// </summary>
        private void LayoutUI()
        {
            var validated = !string.IsNullOrEmpty(_refreshtoken);
            // The validated message is a format string, and its placeholder is filled with an
            // empty string.
            this.AccountStatusMessage = validated ? string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, string.Empty) : MsgResources.TheAccountNotValidatedYet;
            this.ButValidateTitle = validated ? UIResources.butClearValidation : UIResources.butValidate;
        }

        #region Events
        [Action("butValidateOneDrive:")]
        void OnButtonValidateExecuted(Foundation.NSObject sender)
        {
            // This is a toggle: a held token is cleared to empty; otherwise validation runs and
            // its refresh token is taken. That token is null when the result or its access token
            // is null, which leaves the status at not-validated.
            _refreshtoken = !string.IsNullOrEmpty(_refreshtoken) ? string.Empty : OneDriveHelper.ValidateOneDriveAccount()?.AccessToken?.RefreshToken;
            this.LayoutUI();
        }
        #endregion

        #region Outlets

        [Outlet]
        private HeaderView hvHeader
        {
            get => _hvHeader;
            set => _hvHeader = value;
        }

        /// <summary>
        /// Disposes and clears the header outlet, and does nothing when it is already null.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }
        }

        #endregion
    }
}
