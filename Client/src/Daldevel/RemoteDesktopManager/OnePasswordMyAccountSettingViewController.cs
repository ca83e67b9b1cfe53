/*
 * Dialog pane for the OnePassword account user name, password and secret key. AwakeFromNib loads
 * the stored values from DataSourceManager.UserSettings, turning null into empty. It then binds
 * the two password fields to the exported properties and sets up a Clear button that the dialog
 * shows through AdditionalDialogControls. Nothing is saved while editing: OnBeforeOKClick checks
 * that all three values are non-empty, and only then writes them back and saves the user settings.
 */
using System;
using System.Collections.Generic;

using AppKit;
using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("OnePasswordMyAccountSettingViewController")]
    public class OnePasswordMyAccountSettingViewController : Client.BaseViewController
    {
        #region Fields

        /// <summary>
        /// Built once by the field initializer and configured in AwakeFromNib. Being readonly,
        /// every read of AdditionalDialogControls hands out this same button.
        /// </summary>
        readonly NSButton butClear = new NSButton();

        #endregion Fields

        #region Constructors

        public OnePasswordMyAccountSettingViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public OnePasswordMyAccountSettingViewController(NSCoder coder)
            : base(coder)
        {
        }

        public OnePasswordMyAccountSettingViewController()
            : base("OnePasswordMyAccountSettingViewController", NSBundle.MainBundle)
        {

        }

        #endregion Constructors

        #region Properties

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                return new NSControl[] { butClear };
            }
        }

        public new OnePasswordMyAccountSettingView View
        {
            get
            {
                return (OnePasswordMyAccountSettingView) base.View;
            }
        }

        [Export("password")]
        private string Password
        {
            get
            {
                return this.password;
            }
            set
            {
                // The will/did change pair makes the bound password field show values set from
                // code, such as the stored value or an empty string from Clear.
                this.WillChangeValue("password");
                this.password = value;
                this.DidChangeValue("password");
            }
        }

        private string password;

        [Export("secretKey")]
        private string SecretKey
        {
            get
            {
                return this.secretKey;
            }
            set
            {
                this.WillChangeValue("secretKey");
                this.secretKey = value;
                this.DidChangeValue("secretKey");
            }
        }

        private string secretKey;

        [Export("userName")]
        private string UserName
        {
            get
            {
                return this.userName;
            }
            set
            {
                this.WillChangeValue("userName");
                this.userName = value;
                this.DidChangeValue("userName");
            }
        }

        private string userName;

        [Outlet]
        private Client.HeaderView hvHeader
        {
            get;
            set;
        }

        [Outlet]
        private Client.Controls.RDMPasswordView pvPassword
        {
            get;
            set;
        }

        [Outlet]
        private Client.Controls.RDMPasswordView pvSecretKey
        {
            get;
            set;
        }

        #endregion Properties

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The values are loaded before the Bind calls below, so each bound field shows the
            // stored value as soon as its binding is made.
            UserName = DataSourceManager.UserSettings.OnePasswordUsername ?? string.Empty;
            Password = DataSourceManager.UserSettings.OnePasswordPassword ?? string.Empty;
            SecretKey = DataSourceManager.UserSettings.OnePasswordSecretKey ?? string.Empty;

            this.hvHeader.Image = ImageResources.DashboardOnePasswordLarge;
            this.hvHeader.Title = BusinessResources.CredentialResolverConnectionType_OnePassword;

            // With continuous updates, every keystroke reaches the property rather than only the
            // end of editing. OnBeforeOKClick therefore sees text still being typed.
            pvPassword.TextField.Bind("value", this, "password", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
            pvSecretKey.TextField.Bind("value", this, "secretKey", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });

            butClear.Title = UIResources.butClear;
            butClear.BezelStyle = NSBezelStyle.Rounded;
            butClear.Bordered = true;
            butClear.Font = NSFont.SystemFontOfSize(13);
            butClear.SetButtonType(NSButtonType.MomentaryPushIn);
            // Clearing changes only these properties, not the stored settings. A later OK fails
            // the user-name check, so Clear alone never saves empty credentials.
            butClear.Activated += (sender, e) =>
            {
                UserName = string.Empty;
                Password = string.Empty;
                SecretKey = string.Empty;
            };
        }

        public override bool OnBeforeOKClick()
        {
            // The base check runs first. After it, the first empty value shows its message and
            // returns false, so at most one error appears per click.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (string.IsNullOrEmpty(UserName))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired, null, null);
                return false;
            }

            if (string.IsNullOrEmpty(Password))
            {
                UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired, null, null);
                return false;
            }

            if (string.IsNullOrEmpty(SecretKey))
            {
                UIManager.ShowErrorMessage(MsgResources.SecretKeyIsRequired, null, null);
                return false;
            }

            // Reached only when all three values are non-empty. They are written together and then
            // saved in one call.
            DataSourceManager.UserSettings.OnePasswordUsername = UserName;
            DataSourceManager.UserSettings.OnePasswordPassword = Password;
            DataSourceManager.UserSettings.OnePasswordSecretKey = SecretKey;

            DataSourceManager.SaveUserSettings();

            return true;
        }

        void ReleaseDesignerOutlets()
        {
            // Disposes each outlet and sets it to null so a repeated call skips it. butClear is
            // not an outlet and is not released here.
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (pvSecretKey != null)
            {
                pvSecretKey.Dispose();
                pvSecretKey = null;
            }

            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }
        }

        #endregion Methods
    }
}
