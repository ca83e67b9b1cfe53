/*
 * Runs a dialog that asks for a password, under a header showing a supplied image and title or
 * default credential artwork and the wizard title. The nib's password text field is bound to the
 * exported password key, so each edit updates Password. An extra Clear button is built in code and
 * exposed through AdditionalDialogControls. It resets Username and Password through their
 * notifying setters.
 */
using System;

using AppKit;
using Client;
using Client.Controls;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{

    [Register ("PasswordUserNameMyAccountSettingsViewController")]
    public class PasswordUserNameMyAccountSettingsViewController : BasePasswordViewController
    {
        private readonly Image _image;
        private readonly string _title;
        private string _password;
        private string _username;
        /// <summary>
        /// Built in code rather than loaded from the nib, so AwakeFromNib must set its title, style
        /// and handler.
        /// </summary>
        private readonly NSButton _btnClearEntry = new NSButton ();

        public PasswordUserNameMyAccountSettingsViewController (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public PasswordUserNameMyAccountSettingsViewController (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// Only this constructor turns a null title, password or username into an empty string; the
        /// handle and coder constructors leave them null, and a null image is kept here and
        /// replaced by the default in AwakeFromNib.
        /// </summary>
        public PasswordUserNameMyAccountSettingsViewController
            (Image image, string title, string password, string username)
            : base (Constants.FrmLoginPasswordNibName)
        {
            _image = image;
            _title = title ?? string.Empty;
            _password = password ?? string.Empty;
            _username = username ?? string.Empty;
        }

        public override System.Collections.Generic.IEnumerable<NSControl> AdditionalDialogControls
        {
            // A new array is built on each read, but it always holds the same button instance.
            get { return new NSControl[] { _btnClearEntry }; }
        }
        
        #region Properties

        [Export ("password")]
        public string Password
        {
            get { return _password; }
            // The WillChangeValue/DidChangeValue pair raises key-value notifications, so the field
            // bound to password refreshes when the value is set from code, for example by the
            // Clear button.
            set
            {
                WillChangeValue ("password");
                _password = value;
                DidChangeValue ("password");
            }
        }

        [Export ("username")]
        public string Username
        {
            get { return _username; }
            set
            {
                WillChangeValue ("username");
                _username = value;
                DidChangeValue ("username");
            }
        }

        #endregion

        new public PasswordUserNameMyAccountSettingsView View
        {
            get { return (PasswordUserNameMyAccountSettingsView)base.View; }
        }

        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();
            hvHeader.Image = _image ?? ImageResources.RibbonCredentialsLarge;
            // A blank or whitespace-only title such as "  " counts as missing and gets the default
            // wizard title.
            hvHeader.Title = string.IsNullOrWhiteSpace (_title)
                ? UIResources.FrmLoginPassword_WizardTitle
                : _title;
            _btnClearEntry.Title = UIResources.butClear;
            _btnClearEntry.BezelStyle = NSBezelStyle.Rounded;
            _btnClearEntry.Bordered = true;
            _btnClearEntry.Font = NSFont.SystemFontOfSize (NSFont.SystemFontSize);
            _btnClearEntry.SetButtonType (NSButtonType.MomentaryPushIn);

            // Clears through the properties rather than the fields, so the change notifications
            // reach the bound text field.
            _btnClearEntry.Activated += (sender, e) =>
            {
                this.Username = String.Empty;
                this.Password = String.Empty;
            };
            // ContinuouslyUpdatesValue pushes every edit into Password instead of waiting for
            // editing to end.
            pvPassword.TextField.Bind ("value".ToNSString (), this, "password", new NSObjectExtensions.BindingOptions
            {
                ContinuouslyUpdatesValue = true,
            });
        }

        #region VarList

        [Outlet]
        private HeaderView hvHeader
        {
            get;
            set;
        }

        [Outlet]
        private RDMPasswordView pvPassword
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Disposes each outlet and sets it to null, so a second call finds nothing left to
        /// dispose.
        /// </summary>
        private void ClearControls ()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose ();
                hvHeader = null;
            }

            if (pvPassword != null)
            {
                pvPassword.Dispose ();
                pvPassword = null;
            }
        }
    }
}
