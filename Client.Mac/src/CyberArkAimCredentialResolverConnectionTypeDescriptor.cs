/*
 * Defines the nib-backed settings editor for a credential entry whose values live in the AIM
 * fields of ConnectionModel.Credentials. The EditorForTypeDescriptor attribute ties the controller
 * to CyberArkAimCredentialResolverConnectionTypeDescriptor. After the nib loads, AwakeFromNib
 * binds the password view to the model, so typed values reach Credentials as they are entered. On
 * OK, OnBeforeOKClick runs the base check and then ValidateForm, and either one can keep the
 * dialog open. The SelectCertificate and ShowHelp actions are reached from the nib through their
 * exported selector names.
 */
using System;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The registered name lets the nib create this view class by name.
    /// </summary>
    [Register("CyberArkAimCredentialSettingsView")]
    public class CyberArkAimCredentialSettingsView : Client.BaseView
    {
        public CyberArkAimCredentialSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CyberArkAimCredentialSettingsView(NSCoder coder) : base(coder)
        {
        }
    }

    [Client.EditorForTypeDescriptor(typeof(CyberArkAimCredentialResolverConnectionTypeDescriptor))]
    [Register("CyberArkAimCredentialSettingsViewController")]
    public class CyberArkAimCredentialSettingsViewController : BaseSettingsViewController
    {
        public CyberArkAimCredentialSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CyberArkAimCredentialSettingsViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named after this controller from the main bundle, which connects
        /// pvPasswordView and the two actions.
        /// </summary>
        public CyberArkAimCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "CyberArkAimCredentialSettingsViewController", NSBundle.MainBundle)
        {
        }

        public new CyberArkAimCredentialSettingsView View => (CyberArkAimCredentialSettingsView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            pvPasswordView.ShowToggleButton = true;
            pvPasswordView.ShowOptionButton = true;

            // ContinuouslyUpdatesValue pushes each keystroke into CyberArkAimPassword, so a value
            // typed just before OK is already in the model when ValidateForm runs.
            pvPasswordView.TextField.Bind("value", ConnectionModel.Credentials, "CyberArkAimPassword", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
            // The negate transformer inverts the bound flag: the password view is disabled
            // whenever the selected credential source is isUsernameAndPassword, and enabled
            // otherwise.
            pvPasswordView.Bind("enabled", this, "clientWindow.selectedConnectionModel.credentials.valueCredentialSource.isUsernameAndPassword", new NSObjectExtensions.BindingOptions()
            {
                ValueTransformerName = Client.AppkitConstants.NSNegateBooleanTransformerName
            });
        }

        public override bool OnBeforeOKClick()
        {
            // The base check runs first, so ValidateForm is reached only when the base allows the
            // click.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (!this.ValidateForm())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, showing one message and
        /// returning false, so the user sees one problem at a time. Null and empty strings both
        /// count as missing.
        /// </summary>
        private bool ValidateForm()
        {
            // The license check comes first, so no field messages appear on a serial below site
            // level.
            if (!Managers.RegistrationManager.IsSiteOrBetter(Managers.RegistrationManager.Serial))
            {
                MessageBox.Show(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheCyberArkIntegrationRequiresAtLeastASiteLicense);
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionModel.Credentials.CyberArkAimUrl))
            {
                MessageBox.Show(Daldevel.RemoteDesktopManager.Properties.MsgResources.CyberArkAimTheApplicationServerUrlIsRequired);
                return false;
            }

            // The application id may be empty only when CyberArkAimUseMyAccountSettings is set.
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.CyberArkAimApplicationId))
            {
                if (!ConnectionModel.Credentials.CyberArkAimUseMyAccountSettings)
                {
                    MessageBox.Show(Daldevel.RemoteDesktopManager.Properties.MsgResources.CyberArkAimTheApplicationIdIsRequired);
                    return false;
                }
            }

            // An empty thumbprint fails only when the mode is ClientCertificate and my-account
            // settings are off; in any other mode it is accepted.
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.CyberArkAimCertificateThumbprint))
            {
                if (ConnectionModel.Credentials.CredentialsConnection.CyberArkAimCertificateMode == Daldevel.RemoteDesktopManager.CyberArkAimCertificateMode.ClientCertificate)
                {
                    if (!ConnectionModel.Credentials.CyberArkAimUseMyAccountSettings)
                    {
                        MessageBox.Show(Daldevel.RemoteDesktopManager.Properties.MsgResources.CyberArkAimTheCertificateIsRequired);
                        return false;
                    }
                }
            }

            // Safe, folder and object are required in every mode, even with my-account settings
            // on.
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.CyberArkAimSafeName))
            {
                MessageBox.Show(Daldevel.RemoteDesktopManager.Properties.MsgResources.CyberArkAimTheSafeIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionModel.Credentials.CyberArkAimFolder))
            {
                MessageBox.Show(Daldevel.RemoteDesktopManager.Properties.MsgResources.CyberArkAimTheFolderIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionModel.Credentials.CyberArkAimObject))
            {
                MessageBox.Show(Daldevel.RemoteDesktopManager.Properties.MsgResources.CyberArkAimTheObjectIsRequired);
                return false;
            }

            return true;
        }

        #region IBOutlet

        [Outlet]
        Client.Controls.RDMPasswordView pvPasswordView { get; set; }

        #endregion

        #region IBAction

        [Action("SelectCertificate:")]
        private void SelectCertificate(NSObject sender)
        {
            // The picked thumbprint is written to the model inside Managers.ThreadManager.Invoke
            // rather than directly in the selection callback.
            Managers.KeychainManager.SelectCertificate(this.View.Window, Daldevel.RemoteDesktopManager.Properties.UIResources.FrmSelectCertificate_WizardTitle, (thumbprint) =>
            {
                Managers.ThreadManager.Invoke(() =>
                {
                    ConnectionModel.Credentials.CyberArkAimCertificateThumbprint = thumbprint;
                });
            });
        }

        [Action("ShowHelp:")]
        private void ShowHelp(NSObject sender)
        {
            // Opens the help page through Process.Start, passing a title as the second argument.
            System.Diagnostics.Process.Start("https://help.remotedesktopmanager.com/cyberark_aim_credential_repository.htm", "CyberArk Application Identity Manager Credential Repository");
        }

        #endregion

        #region Base

        void ClearOutlets()
        {
            // The null check and reset to null make a repeated call harmless.
            if (pvPasswordView != null)
            {
                pvPasswordView.Dispose();
                pvPasswordView = null;
            }
        }

        #endregion
    }
}
