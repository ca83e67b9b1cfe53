/*
 * Edits the current user's own CyberArk AIM defaults: application ID, certificate mode and
 * certificate thumbprint. AwakeFromNib copies these from Kernel.DataSourceService.UserSettings
 * into key-value observable properties that the nib binds to. OnBeforeOKClick writes them back and
 * saves the user settings. The certificate mode is kept as an enum in m_certificateMode. Bindings
 * reach it through "certificateMode", whose setter takes an EnumValueModel, and
 * "availableCertificateModes", which lists the choices.
 */
using System;

using Foundation;
using AppKit;

using System.Collections.Generic;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CyberArkAimMyAccountSettingsViewController")]
    public class CyberArkAimMyAccountSettingsViewController : BaseViewController
    {
        #region Variables declaration

        private string m_applicationId;

        private NSArray m_availableCertificateModes;

        /// <summary>
        /// Holds the mode that OnBeforeOKClick saves. It changes only through SetCertificateMode,
        /// which raises the "certificateMode" notifications.
        /// </summary>
        private CyberArkAimCertificateMode m_certificateMode;

        private string m_thumbprint;

        [Outlet]
        private Client.HeaderView hvHeaderView { get; set; }

        #endregion
        #region Constructors

        public CyberArkAimMyAccountSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CyberArkAimMyAccountSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public CyberArkAimMyAccountSettingsViewController() : base("CyberArkAimMyAccountSettingsView", NSBundle.MainBundle)
        {
        }
        #endregion

        #region Properties

        public new CyberArkAimMyAccountSettingsView View
        {
            get { return (CyberArkAimMyAccountSettingsView)base.View; }
        }

        [Export("applicationID")]
        private string ApplicationID
        {
            get { return m_applicationId; }
            set
            {
                // These notifications use the key "applicationID", which matches the export name,
                // so observers of that key are told about the change.
                WillChangeValue("applicationID");
                m_applicationId = value;
                DidChangeValue("applicationID");
            }
        }

        /// <summary>
        /// Built once and then cached. The list holds a single entry, Automatic, whose label is the
        /// mode name followed by a space and the unsupported label.
        /// </summary>
        [Export("availableCertificateModes")]
        private NSArray AvailableCertificateModes
        {
            get {
                if (m_availableCertificateModes == null)
                    m_availableCertificateModes = UIHelper.GetEnumValues(new Dictionary<CyberArkAimCertificateMode, string>{
                        { CyberArkAimCertificateMode.Automatic, BusinessResources.CyberArkAimCertificateMode_Automatic + " " + UIResources.lblUnsupported }
                    });
                return m_availableCertificateModes;
            }
        }

        [Export("certificateMode")]
        private EnumValueModel CertificateMode
        {
            // A null model, or one whose Value is not defined in CyberArkAimCertificateMode (for
            // example 99), falls back to Automatic.
            set
            {
                if (value == null || !System.Enum.IsDefined(typeof(CyberArkAimCertificateMode), value.Value))
                {
                    this.SetCertificateMode(CyberArkAimCertificateMode.Automatic);
                    return;
                }

                this.SetCertificateMode((CyberArkAimCertificateMode)value.Value);
            }
        }

        [Export("thumbprint")]
        private string Thumbprint
        {
            get { return m_thumbprint; }
            set
            {
                WillChangeValue("thumbprint");
                m_thumbprint = value;
                DidChangeValue("thumbprint");
            }
        }
        #endregion
        #region Base Overrides

        /// <summary>
        /// Mode is set through SetCertificateMode because the stored value is already an enum and
        /// needs no EnumValueModel.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.hvHeaderView.Image = ImageResources.CredentialCyberArkAimLarge;
            this.hvHeaderView.Title = UIResources.FrmCyberArkAimMyAccountSettings_WizardTitle;

            this.ApplicationID = Kernel.DataSourceService.UserSettings.CyberArkAimApplicationID;
            this.SetCertificateMode(Kernel.DataSourceService.UserSettings.CyberArkAimCertificateMode);
            this.Thumbprint = Kernel.DataSourceService.UserSettings.CyberArkAimCertificateThumbprint;
        }

        /// <summary>
        /// Stores the values without checking them, so empty strings are saved as they are. Nothing
        /// is saved if the base check fails.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            Kernel.DataSourceService.UserSettings.CyberArkAimApplicationID = this.ApplicationID;
            Kernel.DataSourceService.UserSettings.CyberArkAimCertificateMode = m_certificateMode;
            Kernel.DataSourceService.UserSettings.CyberArkAimCertificateThumbprint = this.Thumbprint;
            // All three fields are assigned before the single save call, so one save persists them
            // together.
            Kernel.DataSourceService.SaveUserSettings();

            return true;
        }
        #endregion
        #region Methods

        private void SetCertificateMode(CyberArkAimCertificateMode cyberArkAimCertificateMode)
        {
            this.WillChangeValue("certificateMode");
            m_certificateMode = cyberArkAimCertificateMode;
            this.DidChangeValue("certificateMode");
        }

        /// <summary>
        /// Compares the model's integer Value with the current mode cast to int.
        /// </summary>
        private bool IsCurrentCertificateMode(EnumValueModel model)
        {
            return model.Value == (int)m_certificateMode;
        }

        private void ReleaseDesignerOutlets()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }
        #endregion

        #region Actions

        [Action("SelectCertificate:")]
        private void SelectCertificate(NSObject sender)
        {
            // The chosen thumbprint goes through the Thumbprint setter, so its change
            // notifications update any bound field.
            KeychainManager.SelectCertificate(this.View.Window, UIResources.FrmSelectCertificate_WizardTitle, certificateThumbprint => ThreadManager.Invoke(() => this.Thumbprint = certificateThumbprint));
        }
        #endregion
    }
}
