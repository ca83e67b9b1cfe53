/*
 * Prompts for a two-factor code when connecting: it takes a TwoFactorInfo, derives
 * key-value-observed flags from its authentication type for nib bindings, and collects the
 * validation code. Initialize runs in the TwoFactorInfo constructor before the nib loads, and
 * AwakeFromNib then passes the stored info to the first-attempt handler, which sends an email code
 * only for an RDMS data source, an email type and a non-empty account name. A Go Offline button is
 * added to the dialog; pressing it sets GoOffline and closes the dialog with DialogResult.None. OK
 * is refused when IsTwoFactor is set and no code was entered, unless the type is Duo.
 */
using System;
using System.Collections.Generic;

using AppKit;
using ApplicationKit.macOS;
using Foundation;

using Client;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using TwoFactorAuthenticationType = Daldevel.Hub.Interoperability.Common.TwoFactorAuthenticationType;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RDMS2FAViewController")]
    public class RDMS2FAViewController : BasePasswordViewController
    {
        /// <summary>
        /// Created in code rather than in the nib, handed to the host through
        /// AdditionalDialogControls and configured in AwakeFromNib.
        /// </summary>
        private readonly NSButton _butGoOffline = new NSButton();

        private string _emailTwoFactorSent;
        private bool _isDuo;

        private bool _isEmailAuthenticationType;
        private bool _isTwoFactor;

        /// <summary>
        /// Defaults to true; the TwoFactorInfo constructor overwrites it with the caller's value.
        /// </summary>
        private readonly bool _firstAttempt = true;
        private TwoFactorInfo _twoFactorInfo;
        private string _twoFactorType;
        private string _validationCode;

        private bool _goOffline;

        /// <summary>
        /// A new array is built on each read, but it holds the same button instance every time.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { _butGoOffline };

        /// <summary>
        /// Stays false unless the TwoFactorInfo constructor or the ShowGoOffline setter turns it
        /// on.
        /// </summary>
        private bool _showGoOffline = false;

        public RDMS2FAViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RDMS2FAViewController(NSCoder coder) : base(coder)
        {
        }

        public RDMS2FAViewController(TwoFactorInfo twoFactorInfo, bool firstAttempt) : base("RDMS2FAViewController")
        {
            _firstAttempt = firstAttempt;

            // Go Offline is offered by default for this constructor; ShowGoOffline can still
            // change it before AwakeFromNib reads it.
            _showGoOffline = true;

            // Runs before the nib loads, so the bound properties already hold their values when
            // the view awakes.
            Initialize(twoFactorInfo);
        }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        /// <summary>
        /// Each exported setter wraps its assignment in WillChangeValue and DidChangeValue so nib
        /// bindings refresh.
        /// </summary>
        [Export("emailTwoFactorSent")]
        public string EmailTwoFactorSent
        {
            get => _emailTwoFactorSent;

            set
            {
                WillChangeValue("emailTwoFactorSent");

                _emailTwoFactorSent = value;

                DidChangeValue("emailTwoFactorSent");
            }
        }

        /// <summary>
        /// Set only by the Go Offline button, and reset in AwakeFromNib; the caller checks it to
        /// tell that exit apart from OK or Cancel.
        /// </summary>
        public bool GoOffline
        {
            get => _goOffline;
            private set => _goOffline = value;
        }
        
        [Export("isDuo")]
        public bool IsDuo
        {
            get => _isDuo;

            set
            {
                WillChangeValue("isDuo");

                _isDuo = value;

                DidChangeValue("isDuo");
            }
        }

        [Export("isEmailAuthenticationType")]
        public bool IsEmailAuthenticationType
        {
            get => _isEmailAuthenticationType;

            set
            {
                WillChangeValue("isEmailAuthenticationType");

                _isEmailAuthenticationType = value;

                DidChangeValue("isEmailAuthenticationType");
            }
        }

        /// <summary>
        /// OnBeforeOKClick checks the validation code only while this flag is true.
        /// </summary>
        [Export("isTwoFactor")]
        public bool IsTwoFactor
        {
            get => _isTwoFactor;

            set
            {
                WillChangeValue("isTwoFactor");

                _isTwoFactor = value;

                DidChangeValue("isTwoFactor");
            }
        }

        public bool ShowGoOffline
        {
            get => _showGoOffline;
            set => _showGoOffline = value;
        }

        /// <summary>
        /// Private in C# but exported, so bindings can read it; it holds the enum member name, such
        /// as Email or Duo.
        /// </summary>
        [Export("twoFactorType")]
        private string TwoFactorType
        {
            get => _twoFactorType;

            set
            {
                WillChangeValue("twoFactorType");

                _twoFactorType = value;

                DidChangeValue("twoFactorType");
            }
        }

        [Export("validationCode")]
        public string ValidationCode
        {
            get => _validationCode;

            private set
            {
                WillChangeValue("validationCode");

                _validationCode = value;

                DidChangeValue("validationCode");
            }
        }

        public RDMS2FAView View
        {
            get
            {
                return (RDMS2FAView)base.View;
            }
        }

        [Action("butResendEmailValidationCodeClick:")]
        private void butResendEmailValidationCodeClick(NSObject sender)
        {
            // Any data source other than RDMSConnectionDataSource makes the resend do nothing.
            if (ConnectionManager.DataSource is RDMSConnectionDataSource dataSource)
                dataSource.SendValidationCode();
        }

        private void UnregisterControl()
        {
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.RibbonTwoFactorLarge;
            hvHeaderView.Title = UIResources.FrmRDMS2FA_WizardTitle;

            // Reset each time the view loads so an earlier Go Offline press is not reported again.
            GoOffline = false;

            _butGoOffline.BezelStyle = NSBezelStyle.Rounded;
            _butGoOffline.SetButtonType(NSButtonType.MomentaryPushIn);
            _butGoOffline.Bordered = true;
            _butGoOffline.Font = NSFont.SystemFontOfSize(13);
            _butGoOffline.Title = UIResources.butGoOffline;
            _butGoOffline.Activated += (s, e) =>
            {
                GoOffline = true;

                // DialogResult.None sets this exit apart from OK or Cancel; the caller reads
                // GoOffline to recognise it.
                DialogHost?.Close(System.Windows.Forms.DialogResult.None);
            };

            if (DialogHost != null)
            {
                // Relabels the host's OK button as Connect.
                DialogHost.OKButton.Title = UIResources.butConnect;
            }
            
            UpdateGoOfflineButton();
            
            if (_firstAttempt)
                HandlePossibleFirstAttempt(_twoFactorInfo);
        }

        public void Initialize(TwoFactorInfo twoFactorInfo)
        {
            _twoFactorInfo = twoFactorInfo;

            TwoFactorType = _twoFactorInfo.AuthenticationType.ToString();

            // The localized format gets the account name inserted, so the email notice names the
            // account the code was sent to.
            EmailTwoFactorSent = string.Format(UIResources.lblEmailTwoFactorSent, _twoFactorInfo.AccountName);
            IsEmailAuthenticationType = _twoFactorInfo.AuthenticationType == TwoFactorAuthenticationType.Email;
            IsDuo = _twoFactorInfo.AuthenticationType == TwoFactorAuthenticationType.Duo;
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (IsTwoFactor)
            {
                // Duo passes with an empty code; every other type needs a non-empty code, or a
                // validation message is shown and the dialog stays open.
                if (string.IsNullOrEmpty(ValidationCode) && _twoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.Duo)
                {
                    UIManager.ShowValidationMessage(MsgResources.TwofactorIsRequired);

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// If the auth type is email send the code
        /// </summary>
        private static void HandlePossibleFirstAttempt(TwoFactorInfo twoFactorInfo)
        {
            // Each early return leaves the code unsent: a non-RDMS data source, a missing account
            // name or a non-email type.
            if (ConnectionManager.DataSource.DataSourceType != DataSourceType.RDMS)
                return;

            if (string.IsNullOrEmpty(twoFactorInfo.AccountName))
                return;

            if (twoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.Email)
            {
                return;
            }

            ((RDMSConnectionDataSource)ConnectionManager.DataSource).SendValidationCode();
        }

        private void UpdateGoOfflineButton()
        {
            // Hidden when ShowGoOffline is false or OfflineManager reports offline mode
            // unavailable for the current data source.
            _butGoOffline.Hidden = !ShowGoOffline || !OfflineManager.OfflineModeAvailable(Kernel.DataSourceService.DataSource, true, null);
        }
    }
}
