/*
 * Drives a dialog that sets up email two-factor authentication: the user asks for a code by email,
 * types it back, and the dialog checks it before saving. The send action makes a new secret,
 * derives a code from it using the server's email interval, and keeps the secret for later
 * checking. On OK, the typed code is checked against that secret with the same interval, unless
 * the "configure later" switch is shown and checked. The OK button's enabled state is bound to
 * canSave and the switch to canConfigureLater, and the bound setters call UpdateControls so
 * canSave and the label follow each edit.
 */
namespace Daldevel.RemoteDesktopManager
{
    using AppKit;
    using Business;
    using Business.DataSources;
    using Client;
    using TwoFactorAuthenticationType = Daldevel.Hub.Interoperability.Common.TwoFactorAuthenticationType;
    using Core.Graphics;
    using Foundation;
    using Managers;
    using Properties;
    using System;
    using System.Collections.Generic;

    [Register("EmailAuthenticatorConfigurationViewController")]
    public class EmailAuthenticatorConfigurationViewController : BaseViewController
    {
        public EmailAuthenticatorConfigurationViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EmailAuthenticatorConfigurationViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Chains to the flag constructor first, so the switch visibility and label mode are set
        /// before the account and manager are stored.
        /// </summary>
        public EmailAuthenticatorConfigurationViewController(string accountName, ISecurityManager manager, Guid userID, bool canConfigureLater = false) : this(canConfigureLater)
        {
            AccountName = accountName;
            Manager = manager;
            _userID = userID;
        }

        /// <summary>
        /// The same flag both shows the configure-later switch and makes UpdateControls use the
        /// generic label rather than the "sent to account" one.
        /// </summary>
        public EmailAuthenticatorConfigurationViewController(bool canConfigureLater) : base("EmailAuthenticatorConfigurationViewController", NSBundle.MainBundle)
        {
            // The switch is created by a field initializer, so it already exists when this body
            // runs and before AwakeFromNib binds it.
            _buttonCanConfigureLater.Hidden = !canConfigureLater;
            _displayResentEmailTwoFactor = canConfigureLater;
        }

        [Export("account")]
        public string AccountName
        {
            get { return _accountName; }
            set
            {
                WillChangeValue("account");
                _accountName = value;
                DidChangeValue("account");
            }
        }

        /// <summary>
        /// The switch is handed to the dialog host as an extra control instead of coming from the
        /// nib.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { _buttonCanConfigureLater };

        [Export("canConfigureLater")]
        public bool CanConfigureLater
        {
            get { return _canConfigureLater; }
            // AwakeFromNib binds the switch's value to this key, so toggling it writes here
            // through key-value coding. UpdateControls runs before DidChangeValue, so canSave is
            // already current when observers are told.
            private set
            {
                WillChangeValue("canConfigureLater");
                _canConfigureLater = value;
                UpdateControls();
                DidChangeValue("canConfigureLater");
            }
        }

        /// <summary>
        /// Replaced on each click of the send button; OnBeforeOKClick checks the typed code against
        /// whatever value it holds then.
        /// </summary>
        public string Secret
        {
            get { return _secret; }
            set { _secret = value; }
        }

        /// <summary>
        /// Written through key-value coding under validationCode. Each change recomputes canSave,
        /// so OK turns on as soon as the text is non-empty.
        /// </summary>
        [Export("validationCode")]
        public string ValidationCode
        {
            get { return _validationCode; }
            private set
            {
                WillChangeValue("validationCode");
                _validationCode = value;
                UpdateControls();
                DidChangeValue("validationCode");
            }
        }

        public new EmailAuthenticatorConfigurationView View => (EmailAuthenticatorConfigurationView)base.View;

        /// <summary>
        /// The dialog's OK button has its enabled state bound to this key in AwakeFromNib.
        /// </summary>
        [Export("canSave")]
        bool CanSave
        {
            get { return _canSave; }
            set
            {
                WillChangeValue("canSave");
                _canSave = value;
                DidChangeValue("canSave");
            }
        }

        [Export("emailTwoFactorSend")]
        string LabelSendEmailTwoFactor
        {
            get { return _labelSendEmailTwoFactor; }
            set
            {
                WillChangeValue("emailTwoFactorSend");
                _labelSendEmailTwoFactor = value;
                DidChangeValue("emailTwoFactorSend");
            }
        }
        private ISecurityManager Manager
        {
            get { return _securityManager; }
            set
            {
                _securityManager = value;
            }
        }

        [Outlet]
        HeaderView headerView { get; set; }

