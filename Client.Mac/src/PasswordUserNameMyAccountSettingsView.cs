/*
 * Presents a password pane with a header and a Clear button for a hosting dialog. The controller
 * keeps a password and a username behind properties that raise change notifications. AwakeFromNib
 * fills the header from the constructor arguments or from defaults, sets up the Clear button and
 * binds the password view's text field to the "password" key. The host gets the Clear button
 * through AdditionalDialogControls, and clicking it empties both values.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CloudConnectors;
using CoreGraphics;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;
using RemoteDesktopManager.Presenter;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PasswordUserNameMyAccountSettingsView")]
    public class PasswordUserNameMyAccountSettingsView : Client.BaseView
    {
        public PasswordUserNameMyAccountSettingsView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public PasswordUserNameMyAccountSettingsView(NSCoder coder) : base(coder) { }
    }

    [Register("PasswordUserNameMyAccountSettingsViewController")]
    public class PasswordUserNameMyAccountSettingsViewController : BasePasswordViewController
    {
        #region Properties 
        private readonly Image _image;
        private readonly string _title;

        private string _password;
        private string _username;

        /// <summary>
        /// Exposes the Clear button to the hosting dialog; each read builds a new list that holds
        /// the same button instance.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                return new List<NSControl>() { _buttonClear };
            }
        }

        /// <summary>
        /// The will/did change calls around the store let the bound password text field pick up
        /// values set from code, such as the empty string from Clear.
        /// </summary>
        [Export("password")]
        public string Password
        {
            get => _password;
            set
            {
                WillChangeValue("password");
                _password = value;
                DidChangeValue("password");
            }
        }

        [Export("username")]
        public string Username
        {
            get => _username;
            set
            {
                WillChangeValue("username");
                _username = value;
                DidChangeValue("username");
            }
        }

        public new PasswordUserNameMyAccountSettingsView View => (PasswordUserNameMyAccountSettingsView)base.View;

        #endregion

        #region Constructor

        public PasswordUserNameMyAccountSettingsViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public PasswordUserNameMyAccountSettingsViewController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// A null title, password or username becomes an empty string; a null image is kept and
        /// replaced by the default header image in AwakeFromNib.
        /// </summary>
        public PasswordUserNameMyAccountSettingsViewController(Image image, string title, string password, string username) : base("PasswordUserNameMyAccountSettingsViewController")
        {
            _image = image;
            _title = title ?? "";
            _password = password ?? "";
            _username = username ?? "";
        }

        #endregion

        #region Outlet
        [Outlet]
        private Client.HeaderView hvHeader { get; set; }

        [Outlet]
        private Client.Controls.RDMPasswordView pvPassword { get; set; }

        #endregion
        #region Action

        /// <summary>
        /// Goes through the property setters so the change notifications reach the bound field.
        /// </summary>
        private void ButtonClearHandler(object sender, EventArgs e)
        {
            Username = "";
            Password = "";
        }
        #endregion

        private readonly NSButton _buttonClear = new NSButton();

        #region Method

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Without an image argument the header shows the large credentials ribbon image.
            hvHeader.NSImage = ((Core.Graphics.IImage)_image ?? ImageResources.RibbonCredentialsLarge).ToNSImage();

            // A blank or whitespace-only title falls back to the login password wizard title.
            hvHeader.Title = string.IsNullOrWhiteSpace(_title) ? UIResources.FrmLoginPassword_WizardTitle : _title;

            _buttonClear.Title = UIResources.butClear;
            _buttonClear.BezelStyle = NSBezelStyle.RoundRect;
            _buttonClear.Bordered = true;


            _buttonClear.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);

            _buttonClear.SetButtonType(NSButtonType.MomentaryPushIn);

            _buttonClear.Activated += ButtonClearHandler;

            // The binding has continuous updates, so Password changes on each keystroke rather
            // than only when editing ends.
            pvPassword.TextField.Bind(Client.AppkitConstants.NSValueBinding, this, "password", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
        }
        #endregion
    }
}
