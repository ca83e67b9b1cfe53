/*
 * Edits the CyberArk AIM settings of one credential entry in a macOS settings view and refuses OK
 * until the required fields are filled in. AwakeFromNib wires the password view to the credentials
 * model, and the keychain picker writes the chosen certificate thumbprint into that same model.
 * OnBeforeOKClick first lets the base class veto, then runs ValidateModel. ValidateModel checks
 * the license tier and then each field in a fixed order, shows one message and stops at the first
 * failure.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Controls;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CyberArkAimCredentialSettingsViewController")]
    [EditorForTypeDescriptor(typeof(CyberArkAimCredentialResolverConnectionTypeDescriptor))]
    public class CyberArkAimCredentialSettingsViewController : BaseSettingsViewController
    {
        #region Variables declaration

        [Outlet]
        private RDMPasswordView pvPasswordView { get; set; }

        #endregion
        #region Constructors

        public CyberArkAimCredentialSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CyberArkAimCredentialSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the "CyberArkAimCredentialSettingsView" nib from the main bundle and hands the
        /// descriptor to the base class, which supplies ConnectionModel.
        /// </summary>
        public CyberArkAimCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "CyberArkAimCredentialSettingsView", NSBundle.MainBundle)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Hides the base View with the concrete view type; the cast throws if the nib's root view
        /// is of another class.
        /// </summary>
        public new CyberArkAimCredentialSettingsView View
        {
            get { return (CyberArkAimCredentialSettingsView)base.View; }
        }

        #endregion

        #region Base Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Both buttons are enabled before the bindings are set up.
            this.pvPasswordView.ShowToggleButton = true;
            this.pvPasswordView.ShowOptionButton = true;

            // ContinuouslyUpdatesValue pushes every keystroke into Credentials, so the model
            // already holds the typed password when validation runs.
            this.pvPasswordView.TextField.Bind("value", this.ConnectionModel.Credentials, "cyberArkAimPassword", new NSObjectExtensions.BindingOptions{ContinuouslyUpdatesValue = true});
            // The negate transformer makes readOnly the inverse of this controller's
            // "certificateModeThumbprint" key, so the password view is editable only while that
            // key is true.
            this.pvPasswordView.Bind("readOnly", this, "certificateModeThumbprint", new NSObjectExtensions.BindingOptions{ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName});
        }

        /// <summary>
        /// Returns false to keep the dialog open; ValidateModel runs only after the base check
        /// passes.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (!this.ValidateModel())
                return false;

            return true;
        }
        #endregion
        #region Actions

        [Action("SelectCertificate:")]
        private void SelectCertificate(NSObject sender)
        {
            // The picker returns a thumbprint through a callback, and ThreadManager.Invoke applies
            // it to Credentials.CyberArkAimCertificateThumbprint.
            KeychainManager.SelectCertificate(this.View.Window, UIResources.FrmSelectCertificate_WizardTitle, certificateThumbprint => ThreadManager.Invoke(() => this.ConnectionModel.Credentials.CyberArkAimCertificateThumbprint = certificateThumbprint));
        }

        [Action("ShowHelp:")]
        private void ShowHelp(NSObject sender)
        {
            // The help page address is NavigationManager.BaseURL followed by a fixed relative
            // path.
            Process.Start(NavigationManager.BaseURL + "how-to/rdm-with-cyberark");
        }
        #endregion
        #region Methods

        /// <summary>
        /// The license check comes first and shows a warning rather than an error. The application
        /// ID may be empty only when the account settings are used. A missing thumbprint fails only
        /// when the mode is Thumbprint and the account settings are not used, so an empty
        /// thumbprint with mode Automatic passes. Safe, folder and object are always required.
        /// </summary>
        private bool ValidateModel()
        {
            if (!RegistrationManager.IsSiteOrBetter(RegistrationManager.Serial))
            {
                UIManager.ShowWarningMessage(MsgResources.TheCyberArkIntegrationRequiresAtLeastASiteLicense);
                return false;
            }

            if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.CyberArkAimUrl))
            {
                UIManager.ShowErrorMessage(MsgResources.CyberArkAimTheApplicationServerUrlIsRequired, null, null);
                return false;
            }

            if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.CyberArkAimApplicationId))
            {
                if (!this.ConnectionModel.Credentials.CyberArkAimUseMyAccountSettings)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheApplicationIDIsRequired, null, null);
                    return false;
                }
            }

            if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.CyberArkAimCertificateThumbprint))
            {
                if (this.ConnectionModel.Credentials.CredentialsConnection.CyberArkAimCertificateMode == CyberArkAimCertificateMode.Thumbprint)
                {
                    if (!this.ConnectionModel.Credentials.CyberArkAimUseMyAccountSettings)
                    {
                        UIManager.ShowErrorMessage(MsgResources.CyberArkAimTheCertificateIsRequired, null, null);
                        return false;
                    }
                }
            }

            if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.CyberArkAimSafeName))
            {
                UIManager.ShowErrorMessage(MsgResources.CyberArkAimTheSafeIsRequired, null, null);
                return false;
            }

            if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.CyberArkAimFolder))
            {
                UIManager.ShowErrorMessage(MsgResources.TheGroupIsRequired, null, null);
                return false;
            }

            if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.CyberArkAimObject))
            {
                UIManager.ShowErrorMessage(MsgResources.CyberArkAimTheObjectIsRequired, null, null);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Setting the outlet to null after Dispose keeps a second call from disposing it again.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (pvPasswordView != null)
            {
                pvPasswordView.Dispose();
                pvPasswordView = null;
            }
        }
        #endregion
    }
}
