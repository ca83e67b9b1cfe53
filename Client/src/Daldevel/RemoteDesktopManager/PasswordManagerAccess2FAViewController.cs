/*
 * Shows a two-factor code prompt inside a dialog host. The mode-aware constructor loads the
 * nib-backed view, and AwakeFromNib then fills the header, binds the code field and sets up a
 * remember-device checkbox. The header label and image follow the two-factor mode given at
 * construction. Typed input and the checkbox state reach the controller through Cocoa bindings on
 * the exported keys, so callers can read them from AuthenticationCode and Remember. The checkbox
 * is created in code and handed to the host through AdditionalDialogControls rather than placed in
 * the nib.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using PasswordManagerAccess.Common;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PasswordManagerAccess;
using Client.Controls;
using PasswordManagerAccess.DashlaneLegacy;
using Daldevel;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PasswordManagerAccess2FAViewController")]
    public class PasswordManagerAccess2FAViewController : BaseViewController
    {
        private readonly bool _showRememberMe;
        private readonly PasswordManagerAccessTwoFactorMode? _authentificationMode;
        private string _authenticationCode;
        private string _authentificationLabelValue;
        private bool _remember;
        private bool _showRememberThisDevice;
        /// <summary>
        /// Created in code, not loaded from the nib; AwakeFromNib sets it up and the host receives
        /// it through AdditionalDialogControls.
        /// </summary>
        private readonly NSButton rememberTrustedDeviceButton = new NSButton();

        public PasswordManagerAccess2FAViewController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public PasswordManagerAccess2FAViewController(NSCoder coder) : base(coder)
        {

        }

        /// <summary>
        /// Loads the PasswordManagerAccess2FAView nib from the main bundle; a null mode makes the
        /// header fall back to the generic code label.
        /// </summary>
        public PasswordManagerAccess2FAViewController(PasswordManagerAccessTwoFactorMode? mode, bool showRememberMe) : base("PasswordManagerAccess2FAView", NSBundle.MainBundle)
        {    
            _authentificationMode = mode;
            _showRememberMe = showRememberMe;
        }

        public override System.Collections.Generic.IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                // With remember-me off the host gets an empty array, so the checkbox is not handed
                // over even though AwakeFromNib still configured it.
                if (!_showRememberMe)
                {
                    return new NSControl[] { };
                }

                return new NSControl[]{ rememberTrustedDeviceButton};
            }
        }
        
        [Export("authenticationCode")]
        public string AuthenticationCode
        {
            get
            {
                return _authenticationCode;
            }

            set
            {
                // The Will/Did pair lets observers bound to authenticationCode see the new value;
                // assigning the field alone would leave them stale.
                WillChangeValue("authenticationCode");
                _authenticationCode = value;
                DidChangeValue("authenticationCode");
            }
        }

        [Export("remember")]
        public bool Remember
        {
            get
            {
                return _remember;
            }

            // Private, yet the checkbox binding in AwakeFromNib still writes it through the
            // exported remember key, raising the same change notifications.
            private set
            {
                WillChangeValue("remember");
                _remember = value;
                DidChangeValue("remember");
            }
        }

        public new PasswordManagerAccess2FAView View
        {
            get { return (PasswordManagerAccess2FAView)base.View; }
        }

        /// <summary>
        /// Label text computed by SetHeaderData; for example, EmailToken mode yields the email
        /// label followed by a colon, published under this key with change notifications.
        /// </summary>
        [Export("authentificationLabelValue")]
        string authentificationLabelValue
        {
            get
            {
                return _authentificationLabelValue;
            }
            set
            {
                WillChangeValue("authentificationLabelValue");
                _authentificationLabelValue = value;
                DidChangeValue("authentificationLabelValue");
            }
        }

        [Export("showRememberThisDevice")]
        bool showRememberThisDevice
        {
            get
            {
                return _showRememberThisDevice;
            }
            set
            {
                WillChangeValue("showRememberThisDevice");
                _showRememberThisDevice = value;
                DidChangeValue("showRememberThisDevice");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Outlets are connected only from here on, which is why header setup and bindings
            // happen here rather than in the constructor.
            hvHeader.Title = UIResources.gbTwoFactorAuthentication;
            
            SetHeaderData();

            // ContinuouslyUpdatesValue pushes every keystroke into AuthenticationCode instead of
            // waiting for the field to end editing.
            pvAuthentication.TextField.Bind("value", this, "authenticationCode", new NSObjectExtensions.BindingOptions {ContinuouslyUpdatesValue = true });
            pvAuthentication.ShowToggleButton = true;
            pvAuthentication.ShowOptionButton = false;

            // The Switch type turns the plain NSButton into a checkbox, whose on/off value the
            // binding below maps to Remember.
            rememberTrustedDeviceButton.SetButtonType(NSButtonType.Switch);

            rememberTrustedDeviceButton.Title = UIResources.lblRememberThisDevice;
            rememberTrustedDeviceButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);

            rememberTrustedDeviceButton.Bind("value", this, "remember", null);
            
        }

        /// <summary>
        /// Picks the image and label text from the mode; modes without a case and a null mode both
        /// get the generic code label and leave the header image untouched.
        /// </summary>
        void SetHeaderData()
        {
            var header = string.Empty;
            
            if (_authentificationMode.HasValue)
            {
                switch (_authentificationMode.Value)
                {
                    case PasswordManagerAccessTwoFactorMode.GoogleAuthenticator:
                        hvHeader.Image = ImageResources.DashboardGoogleAuthenticatorLarge;
                        header = UIResources.lblGoogleAuthenticator;
                        break;
                    case PasswordManagerAccessTwoFactorMode.MicrosoftAuthenticator:
                        hvHeader.Image = ImageResources.DashboardMicrosoftAuthenticatorLarge;
                        header = UIResources.lblMicrosoftAuthenticator;
                        break;
                    case PasswordManagerAccessTwoFactorMode.YubiKeyOtp:
                        hvHeader.Image = ImageResources.DashboardYubikeyLarge;
                        header = UIResources.lblYubiKey;
                        break;
                    case PasswordManagerAccessTwoFactorMode.Duo:
                        hvHeader.Image = ImageResources.DashboardDuoLarge;
                        header = UIResources.lblDuo;
                        break;
                    case PasswordManagerAccessTwoFactorMode.EmailToken:
                        hvHeader.Image = ImageResources.DashboardMailLarge;
                        header = UIResources.lblEmail;
                        break;
                    default:
                        header = UIResources.lblCode;
                        break;
                }
            }
            else
            {
                header = UIResources.lblCode;
            }

            // The colon is appended in every branch, so a null mode produces the generic code
            // label plus ":".
            authentificationLabelValue = header + ":";
        }

        [Outlet]
        private Client.HeaderView hvHeader { get; set; }

        [Outlet]
        private Client.Controls.RDMPasswordView pvAuthentication { get; set; }

        /// <summary>
        /// Disposes each connected outlet and clears the property, so a repeated call skips it.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if (pvAuthentication != null)
            {
                pvAuthentication.Dispose();
                pvAuthentication = null;
            }
        }
    }
}
