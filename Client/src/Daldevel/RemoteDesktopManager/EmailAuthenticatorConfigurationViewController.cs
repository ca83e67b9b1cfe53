/*
 * Drives the dialog that sets up email two-factor authentication for one account. Pressing send
 * generates a new secret, emails a code derived from that secret and the server's email interval,
 * and keeps the secret. On OK, the typed code must validate against that secret, unless the
 * configure-later box is visible and checked. Key-value-observed properties feed the bindings: the
 * OK button's enabled state follows canSave and the checkbox follows canConfigureLater. Setting
 * either the code or the checkbox recomputes canSave and the descriptive email label.
 */
using System;
using System.Collections.Generic;
using Foundation;
using AppKit;
using Client;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Newtonsoft.Json;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmailAuthenticatorConfigurationViewController")]
    public class EmailAuthenticatorConfigurationViewController : BaseViewController
    {
        /// <summary>
        /// Configure-later checkbox, handed to the dialog host through AdditionalDialogControls
        /// rather than placed in the nib. It is visible only when the controller was built with
        /// canConfigureLater true.
        /// </summary>
        private readonly NSButton m_ClickButton = new NSButton();
        private readonly Guid m_UserID;
        /// <summary>
        /// Set from the same canConfigureLater argument as the checkbox visibility. It picks which
        /// text UpdateCanSave puts in the email label.
        /// </summary>
        private readonly bool m_IsConfiguratingOnServer;
        private string m_Account;
        private bool m_CanConfigureLater;
        private bool m_CanSave;
        private string m_ValidationCode;
        private string m_Secret;
        private string m_TwoFactorEmail;
        private ISecurityManager m_Manager;
        private HeaderView m_HeaderView;

        public EmailAuthenticatorConfigurationViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public EmailAuthenticatorConfigurationViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Chains to the nib-loading constructor first, so the checkbox state is set before the
        /// account, manager and user are stored. The handle and coder constructors leave m_UserID
        /// at Guid.Empty.
        /// </summary>
        public EmailAuthenticatorConfigurationViewController(string accountName, ISecurityManager manager, Guid userID, bool canConfigureLater = false) : this(canConfigureLater)
        {
            AccountName = accountName;
            Manager = manager;
            m_UserID = userID;
        }

        public EmailAuthenticatorConfigurationViewController(bool canConfigureLater) : base("EmailAuthenticatorConfigurationView", NSBundle.MainBundle)
        {
            m_ClickButton.Hidden = !canConfigureLater;
            this.m_IsConfiguratingOnServer = canConfigureLater;
        }

        [Export("account")]
        public string AccountName
        {
            get { return m_Account; }
            set
            {
                this.WillChangeValue(nameof(AccountName));
                m_Account = value;
                this.DidChangeValue(nameof(AccountName));
            }
        }

        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { m_ClickButton };

        [Export("canConfigureLater")]
        public bool CanConfigureLater
        {
            get { return m_CanConfigureLater; }
            private set
            {
                this.WillChangeValue(nameof(CanConfigureLater));
                this.m_CanConfigureLater = value;
                // Recomputed inside the change notification pair, so checking the box enables OK
                // at once, even with no code typed.
                UpdateCanSave();
                this.DidChangeValue(nameof(CanConfigureLater));
            }
        }

        /// <summary>
        /// Stays null until the send button is pressed. Each press replaces it, so a code from an
        /// earlier email no longer matches at OK.
        /// </summary>
        public string Secret
        {
            get => m_Secret;
            set
            {
                m_Secret = value;
            }
        }

        [Export("validationCode")]
        public string ValidationCode
        {
            get { return m_ValidationCode; }
            private set
            {
                this.WillChangeValue(nameof(ValidationCode));
                m_ValidationCode = value;
                UpdateCanSave();
                this.DidChangeValue(nameof(ValidationCode));
            }
        }

        public new EmailAuthenticatorConfigurationView View => (EmailAuthenticatorConfigurationView)base.View;

        [Export("canSave")]
        private bool CanSave
        {
            get => this.m_CanSave;
            set
            {
                // The literal key matches the exported name that the OK button binding in
                // AwakeFromNib observes.
                this.WillChangeValue("canSave");
                this.m_CanSave = value;
                this.DidChangeValue("canSave");
            }
        }

        [Export("emailTwoFactorSend")]
        private string TwoFactorEmail
        {
            get => this.m_TwoFactorEmail;
            set
            {
                this.WillChangeValue(nameof(TwoFactorEmail));
                this.m_TwoFactorEmail = value;
                this.DidChangeValue(nameof(TwoFactorEmail));
            }
        }

        private ISecurityManager Manager
        {
            get => m_Manager;
            set => m_Manager = value;
        }

        [Outlet]
        private HeaderView headerView
        {
            get => m_HeaderView;
            set => m_HeaderView = value;
        }

        [Action("butSendEmailValidationCodeClick:")]
        private void SendEmailValidationCodeButtonClick(NSObject sender)
        {
            var twoFactorInfo = new TwoFactorInfo();
            twoFactorInfo.AccountName = this.AccountName;
            twoFactorInfo.AuthenticationType = TwoFactorAuthenticationType.Email;
            // A fresh secret is made per click. The emailed code is computed from it and the
            // interval, and OnBeforeOKClick checks the typed code with that same interval.
            twoFactorInfo.Key = GoogleAuthenticatorManager.GenerateSecret();
            twoFactorInfo.ValidationCode = GoogleAuthenticatorManager.GetPassword(twoFactorInfo.Key, GetTwoFactorEmailInterval());

            Secret = twoFactorInfo.Key;

            EmailTwoFactorDescriptor.SendConfigurationTwoFactorEmail(twoFactorInfo, m_UserID, Manager);
            UIManager.ShowMessage(MsgResources.EmailSent);
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            headerView.Title = UIResources.FrmEmailAuthenticatorConfiguration_WizardTitle;
            headerView.Image = ImageResources.RibbonMailLarge;
            DialogHost.OKButton.Title = UIResources.butSave;
            // Ties the OK button's enabled state to canSave, so it toggles as the code or the
            // checkbox changes.
            DialogHost.OKButton.Bind("enabled".ToNSString(), this, "canSave", ObjectHelper.NSDictionaryEmpty);
            m_ClickButton.SetButtonType(NSButtonType.Switch);
            m_ClickButton.Title = UIResources.lblConfigureLaterByUser;
            m_ClickButton.Bind("value".ToNSString(), this, "canConfigureLater", ObjectHelper.NSDictionaryEmpty);
            // Sets the initial OK state and label text now that the bindings exist.
            UpdateCanSave();
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick()) return false;

            // A checked box bypasses code validation only while the box is shown, that is, when
            // the controller was created with canConfigureLater.
            if (!m_ClickButton.Hidden)
            {
                if (CanConfigureLater)
                {
                    return true;
                }
            }

            if (GoogleAuthenticatorManager.IsValid(Secret, ValidationCode, GetTwoFactorEmailInterval()))
            {
                return true;
            }

            UIManager.ShowMessage(MsgResources.UnableToValidateYourEmailAuthenticator);
            return false;
        }

        protected override void Initialize()
        {
            base.Initialize();
            UpdateCanSave();

            // A non-empty account stored on the descriptor replaces the one passed to the
            // constructor.
            if (!string.IsNullOrEmpty(EmailTwoFactorDescriptor.Account))
            {
                AccountName = EmailTwoFactorDescriptor.Account;
            }
        }

        private int GetTwoFactorEmailInterval()
        {
            // Non-server data sources use interval 0. A server data source asks its client for the
            // configured value.
            if (ConnectionManager.DataSource.DataSourceType != DataSourceType.Server)
            {
                return 0;
            }

            return  ((RDMSConnectionDataSource)ConnectionManager.DataSource).Client.GetTwoFactorEmailInterval();
        }

        private void UpdateCanSave()
        {
            // For example, with the box unchecked and the code empty this gives false, while the
            // box unchecked and code "123456" gives true. Any typed text counts, because real
            // validation happens only at OK.
            CanSave = CanConfigureLater || !string.IsNullOrEmpty(ValidationCode);

            if (m_IsConfiguratingOnServer)
            {
                TwoFactorEmail = MsgResources.EmailTwoFactorConfiguration;
            }
            else
            {
                TwoFactorEmail = string.Format(UIResources.lblEmailTwoFactorSent, AccountName);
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
    }
}
