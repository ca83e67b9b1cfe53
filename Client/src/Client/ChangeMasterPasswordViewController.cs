/*
 * Backs a dialog that asks for a new master password twice. AwakeFromNib binds both password
 * fields to the Password and PasswordConfirm properties and, inside a dialog host, ties the OK
 * button's enabled state to both values, so typing drives the button through KVO. OnBeforeOKClick
 * then blocks closing until the two strings are equal.
 */
using System;
using AppKit;
using Client.Controls;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Client
{
    [Register ("ChangeMasterPasswordViewController")]
    public class ChangeMasterPasswordViewController : BaseViewController
    {
        private string _password;
        private string _passwordConfirm;

        public ChangeMasterPasswordViewController (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public ChangeMasterPasswordViewController(NSCoder coder) : base(coder)
        {
        }

        public ChangeMasterPasswordViewController() : base (Resources.ChangeMasterPasswordViewController, NSBundle.MainBundle)
        {

        }

        [Export("password")]
        public string Password
        {
            get
            {
                return _password;
            }
            // The WillChangeValue/DidChangeValue pair raises the KVO notification that the OK
            // button's enabled binding listens to; assigning the field directly would leave the
            // button stale.
            private set
            {
                WillChangeValue("password");
                _password = value;
                DidChangeValue("password");
            }
        }

        [Export("passwordConfirm")]
        public string PasswordConfirm
        {
            get
            {
                return _passwordConfirm;
            }
            private set
            {
                WillChangeValue("passwordConfirm");
                _passwordConfirm = value;
                DidChangeValue("passwordConfirm");
            }
        }

        /// <summary>
        /// Throws InvalidCastException if the loaded view is of another type.
        /// </summary>
        public new ChangeMasterPasswordView View => (ChangeMasterPasswordView)base.View;

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private RDMPasswordView pvConfirmPassword { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.FrmChangePassword_WizardTitle;
            headerView.Image = ImageResources.RibbonChangePasswordLarge;

            // ContinuouslyUpdatesValue pushes each keystroke into the property instead of waiting
            // for editing to end, so the OK button updates while the user types.
            pvPassword.TextField.Bind("value", this, "password", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
            pvConfirmPassword.TextField.Bind("value", this, "passwordConfirm", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });

            pvPassword.ShowToggleButton = true;
            pvPassword.ShowOptionButton = false;

            pvConfirmPassword.ShowToggleButton = false;
            pvConfirmPassword.ShowOptionButton = false;

            // Without a dialog host there is no OK button, so the enabled bindings are skipped.
            if (DialogHost != null)
            {
                var transformer = new IsNotNullNorEmptyTransformer();
                DialogHost.OKButton.Bind("enabled", this, "password", new NSObjectExtensions.BindingOptions() { ValueTransformer = transformer });
                // Cocoa combines enabled and enabled2 with a logical AND, so OK is enabled only
                // when both transformed values are true; a filled password with an empty
                // confirmation keeps it disabled.
                DialogHost.OKButton.Bind("enabled2", this, "passwordConfirm", new NSObjectExtensions.BindingOptions() { ValueTransformer = transformer });
            }
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // C# string comparison is ordinal and case-sensitive: "Secret" against "secret" shows
            // the mismatch error and returns false, keeping the dialog open.
            if (Password != PasswordConfirm)
            {
                UIService.ShowErrorMessage(MsgResources.PasswordConfirmationDoesntMatch);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Disposes each outlet wrapper and nulls the property, so a repeated call skips outlets
        /// already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (pvConfirmPassword != null)
            {
                pvConfirmPassword.Dispose();
                pvConfirmPassword = null;
            }
        }
    }
}
