/*
 * Runs a dialog that collects a username and a password. The constructor stores the starting
 * values, the header text and the icon. AwakeFromNib fills the header, binds the password field
 * and sets up an extra Clear button. Each change to Username or Password goes through a setter
 * that raises key-value notifications and decides again whether the host dialog's OK button is
 * enabled. OK is refused while either value is empty, and both Cancel and Clear reset the two
 * values to empty strings.
 */
using System;
using System.Collections.Generic;
using Foundation;
using AppKit;
using CoreGraphics;
using Client;
using Client.Controls;
using Daldevel.Drawing;


using RDMService = Daldevel.RemoteDesktopManager.Business.Services.RDMService;
using Daldevel.RemoteDesktopManager.Automation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.CSharpExtensions;
using Newtonsoft.Json;
using Daldevel.Images.MacOS;

using Kernel = Daldevel.RemoteDesktopManager.Business.Kernel;
using RDMGui = Daldevel.RemoteDesktopManager.GUI.Gui;
using Daldevel.RemoteDesktopManager.Common.Predefined.AWS.AWSAuthentication;
using Client.Messages;
using Daldevel.UI.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("LoginUsernamePasswordViewController")]
    public class LoginUsernamePasswordViewController : BaseViewController
    {
        private readonly Image _icon;
        private readonly string _title;
        private readonly bool _hideClearButton;
        /// <summary>
        /// Created here and not in the nib, so the host can place it through
        /// AdditionalDialogControls; it is configured in AwakeFromNib.
        /// </summary>
        private readonly NSButton _btnClear = new NSButton();

        public LoginUsernamePasswordViewController(IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public LoginUsernamePasswordViewController(NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// The fields are assigned directly, so no notification or OK-button update happens here;
        /// AwakeFromNib calls SetOKButtonState afterwards to apply the starting values.
        /// </summary>
        public LoginUsernamePasswordViewController(string username = null, string password = null,
            string title = null, Image icon = null, bool hideClearButton = true)
            : base ("LoginUsernamePasswordViewController", NSBundle.MainBundle)
        {
            _title = title;
            _icon = icon;
            _username = username;
            _password = password;
            _hideClearButton = hideClearButton;
        }

        /// <summary>
        /// Lets the dialog host add the Clear button next to its own buttons; the same instance is
        /// returned on every call.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls {
            get {
                return new[] { _btnClear };
            }
        }

        string _password;
        /// <summary>
        /// Exported under the "password" key so the text field binding in AwakeFromNib can read it
        /// and write it through key-value coding.
        /// </summary>
        [Export("password")]
        public string Password
        {
            get => _password;
            // Wraps the assignment in Will/DidChangeValue so bound controls see the new value, and
            // refreshes the OK button on every edit.
            private set
            {
                WillChangeValue("password");
                _password = value;
                SetOKButtonState();
                DidChangeValue("password");
            }
        }

        string _username;
        [Export("username")]
        public string Username
        {
            get => _username;
            // No control is bound to this key, so after construction it only changes through Clear
            // or Cancel, which both set it to empty.
            private set
            {
                WillChangeValue("username");
                _username = value;
                SetOKButtonState();
                DidChangeValue("username");
            }
        }

        public new LoginUsernamePasswordView View => (LoginUsernamePasswordView)base.View;

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // A null icon or title falls back to the default credentials image and the default
            // wizard title.
            if (_icon == null)
                hvHeaderView.Image = ImageResources.RibbonCredentialsLarge;
            else
                hvHeaderView.Image = _icon;

            if (_title == null)
                hvHeaderView.Title = UIResources.FrmLoginPassword_WizardTitle;
            else
                hvHeaderView.Title = _title;

            // Continuous updates push each keystroke into Password, so the OK button follows
            // typing instead of waiting for the field to end editing.
            pvPassword.TextField.Bind("value", this, "password",
                new NSObjectExtensions.BindingOptions {ContinuouslyUpdatesValue = true});
            pvPassword.ShowToggleButton = true;
            pvPassword.ShowOptionButton = false;

            // The button is created even when hidden; hideClearButton defaults to true, so callers
            // must pass false to show it.
            _btnClear.Hidden = _hideClearButton;
            _btnClear.Title = UIResources.butClear;
            _btnClear.BezelStyle = NSBezelStyle.Rounded;
            _btnClear.Bordered = true;
            _btnClear.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            _btnClear.SetButtonType(NSButtonType.MomentaryPushIn);
            _btnClear.Activated += ButtonClearOnClick;

            SetOKButtonState();
        }

        /// <summary>
        /// The base check runs first, and a false result there stops the dialog before the
        /// empty-value check and its message.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password))
            {
                Kernel.UIService.ShowMessage(MsgResources.TheUsernameAndPasswordAreRequired);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Both values are cleared after the base allows the cancel, so a caller that reads
        /// Username and Password after a cancelled dialog gets empty strings.
        /// </summary>
        protected override bool OnBeforeCancelClick()
        {
            if (!base.OnBeforeCancelClick())
                return false;

            Username = string.Empty;
            Password = string.Empty;
            return true;
        }

        void ButtonClearOnClick(object sender, EventArgs e)
        {
            Username = string.Empty;
            Password = string.Empty;
        }

        /// <summary>
        /// Does nothing until the controller has a DialogHost with an OK button, which is why
        /// AwakeFromNib and every setter call it again.
        /// </summary>
        void SetOKButtonState()
        {
            if (DialogHost != null)
            {
                if (DialogHost.OKButton != null)
                {
                    // For example, username "admin" with an empty password disables OK; typing any
                    // password character enables it.
                    DialogHost.OKButton.Enabled = !String.IsNullOrEmpty(Password) && !String.IsNullOrEmpty(Username);
                }
            }
        }

        void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }
        }
    }
}
