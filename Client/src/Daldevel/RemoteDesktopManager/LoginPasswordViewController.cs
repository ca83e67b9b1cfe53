/*
 * Asks for a password in a dialog, with an optional title and header icon that fall back to
 * default resources when null. The password is exposed under the key-value key password, and each
 * change re-checks whether the host's OK button is enabled. OK is refused with a message while the
 * password is empty, and an accepted Cancel clears the password. The caller reads Password after
 * the dialog closes, so a cancelled dialog yields an empty string.
 */
using System;
using AppKit;
using ApplicationKit.macOS;
using Foundation;
using Client;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Kernel = Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
    [Register("LoginPasswordViewController")]
    public class LoginPasswordViewController : BaseViewController
    {
        private readonly Image _icon;
        private readonly string _title;
        private string _password;

        public LoginPasswordViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public LoginPasswordViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Null arguments select the defaults in AwakeFromNib: the credentials icon and the
        /// localized login title.
        /// </summary>
        public LoginPasswordViewController(string title = null, Image icon = null) : base("LoginPasswordViewController", NSBundle.MainBundle)
        {
            _title = title;
            _icon = icon;
        }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        private void UnregisterControl()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }

        /// <summary>
        /// Exported under the key password; WillChangeValue and DidChangeValue wrap the assignment
        /// so bound controls and observers are told of the change.
        /// </summary>
        [Export("password")]
        public string Password
        {
            get
            {
                return _password;
            }
            private set
            {
                WillChangeValue("password");
                _password = value;
                // Updating the OK button inside the setter keeps it enabled only while the
                // password is non-empty.
                UpdateOKButtonState();
                DidChangeValue("password");
            }
        }

        public LoginPasswordView View
        {
            get
            {
                return (LoginPasswordView)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            if (_icon == null)
            {
                hvHeaderView.Image = ImageResources.RibbonCredentialsLarge;
            }
            else
            {
                hvHeaderView.Image = _icon;
            }
            if (_title == null)
            {
                hvHeaderView.Title = Properties.UIResources.FrmLoginPassword_WizardTitle;
            }
            else
            {
                hvHeaderView.Title = _title;
            }

            // Starting check, so the OK button begins disabled while no password has been set.
            UpdateOKButtonState();
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Checked again at OK time, apart from the button state, so an empty password is
            // refused with a message.
            if (string.IsNullOrEmpty(Password))
            {
                Kernel.UIService.ShowMessage(Properties.MsgResources.ThePasswordIsRequired);

                return false;
            }

            return true;
        }

        protected override bool OnBeforeCancelClick()
        {
            if (!base.OnBeforeCancelClick())
            {
                return false;
            }
            Password = string.Empty;
            return true;
        }

        private void UpdateOKButtonState()
        {
            // The host or its OK button may be null; the update is then skipped.
            if (DialogHost != null)
            {
                if (DialogHost.OKButton != null)
                {
                    DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(Password);
                }
            }
        }
    }
}
