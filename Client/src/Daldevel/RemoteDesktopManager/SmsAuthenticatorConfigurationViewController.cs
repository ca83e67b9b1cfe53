/*
 * Runs the SMS two-factor setup step. It loads its nib, shows the account number, sends a
 * validation code by SMS on request, and accepts OK only when ValidationCode checks out or the
 * optional configure-later checkbox is ticked. State shared with the rest of the flow lives on
 * SmsTwoFactorDescriptor, which supplies the key, stored phone and user info and receives the
 * final account name. Exported properties raise key-value change notices, so nib controls and the
 * OK button (bound to canSave in AwakeFromNib) stay in step as the code or checkbox changes. The
 * connection data source must be an RDMSConnectionDataSource, because the code interval is read
 * from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SmsAuthenticatorConfigurationViewController")]
    public class SmsAuthenticatorConfigurationViewController : BaseViewController
    {
        /// <summary>
        /// Created in code rather than in the nib and handed to the dialog through
        /// AdditionalDialogControls; its Hidden state decides whether OnBeforeOKClick honours
        /// configure-later.
        /// </summary>
        private readonly AppKit.NSButton configureLater = new AppKit.NSButton();
        private readonly bool isTwilioActivated;
        private Guid userId;


        #region Constructors

        public SmsAuthenticatorConfigurationViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SmsAuthenticatorConfigurationViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Chains to the nib-loading constructor first, then fills in account, manager and user id;
        /// canConfigureLater only sets the checkbox's visibility and does not set CanConfigureLater
        /// itself.
        /// </summary>
        public SmsAuthenticatorConfigurationViewController(string accountName, Guid userID, bool canConfigureLater = false, bool isTwilioActivated = false, ISecurityManager manager = null)
            : this(canConfigureLater, isTwilioActivated)
        {
            this.account = accountName;
            this.isTwilioActivated = isTwilioActivated;
            this.Manager = manager;
            this.userId = userID;
        }

        public SmsAuthenticatorConfigurationViewController(bool canConfigureLater, bool isTwilioActivated)
            : base(Strings.DialogView.SmsAuthenticatorConfigurationNibName, NSBundle.MainBundle)
        {
            // Hidden unless canConfigureLater is true; OnBeforeOKClick ignores the checkbox value
            // while it is hidden.
            this.configureLater.Hidden = canConfigureLater == false;
            this.isTwilioActivated = isTwilioActivated;
        }

        #endregion Constructors


        #region Outlets

        [Outlet] private HeaderView hvHeaderView { get; set; }

        [Outlet] private AppKit.NSTextField txtAccount { get; set; }

        #endregion Outlets

        #region Actions

        /// <summary>
        /// Fills in the account name and a fresh code derived from the descriptor's key and the
        /// server interval, then sends the SMS with this user's id and manager.
        /// </summary>
        [Action("butSendSmsValidationCodeClick:")]
        void butSendSmsValidationCodeClick(NSObject sender)
        {
            SmsTwoFactorDescriptor.TwoFactorUserinfo.AccountName = getAccount();
            SmsTwoFactorDescriptor.TwoFactorUserinfo.ValidationCode =
                GoogleAuthenticatorManager.GetPassword(SmsTwoFactorDescriptor.TwoFactorUserinfo.Key, getSmsValidationCodeInterval());

            var msg = SmsTwoFactorDescriptor.SendConfigurationTwoFactorSms(SmsTwoFactorDescriptor.TwoFactorUserinfo, userId, this.Manager);

            // A null Sid with a REST exception is reported and stops here. A null Sid without one
            // falls through to the ErrorMessage check, and if that is empty too, the success
            // message is shown.
            if (msg.Sid == null)
            {
                if (msg.RestException != null)
                {
                    Kernel.UIService.ShowErrorMessage(Strings.Settings.TwilioError + msg.RestException.Message);
                    return;
                }
            }

            if (!string.IsNullOrEmpty(msg.ErrorMessage))
            {
                Kernel.UIService.ShowErrorMessage(Strings.Settings.TwilioError + msg.ErrorMessage);
                return;
            }

            Kernel.UIService.ShowMessage(Properties.MsgResources.SmsSent);
        }

        #endregion Actions

        #region Fields

        private string _account;
        private bool _canConfigureLater;
        private bool _canSave;
        private string _carrier;
        private string _validationCode;

        #endregion Fields

        #region Properties
        /// <summary>
        /// Each read calls InitializeCarrierList again and returns a new array, so AwakeFromNib's
        /// two reads produce two separate arrays.
        /// </summary>
        [Export("carriers")]
        private string[] _carriers
        {
            get
            {
                SmsManager.InitializeCarrierList();
                return SmsManager.CarrierList.ToArray();
            }
        }

        [Export("isTwilioActivated")]
        private bool IsTwilioActivated
        {
            get
            {
                return this.isTwilioActivated;
            }
        }

        [Export("canConfigureLater")]
        public bool CanConfigureLater
        {
            get
            {
                return this._canConfigureLater;
            }

            // Reached through the checkbox's value binding. Example: with no validation code,
            // ticking the box makes canSave true and unticking it makes canSave false again.
            private set
            {
                this.WillChangeValue("canConfigureLater");
                this._canConfigureLater = value;
                // canSave is recomputed inside the Will/DidChange pair, so the OK button's enabled
                // binding updates as part of the same change.
                this.canSave = this._canConfigureLater || !string.IsNullOrEmpty(this.ValidationCode);
                this.DidChangeValue("canConfigureLater");
            }
        }

        /// <summary>
        /// OnBeforeOKClick checks ValidationCode against this value, which is separate from the
        /// descriptor's Key used to generate the code that is sent.
        /// </summary>
        public string Secret { get; set; }

        [Export("validationCode")]
        public string ValidationCode
        {
            get
            {
                return this._validationCode;
            }

            private set
            {
                this.WillChangeValue("validationCode");
                this._validationCode = value;
                // Same rule as CanConfigureLater. Example: with the checkbox off, setting a
                // non-empty code makes canSave true, and setting it back to empty makes it false.
                this.canSave = this.CanConfigureLater || !string.IsNullOrEmpty(this.ValidationCode);
                this.DidChangeValue("validationCode");
            }
        }

        public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[] { this.configureLater };

        /// <summary>
        /// Hides base.View with a cast, which throws if the root view is not a
        /// SmsAuthenticatorConfigurationView.
        /// </summary>
        public SmsAuthenticatorConfigurationView View { get { return (SmsAuthenticatorConfigurationView)base.View; } }

        [Export("account")]
        private string account
        {
            get => _account;
            // Wraps the assignment in change notices so bound controls redisplay; it is set by the
            // constructor and from the stored cell phone.
            set { WillChangeValue("account"); _account = value; DidChangeValue("account"); }
        }
        [Export("carrier")]
        private string carrier
        {
            get => _carrier;
            set { WillChangeValue("carrier"); _carrier = value; DidChangeValue("carrier"); }
        }

        [Export("canSave")]
        private bool canSave
        {
            get => _canSave;
            set { WillChangeValue("canSave"); _canSave = value; DidChangeValue("canSave"); }
        }

        /// <summary>
        /// Passed through to SendConfigurationTwoFactorSms; it is null when the constructor's
        /// default argument is used.
        /// </summary>
        private Managers.ISecurityManager Manager { get; set; }

        #endregion Properties

        #region Constructors & Initialization

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            this.hvHeaderView.Image = ImageResources.RibbonSmsLarge;
            this.hvHeaderView.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.FrmSmsAuthenticatorConfiguration_WizardTitle;
            // Without a dialog host there is no OK button to relabel or bind, and canSave then has
            // no visible effect.
            if (this.DialogHost != null)
            {
                this.DialogHost.OKButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butSave;
                this.DialogHost.OKButton.Bind("enabled".ToNSString(), this, "canSave", ObjectHelper.NSDictionaryEmpty);
            }
            configureLater.SetButtonType(NSButtonType.Switch);
            configureLater.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.lblConfigureLaterByUser;
            // Binding the value sends each click through the CanConfigureLater setter, which also
            // refreshes canSave.
            this.configureLater.Bind("value".ToNSString(), this, "canConfigureLater", ObjectHelper.NSDictionaryEmpty);

            if (!ArrayUtils.IsNullOrEmpty(this._carriers))
            {
                // Defaults to the first carrier; with a null or empty list, carrier stays null and
                // getAccount appends nothing.
                this.carrier = this._carriers[0];
            }

            // A stored cell phone overrides any account passed to the constructor.
            if (!string.IsNullOrEmpty(SmsTwoFactorDescriptor.CellPhone))
            {
                this.account = SmsTwoFactorDescriptor.CellPhone;
            }

            // If the account is still empty after both sources, this warns and marks the field
            // red, but the dialog still loads.
            if (string.IsNullOrEmpty(account))
            {
                Kernel.UIService.ShowWarningMessage(Properties.MsgResources.Sms2FAMobileNotSet);
                txtAccount.BackgroundColor = NSColor.Red;
            }
        }

        #endregion Constructors & Initialization

        #region Methods

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Configure-later only counts while the checkbox is visible; with the checkbox hidden,
            // control falls through to code validation.
            if (this.configureLater.Hidden == false)
            {
                if (this.CanConfigureLater)
                {
                    return true;
                }
            }

            // Uses the same interval as the send action when checking the code.
            if (GoogleAuthenticatorManager.IsValid(this.Secret, this.ValidationCode, getSmsValidationCodeInterval()))
            {
                // The account name is written only after a successful check; the configure-later
                // path returns without writing it.
                SmsTwoFactorDescriptor.TwoFactorUserinfo.AccountName = getAccount();
                return true;
            }
            Kernel.UIService.ShowMessage(Properties.MsgResources.UnableToValidateYourEmailAuthenticator);
            return false;
        }

        private string getAccount()
        {
            // Example: with Twilio off, account A and carrier C, the permitted symbol is stripped
            // from A and C is appended, giving AC. With Twilio on, only the stripped number is
            // returned. A null account starts from an empty string.
            var acc = (this.account ?? string.Empty).Replace(Strings.Authenticator.SmsPermittedSymbol, string.Empty);
            if (!this.isTwilioActivated)
            {
                acc += this.carrier;
            }

            return acc;
        }

        private int getSmsValidationCodeInterval()
        {
            // The cast throws InvalidCastException when the current data source is any other type.
            return ((Business.DataSources.RDMSConnectionDataSource)Managers.ConnectionManager.DataSource).Client.GetTwoFactorEmailInterval();
        }

        #endregion Methods
    }
}
