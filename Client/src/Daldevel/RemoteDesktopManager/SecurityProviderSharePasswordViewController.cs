/*
 * Defines AppKit views and controllers for dialog pages: one collects a share password plus its
 * confirmation, one lets the user pick a keychain certificate by thumbprint, and one is a bare
 * view with no outlets. Each controller exposes key-value observable properties. Their setters
 * wrap the change in WillChangeValue/DidChangeValue and call SetVisibilities, which enables or
 * disables the host dialog's OK button from the current input. AwakeFromNib fills the header,
 * binds controls and then runs SetVisibilities once. OnBeforeOKClick runs the base check first and
 * then the page's own validation.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.BL;
using Daldevel.RemoteDesktopManager.Utils;
using Client.Debug;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SecurityProviderSharePasswordView")]
    public class SecurityProviderSharePasswordView : Client.BaseView
    {
        public SecurityProviderSharePasswordView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SecurityProviderSharePasswordView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("SecurityProviderSharePasswordViewController")]
    public class SecurityProviderSharePasswordViewController : Client.BaseViewController
    {
        /// <summary>
        /// Raw backing field; the Password getter maps null to an empty string.
        /// </summary>
        private string _password;
        /// <summary>
        /// Left null until the confirmation is set, and read back unmapped.
        /// </summary>
        private string _passwordConfirmation;

        #region Constructors

        // The IntPtr and initWithCoder constructors are required for items that need 
        // to be able to be created from a xib rather than from managed code

        public SecurityProviderSharePasswordViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SecurityProviderSharePasswordViewController(NSCoder coder) : base(coder)
        {
        }

        public SecurityProviderSharePasswordViewController() : base("SecurityProviderSharePasswordViewController", NSBundle.MainBundle)
        {
        }

        #endregion

        [Outlet]
        Client.HeaderView hvHeaderView { get; set; }

        [Outlet]
        Client.Controls.PasswordQualityView pqPasswordQuality { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvPassphrase { get; set; }

        /// <summary>
        /// Disposes each outlet and sets it to null, so a second call finds nothing to dispose.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (pvPassphrase != null)
            {
                pvPassphrase.Dispose();
                pvPassphrase = null;
            }

            if (pqPasswordQuality != null)
            {
                pqPasswordQuality.Dispose();
                pqPasswordQuality = null;
            }
        }

        [Export("password")]
        public string Password
        {
            // With nothing entered, this gives "" while PasswordConfirmation is still null, and ""
            // == null is false, so the OK button starts disabled.
            get { return _password ?? string.Empty; }
            set
            {
                // The setter brackets the change with KVO notifications so bound controls re-read
                // the new value, and it recomputes the OK state in between.
                WillChangeValue("Password");
                _password = value;
                SetVisibilities();
                DidChangeValue("Password");
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the loaded view is of another type.
        /// </summary>
        public new SecurityProviderSharePasswordView View
        {
            get { return (SecurityProviderSharePasswordView)base.View; }
        }

        /// <summary>
        /// Exported so Objective-C key-value coding can reach it even though it is private in C#.
        /// </summary>
        [Export("passwordConfirmation")]
        private string PasswordConfirmation
        {
            get { return _passwordConfirmation; }
            set
            {
                WillChangeValue("passwordConfirmation");
                _passwordConfirmation = value;
                SetVisibilities();
                DidChangeValue("passwordConfirmation");
            }
        }

        #region Public methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.RibbonSecurityProviderLarge;
            hvHeaderView.Title = UIResources.FrmSecurityProviderSharePassword_WizardTitle;

            // The continuous-update option pushes every keystroke into the Password setter, so the
            // OK state and the quality view follow the typing rather than waiting for editing to
            // end.
            pvPassphrase.TextField.Bind("Value".ToNSString(), this, "Password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), Client.AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			// The quality view observes the same Password key, so it updates from the same setter
			// notifications.
			pqPasswordQuality.Bind("Password".ToNSString(), this, "Password", ObjectHelper.NSDictionaryEmpty);

            // Sets the initial OK state. It does nothing if DialogHost is not yet assigned.
            SetVisibilities();
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }
            // Repeats the equality test from SetVisibilities, so OK is refused whenever the two
            // entries differ, whatever state the button is in.
            return Password == PasswordConfirmation;
        }
        #endregion

        #region Private Methods

        private void SetVisibilities()
        {
            // Setters can run before the controller is hosted in a dialog, so a null host is
            // skipped.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Enabled = Password == PasswordConfirmation;
            }
        }
        #endregion
    }

    [Register("SecurityProviderCertificateView")]
    public class SecurityProviderCertificateView : Client.BaseView
    {
        public SecurityProviderCertificateView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SecurityProviderCertificateView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("SecurityProviderCertificateViewController")]
    public class SecurityProviderCertificateViewController : Client.BaseViewController
    {
        /// <summary>
        /// Thumbprint of the chosen certificate, null until one is selected.
        /// </summary>
        private string _certificate_Thumbprint;

        #region Constructors

        // The IntPtr and initWithCoder constructors are required for items that need 
        // to be able to be created from a xib rather than from managed code

        public SecurityProviderCertificateViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SecurityProviderCertificateViewController(NSCoder coder) : base(coder)
        {
        }

        public SecurityProviderCertificateViewController() : base("SecurityProviderCertificateViewController", NSBundle.MainBundle)
        {
        }

        #endregion

        [Outlet]
        Client.HeaderView hvHeaderView { get; set; }

        [Action("butSelectCertificateClick:")]
        void butSelectCertificateClick(Foundation.NSObject sender)
        {
            // The selection callback routes the assignment through ThreadManager.Invoke, because
            // setting Thumbprint raises KVO notifications and changes the OK button.
            KeychainManager.SelectCertificate(View.Window, UIResources.FrmSecurityProviderCertificate_WizardTitle, (s) =>
            {
                ThreadManager.Invoke(() =>
                {
                    Thumbprint = s;
                }, false, false);
            });
        }

        void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }

        [Export("thumbprint")]
        public string Thumbprint
        {
            // Maps null to empty, so the keychain checks and IsNullOrEmpty always receive a
            // string.
            get { return _certificate_Thumbprint ?? string.Empty; }
            set
            {
                WillChangeValue("thumbprint");
                _certificate_Thumbprint = value;
                SetVisibilities();
                DidChangeValue("thumbprint");
            }
        }

        public new SecurityProviderCertificateView View
        {
            get { return (SecurityProviderCertificateView)base.View; }
        }

        #region Public Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.RibbonSecurityProviderLarge;
            hvHeaderView.Title = UIResources.FrmSecurityProviderCertificate_WizardTitle;

            SetVisibilities();
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // The certificate must pass the validity check before the private-key check runs. Each
            // failure shows its own message and returns false, so only the first failing check is
            // reported.
            if (!KeychainManager.IsValidateCertificate(Thumbprint))
            {
                UIManager.ShowValidationMessage(MsgResources.InvalidCertificateThumbprintSpecified);

                return false;
            }

            if (!KeychainManager.IsCertificateHasPrivateKey(Thumbprint))
            {
                UIManager.ShowValidationMessage(MsgResources.InvalidCertificateNoPrivateKeyFound);

                return false;
            }

            return true;
        }

        #endregion

        #region Private Methods

        private void SetVisibilities()
        {
            if (DialogHost != null)
            {
                // Any non-empty thumbprint enables OK. Whether the certificate is valid is checked
                // only when OK is clicked.
                DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(Thumbprint);
            }
        }
        #endregion
    }

    /// <summary>
    /// Only the constructors needed to create it from a xib, and no outlets to release.
    /// </summary>
    [Register("EmbeddedRemoteProgramsView")]
    public class EmbeddedRemoteProgramsView : Client.BaseView
    {
        public EmbeddedRemoteProgramsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EmbeddedRemoteProgramsView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
