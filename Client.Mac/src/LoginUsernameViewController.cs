/*
 * Asks the user for a username inside a dialog host, under a header with an optional
 * caller-supplied title and icon. The exported username property carries the value, and each
 * change re-runs UpdateDialog so the host's OK button is enabled only while the name is non-empty.
 * OK is refused with a message when the name is empty. Cancel clears the name, so a caller reading
 * Username after a cancelled dialog gets an empty string.
 */
using System;
using AppKit;
using Client;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(LoginUsernameView))]
    public class LoginUsernameView : BaseView
    {
        public LoginUsernameView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public LoginUsernameView(NSCoder coder) : base(coder)
        {
        }
    }

    [Register(nameof(LoginUsernameViewController))]
    public class LoginUsernameViewController: BaseViewController
    {
        public LoginUsernameViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public LoginUsernameViewController(NSCoder coder) : base(coder)
        {
        }

        private readonly IImage _icon;
        private readonly string _title;
        private string _username;

        /// <summary>
        /// Both arguments may be null; the defaults are applied in AwakeFromNib.
        /// </summary>
        public LoginUsernameViewController(string title = null, IImage icon = null) : base("LoginUsernameViewController", NSBundle.MainBundle)
        {
            _title = title;
            _icon = icon;
        }

        [Outlet]
        private HeaderView headerView { get; set; }

        [Export("username")]
        public string Username
        {
            get {
                return _username;
            }
            private set {
                // The notifications under the exported key let bindings and observers of username
                // see each write.
                WillChangeValue(nameof(Username));
                _username = value;
                DidChangeValue(nameof(Username));

                UpdateDialog();
            }
        }

        public new LoginUsernameView View => (LoginUsernameView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // A null icon falls back to the large credentials ribbon image, and a null or empty
            // title falls back to the login wizard title.
            headerView.NSImage = (_icon ?? ImageResources.RibbonCredentialsLarge).ToNSImage();
            headerView.Title = string.IsNullOrEmpty(_title) ? UIResources.FrmLoginPassword_WizardTitle : _title;

            // Runs once after load, so the OK button starts disabled while no name has been set.
            UpdateDialog();
        }

        #region Actions

        public override bool OnBeforeOKClick()
        {
            // The base check runs first; if it vetoes, the username is not examined.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (string.IsNullOrEmpty(Username))
            {
                Kernel.UIService.ShowMessage(MsgResources.TheUserNameIsRequired);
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
            
            // Clearing through the property posts the change notifications and disables OK again.
            Username = string.Empty;
            return true;
        }
        #endregion

        #region Private Methods

        private void UpdateDialog()
        {
            // If either the host or its OK button is null, the update is skipped.
            if (DialogHost != null)
            {
                if (DialogHost.OKButton != null)
                {
                    DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(Username);
                }
            }
        }

        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }

        #endregion
    }
}