        /// <summary>
        /// Sets the header and OK title, then wires the bindings. UpdateControls runs last so
        /// canSave and the label reflect the state set by the constructor.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = Properties.UIResources.FrmEmailAuthenticatorConfiguration_WizardTitle;
            headerView.Image = ImageResources.RibbonMailLarge;
            DialogHost.OKButton.Title = UIResources.butSave;
            DialogHost.OKButton.Bind(new NSString("enabled"), this, "canSave", ObjectHelper.NSDictionaryEmpty);

            _buttonCanConfigureLater.SetButtonType(NSButtonType.Switch);
            _buttonCanConfigureLater.Title = Properties.UIResources.lblConfigureLaterByUser;
            _buttonCanConfigureLater.Bind(new NSString("value"), this, "canConfigureLater", ObjectHelper.NSDictionaryEmpty);
            UpdateControls();
        }

        /// <summary>
        /// Checks run in order: the base check, then the configure-later shortcut, then code
        /// validation. A failed validation shows a message and keeps the dialog open.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // The shortcut applies only when the switch is visible, that is, when the dialog was
            // built with canConfigureLater set.
            if (!_buttonCanConfigureLater.Hidden)
            { 
                if (CanConfigureLater)
                {
                    return true;
                }
            }
           
            // Uses the same interval that produced the emailed code, so a code generated at send
            // time is judged on the same schedule.
            if (GoogleAuthenticatorManager.IsValid(Secret, ValidationCode, GetServerEmailIntervalConfiguration()))
            {
                return true;
            }

            AppDelegate.ShowMessage(MsgResources.UnableToValidateYourEmailAuthenticator);
            return false;
        }

        /// <summary>
        /// UpdateControls runs before the account is replaced, so it sees the account given to the
        /// constructor.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            UpdateControls();

            // An account known to the descriptor overrides the one passed to the constructor. An
            // empty or null value leaves it unchanged.
            if (!string.IsNullOrEmpty(EmailTwoFactorDescriptor.Account))
            {
                AccountName = EmailTwoFactorDescriptor.Account;
            }

        }

        /// <summary>
        /// Only a server data source supplies an interval, read from its client. Any other source
        /// returns 0, which is passed unchanged to both code generation and validation.
        /// </summary>
        private int GetServerEmailIntervalConfiguration()
        {
            if (ConnectionManager.DataSource.DataSourceType == DataSourceType.RemoteDesktopManagerServer)
            {
                var source = (RDMSConnectionDataSource)ConnectionManager.DataSource;
                return source.Client.GetTwoFactorEmailInterval();
            }

            return 0;
        }

        private void UpdateControls()
        {
            // Example: with configure-later off and ValidationCode "" or null, canSave is false;
            // typing "123456" makes it true, and with configure-later on it is always true.
            CanSave = CanConfigureLater ? true : !string.IsNullOrEmpty(ValidationCode);

            if (_displayResentEmailTwoFactor)
            {
                LabelSendEmailTwoFactor = MsgResources.EmailTwoFactorConfiguration;
            }
            else
            {
                // The formatted text uses AccountName as it is when this method runs. The
                // AccountName setter does not call it.
                LabelSendEmailTwoFactor = string.Format(UIResources.lblEmailTwoFactorSent, AccountName);
            }           
        }

        /// <summary>
        /// Every click makes a fresh secret and overwrites Secret, so a code from an earlier email
        /// is then checked against the newer secret.
        /// </summary>
        [Action("butSendEmailValidationCodeClick:")]
        private void ButSendValidationEmailClick(NSObject sender)
        {
            var info = new TwoFactorInfo();
            info.AccountName = AccountName;
            info.AuthenticationType = TwoFactorAuthenticationType.Email;
            info.Key = GoogleAuthenticatorManager.GenerateSecret();
            // The code is derived from the new key with the server interval, the same inputs that
            // IsValid later receives.
            info.ValidationCode = GoogleAuthenticatorManager.GetPassword(info.Key, GetServerEmailIntervalConfiguration());
            Secret = info.Key;
            EmailTwoFactorDescriptor.SendConfigurationTwoFactorEmail(info, _userID, Manager);
            AppDelegate.ShowMessage(MsgResources.EmailSent);
        }

        /// <summary>
        /// Disposes the header outlet and clears the reference so later calls find it null.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }

        private readonly Guid _userID;
        /// <summary>
        /// Fixed at construction from canConfigureLater; it chooses the label text in
        /// UpdateControls.
        /// </summary>
        private readonly bool _displayResentEmailTwoFactor;
        private string _accountName;
        private bool _canConfigureLater;
        private bool _canSave;
        private string _labelSendEmailTwoFactor;
        private string _validationCode;
        private string _secret;
        private ISecurityManager _securityManager;
        /// <summary>
        /// Created in code, not loaded from the nib, which is why it is added through
        /// AdditionalDialogControls.
        /// </summary>
        private readonly NSButton _buttonCanConfigureLater = new NSButton();
    }
}
