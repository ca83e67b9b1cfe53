/*
 * Edits the PassPortal email and master password kept in user settings, and adds a Clear button to
 * the dialog's own buttons. AwakeFromNib sets up that button, binds the password view's text field
 * to the masterPassword key, and loads both values from DataSourceService.UserSettings, turning
 * null into empty. OnBeforeOKClick requires both fields or neither, then writes them back and
 * saves. Clear empties only the in-memory values, so settings change only when OK succeeds, and
 * Release unhooks the Clear handler.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PassPortalMyAccountSettingsViewController")]
    public class PassPortalMyAccountSettingsViewController : BaseViewController
    {
        #region Fields

        private string _email;
        private string _masterPassword;
        private HeaderView _passPortalHeaderView;
        private Client.Controls.RDMPasswordView _passPortalPasswordView;
        /// <summary>
        /// Built in code rather than in the nib; the host gets it through AdditionalDialogControls,
        /// and it is configured in AwakeFromNib.
        /// </summary>
        private readonly NSButton _btnClear = new NSButton();

        #endregion

        #region Constructors

        public PassPortalMyAccountSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PassPortalMyAccountSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public PassPortalMyAccountSettingsViewController() : base(nameof(PassPortalMyAccountSettingsViewController), NSBundle.MainBundle)
        {
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Gives the host the one extra button; every call returns the same instance in a new
        /// array.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                return new NSButton[] { _btnClear };
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.passPortalHeaderView.Title = UIResources.FrmPassPortalMyAccountSettings_WizardTitle;
            this.passPortalHeaderView.Image = ImageResources.CredentialPassPortalLarge;

            _btnClear.Title = UIResources.butClear;
            _btnClear.BezelStyle = NSBezelStyle.Rounded;
            _btnClear.Bordered = true;
            _btnClear.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            _btnClear.SetButtonType(NSButtonType.MomentaryPushIn);
            // This subscription is undone in Release.
            _btnClear.Activated += OnButtonClearActived;


            // The link runs both ways: with ContinuouslyUpdatesValue, MasterPassword follows each
            // keystroke, and setting MasterPassword in code updates the field through its change
            // notifications.
            passPortalPasswordView.TextField.Bind("value", this, "masterPassword", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
            passPortalPasswordView.ShowToggleButton = true;
            passPortalPasswordView.ShowOptionButton = false;

            // Null settings become empty strings, which the OK check treats as blank.
            this.Email = DataSourceService.UserSettings.PassPortalUsername ?? string.Empty;
            this.MasterPassword = DataSourceService.UserSettings.PassPortalPassword ?? string.Empty;
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Two blank fields are accepted and saved as empty values, while one filled and one
            // blank is rejected. For example, an email with an empty password shows the
            // password-required error and returns false.
            if (!string.IsNullOrEmpty(Email) || !string.IsNullOrEmpty(MasterPassword))
            {
                if (string.IsNullOrEmpty(Email))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheEmailIsRequired);
                    return false;
                }
                if (string.IsNullOrEmpty(MasterPassword))
                {
                    UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                    return false;
                }
            }

            // Reached only when both fields are filled or both are empty.
            DataSourceService.UserSettings.PassPortalUsername = this.Email;
            DataSourceService.UserSettings.PassPortalPassword = this.MasterPassword;
            DataSourceService.SaveUserSettings();
            return true;
        }

        /// <summary>
        /// Clear is unhooked only after the base release succeeds; a false from the base leaves the
        /// handler attached.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }
            _btnClear.Activated -= OnButtonClearActived;
            return true;
        }
        #endregion

        #region Properties

        public PassPortalMyAccountSettingsView View => (PassPortalMyAccountSettingsView)base.View;

        /// <summary>
        /// Exported under the email key; the setter raises change notifications for key-value
        /// observers.
        /// </summary>
        [Export("email")]
        private string Email
        {
            get => _email;
            set
            {
                WillChangeValue(nameof(Email));
                _email = value;
                DidChangeValue(nameof(Email));
            }
        }


        /// <summary>
        /// Bound to the password text field in AwakeFromNib; the change notifications push changes
        /// made in code, such as Clear, into the field.
        /// </summary>
        [Export("masterPassword")]
        private string MasterPassword
        {
            get => _masterPassword;
            set
            {
                WillChangeValue(nameof(MasterPassword));
                _masterPassword = value;
                DidChangeValue(nameof(MasterPassword));
            }
        }

        #endregion

        #region Events
        
        /// <summary>
        /// Empties both values without saving. Pressing OK afterwards passes the both-empty case
        /// and saves blank credentials.
        /// </summary>
        private void OnButtonClearActived(object s, System.EventArgs a)
        {
            Email = string.Empty;
            MasterPassword = string.Empty;
        }

        #endregion

        #region Outlets

        [Outlet]
        private HeaderView passPortalHeaderView
        {
            get => _passPortalHeaderView;
            set => _passPortalHeaderView = value;
        }

        [Outlet]
        private Client.Controls.RDMPasswordView passPortalPasswordView
        {
            get => _passPortalPasswordView;
            set => _passPortalPasswordView = value;
        }

        /// <summary>
        /// Disposes and clears each outlet that is non-null.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (passPortalHeaderView != null)
            {
                passPortalHeaderView.Dispose();
                passPortalHeaderView = null;
            }
            if (passPortalPasswordView != null)
            {
                passPortalPasswordView.Dispose();
                passPortalPasswordView = null;
            }
        }

        #endregion
    }
}
