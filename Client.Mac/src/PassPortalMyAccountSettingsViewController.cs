/*
 * Runs the PassPortal account settings page. On load it adds a Clear button to the dialog, binds
 * the password field to an exported property, and fills the email and password from user settings.
 * On OK it accepts both fields empty or both filled, rejects a half-filled pair with a message,
 * and saves the values. Release detaches the Clear handler.
 */
using AppKit;
using Client;
using Client.Controls;
using Core;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("PassPortalMyAccountSettingsViewController")]
    public class PassPortalMyAccountSettingsViewController : BaseViewController
    {
        /// <summary>
        /// Hands the dialog host the extra button. Each read creates a new array, but it always
        /// holds the same btnClear instance.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSButton[] { btnClear }; 

        public PassPortalMyAccountSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PassPortalMyAccountSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public PassPortalMyAccountSettingsViewController() : base("PassPortalMyAccountSettings", NSBundle.MainBundle)
        {
        }

        public new PassPortalMyAccountSettingsView View => (PassPortalMyAccountSettingsView)base.View;

        /// <summary>
        /// Created in code rather than as an outlet, so all of its appearance is set in
        /// AwakeFromNib.
        /// </summary>
        private readonly NSButton btnClear = new NSButton();

        [Outlet]
        private HeaderView passPortalHeaderView { get; set; }

        [Outlet]
        private RDMPasswordView passPortalPasswordView { get; set; }

        /// <summary>
        /// The exported key "email" is the same string passed to WillChangeValue/DidChangeValue, so
        /// bindings to that key are notified.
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
        private string email;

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
        private string masterPassword;

        /// <summary>
        /// The Clear button is set up and wired here because it does not come from the interface
        /// file.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            passPortalHeaderView.Title = UIResources.FrmPassPortalMyAccountSettings_WizardTitle;
            passPortalHeaderView.Image = ImageResources.CredentialPassPortalLarge;

            btnClear.Title = UIResources.butClear;
            btnClear.BezelStyle = NSBezelStyle.Rounded;
            btnClear.Bordered = true;
            btnClear.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            btnClear.SetButtonType(NSButtonType.MomentaryPushIn);

            btnClear.Activated += ClearSettingsClicked;

            // Binds the field's Value to the "masterPassword" key with continuous updates, so
            // MasterPassword follows each keystroke rather than only the end of editing.
            passPortalPasswordView.TextField.Bind("Value", this, "masterPassword", new BindingOptions() { ContinuouslyUpdatesValue = true });
            passPortalPasswordView.ShowToggleButton = true;
            passPortalPasswordView.ShowOptionButton = false;

            // A null stored value becomes an empty string, so the checks in OnBeforeOKClick treat
            // a missing value and an empty one the same.
            Email = Kernel.DataSourceService.UserSettings.PassPortalUsername ?? string.Empty;
            MasterPassword = Kernel.DataSourceService.UserSettings.PassPortalPassword ?? string.Empty;
        }

        /// <summary>
        /// When both fields are empty, the stored account is overwritten with empty values. When
        /// only one is filled, the email is checked first. For example, an email with an empty
        /// password shows the password-required message, returns false and saves nothing.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if(!string.IsNullOrEmpty(Email) || !string.IsNullOrEmpty(MasterPassword))
            {
                if (string.IsNullOrEmpty(Email))
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.TheEmailIsRequired);
                    return false;
                }
                else if (string.IsNullOrEmpty(MasterPassword))
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.ThePasswordIsRequired);
                    return false;
                }
            }            

            Kernel.DataSourceService.UserSettings.PassPortalUsername = Email;
            Kernel.DataSourceService.UserSettings.PassPortalPassword = MasterPassword;
            Kernel.DataSourceService.SaveUserSettings();

            return true;
        }

        /// <summary>
        /// Detaches the Clear handler only after the base release succeeds; if the base declines,
        /// the handler stays attached.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            btnClear.Activated -= ClearSettingsClicked;

            return true;
        }

        /// <summary>
        /// Clears only the values in memory. The bound password field updates at once, and nothing
        /// is saved unless OK is pressed.
        /// </summary>
        private void ClearSettingsClicked(object sender, EventArgs e)
        {
            Email = string.Empty;
            MasterPassword = string.Empty;
        }

        /// <summary>
        /// Disposes each outlet that is set and clears the reference so it is not disposed twice.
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
    }
}
