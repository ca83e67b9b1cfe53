/*
 * Drives a dialog that completes Duo second-factor authentication for one chosen device, either by
 * a push, phone call or SMS started from buttons, or by a typed passcode checked when OK is
 * pressed. The TwoFactorUsageMode given to the constructor picks the path: in DuoSecurity mode
 * every request goes through the caller-supplied GetDuoAuthenticationChoice delegate and the
 * result lands in RDMSLoginInfo, otherwise DuoManager is called directly and success sets
 * IsAllowed. Button requests run on a BackgroundWorker whose DoWork handler fills shared fields
 * that the completion handler reads to decide whether to close the dialog and to restore the
 * buttons. Exported properties raise key-value change notifications around each assignment so
 * observers of those keys see new labels and enabled states.
 */
using System;
using System.ComponentModel;
using System.Threading;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DuoAuthenticationViewController")]
    public class DuoAuthenticationViewController : BaseViewController
    {
        #region Constructors

        public DuoAuthenticationViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DuoAuthenticationViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The worker is wired once here so the buttons can run it repeatedly, and
        /// WorkerSupportsCancellation is required for the CancelAsync call in the DialogWillClose
        /// hook, which would otherwise throw InvalidOperationException.
        /// </summary>
        public DuoAuthenticationViewController(DuoDevice selectedDevice, TwoFactorUsageMode twoFactorUsageMode) : base(nameof(DuoAuthenticationViewController), NSBundle.MainBundle)
        {
            _selectedDevice = selectedDevice;
            _workerDoAction.WorkerSupportsCancellation = true;
            _workerDoAction.DoWork += _backgroundWorkerDoWork;
            _workerDoAction.RunWorkerCompleted += _backgroundWorkerRunWorkerCompleted;
            _twoFactorUsageMode = twoFactorUsageMode;
        }

        #endregion

        #region Variables

        private HeaderView _headerView;
        private readonly BackgroundWorker _workerDoAction = new BackgroundWorker();

        /// <summary>
        /// Invoked only in DuoSecurity mode, with the capability, the device identifier, a passcode
        /// and an optional cancellation token; it must be assigned before any request in that mode.
        /// </summary>
        public Func<DuoCapability, string, string, CancellationToken?, RDMSLoginInfo> GetDuoAuthenticationChoice;
        private readonly DuoDevice _selectedDevice;

        private readonly TwoFactorUsageMode _twoFactorUsageMode;
        private string _accountName;
        /// <summary>
        /// Non-null only while a push or phone request is in flight in DuoSecurity mode;
        /// OnBeforeCancelClick cancels through it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private string _device;
        /// <summary>
        /// Last status polled for the current transaction; it is read by both the polling loop and
        /// the completion handler.
        /// </summary>
        private DuoAuthenticationStatusResponse _duoAuthenticationStatusResponse;
        private bool _duoPushEnabled;
        private string _duoPushText;
        private bool _isBusy;
        private string _passcode;
        private bool _phoneEnabled;
        private string _phoneText;
        private DuoCapability _duoCapability;
        private bool _sendSMSEnabled;
        private string _sendSMSText;
        private bool _isAllowed;
        private RDMSLoginInfo _rdmsLoginInfo;

        #endregion

        #region Properties

        [Export("account")]
        public string AccountName { get { return _accountName; } set { this.WillChangeValue("account"); _accountName = value; this.DidChangeValue("account"); } }

        [Export("device")]
        public string Device { get { return _device; } private set { this.WillChangeValue("device"); _device = value; this.DidChangeValue("device"); } }
        
        /// <summary>
        /// Set true only outside DuoSecurity mode, when a passcode check or a polled request comes
        /// back Allow.
        /// </summary>
        public bool IsAllowed { get { return _isAllowed; } set { _isAllowed = value; } }

        [Export("passcode")]
        public string Passcode { get { return _passcode; } private set { this.WillChangeValue("passcode"); _passcode = value; this.DidChangeValue("passcode"); } }

        /// <summary>
        /// Filled only in DuoSecurity mode, by the worker's delegate call or by OnBeforeOKClick;
        /// the completion handler uses it to decide whether to close.
        /// </summary>
        public RDMSLoginInfo RDMSLoginInfo { get { return _rdmsLoginInfo; } set { _rdmsLoginInfo = value; } }

        public new DuoAuthenticationView View => (DuoAuthenticationView)base.View;

        [Export("duoPushEnabled")]
        private bool duoPushEnabled { get { return _duoPushEnabled; } set { this.WillChangeValue("duoPushEnabled"); _duoPushEnabled = value; this.DidChangeValue("duoPushEnabled"); } }

        [Export("duoPushText")]
        private string duoPushText { get { return _duoPushText; } set { this.WillChangeValue("duoPushText"); _duoPushText = value; this.DidChangeValue("duoPushText"); } }

        [Export("phoneEnabled")]
        private bool phoneEnabled { get { return _phoneEnabled; } set { this.WillChangeValue("phoneEnabled"); _phoneEnabled = value; this.DidChangeValue("phoneEnabled"); } }

        [Export("phoneText")]
        private string phoneText { get { return _phoneText; } set { this.WillChangeValue("phoneText"); _phoneText = value; this.DidChangeValue("phoneText"); } }

        [Export("sendSMSEnabled")]
        private bool sendSMSEnabled { get { return _sendSMSEnabled; } set { this.WillChangeValue("sendSMSEnabled"); _sendSMSEnabled = value; this.DidChangeValue("sendSMSEnabled"); } }

        [Export("sendSMSText")]
        private string sendSMSText { get { return _sendSMSText; } set { this.WillChangeValue("sendSMSText"); _sendSMSText = value; this.DidChangeValue("sendSMSText"); } }

        #endregion

        #region Outlets

        [Outlet]
        private HeaderView headerView { get { return _headerView; } set { _headerView = value; } }

        /// <summary>
        /// Disposes the header outlet and clears the reference so a second call skips it.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }

        #endregion

        #region Actions

        [Action("butDuoPushClick:")]
        private void butDuoPushClick(NSObject sender)
        {
            if (_workerDoAction.IsBusy)
                return;
            duoPushText = UIResources.butSending;
            duoPushEnabled = false;
            _duoCapability = DuoCapability.Push;
            // Clearing the previous status lets polling start again: the loop only continues while
            // the status is null or Pending, so a stale Allow or Deny would skip polling and be
            // reread on completion.
            _duoAuthenticationStatusResponse = null;
            // RunWorkerAsync throws if the worker is still busy, so a click during a run is
            // ignored above.
            _workerDoAction.RunWorkerAsync();
        }

        [Action("butPhoneClick:")]
        private void butPhoneClick(NSObject sender)
        {
            if (_workerDoAction.IsBusy)
                return;
            phoneText = UIResources.butCalling;
            phoneEnabled = false;
            _duoCapability = DuoCapability.Phone;
            _duoAuthenticationStatusResponse = null;
            _workerDoAction.RunWorkerAsync();
        }

        [Action("butSendSMSClick:")]
        private void butSendSMSClick(NSObject sender)
        {
            if (_workerDoAction.IsBusy)
                return;
            // Unlike push and phone, the SMS label and enabled state are not restored on
            // completion, so after one use this button stays disabled showing the sent label.
            sendSMSText = UIResources.lblSent;
            sendSMSEnabled = false;
            _duoCapability = DuoCapability.Sms;
            _duoAuthenticationStatusResponse = null;
            _workerDoAction.RunWorkerAsync();
        }

        #endregion

        #region BaseViewController

        /// <summary>
        /// The close hook only stops the direct DuoManager polling path; the DuoSecurity branch of
        /// DoWork never checks CancellationPending.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            DialogHost.OKButton.Title = UIResources.butValidate;
            headerView.Title = UIResources.FrmDuoAuthentication_WizardTitle;
            headerView.Image = ImageResources.RibbonDuoSelectDeviceLarge;

            duoPushText = UIResources.butDuoPush;
            sendSMSText = UIResources.butSendSMS;
            phoneText = UIResources.butPhone;

            DialogHost.DialogWillClose += () =>
            {
                _workerDoAction.CancelAsync();
            };

            if (_selectedDevice == null)
            {
                Device = UIResources.lblNoSelectedDevice;
            }
            else
            {
                _loadDuoSelectedDevice(_selectedDevice);
            }
        }

        /// <summary>
        /// Returning false keeps the dialog open; the typed passcode is checked synchronously here,
        /// not through the worker.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (base.OnBeforeOKClick() == false)
            {
                return false;
            }

            if (string.IsNullOrEmpty(Passcode))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.ThePasscodeIsRequired);
                return false;
            }

            if (_twoFactorUsageMode == TwoFactorUsageMode.DuoSecurity)
            {
                // Passcode is cleared right after the call whatever the result, so a failed
                // attempt requires typing it again.
                RDMSLoginInfo = GetDuoAuthenticationChoice(DuoCapability.Passcode, string.Empty, Passcode, null);
                Passcode = null;

                if (RDMSLoginInfo.Result != ServerLoginResult.Success)
                {
                    bool _ = Kernel.UIService.ShowErrorMessage(MsgResources.UnableToValidateYourDuo);
                    return false;
                }
                return true;
            }
            

            // Direct path: Allow sets IsAllowed, Deny keeps the dialog open, and any other status
            // still returns true, closing with IsAllowed left false.
            var response = DuoManager.AuthenticationByPasscode(this.AccountName, Passcode, NetworkUtils.GetPublicIPAddress(), false);

            if (response.AuthenticationStatus == DuoAuthenticationStatus.Allow)
            {
                IsAllowed = true;
                return true;
            }

            if (response.AuthenticationStatus == DuoAuthenticationStatus.Deny)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.UnableToValidateYourDuo);
                return false;
            }

            return true;
        }

        protected override bool OnBeforeCancelClick()
        {
            if (!base.OnBeforeCancelClick())
            {
                return false;
            }

            // Only push or phone requests in DuoSecurity mode have a token source; otherwise this
            // does nothing and the worker is stopped through the DialogWillClose hook.
            _cancellationTokenSource?.Cancel();

            return true;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Each button is enabled only when its capability is in the device's list; for a device
        /// listing just Push and Sms, phoneEnabled stays false.
        /// </summary>
        private void _loadDuoSelectedDevice(DuoDevice device)
        {
            Device = device.DisplayName;
            duoPushEnabled = device.CapabilitiesType.Contains(DuoCapability.Push);
            phoneEnabled = device.CapabilitiesType.Contains(DuoCapability.Phone);
            sendSMSEnabled = device.CapabilitiesType.Contains(DuoCapability.Sms);
        }
        
        #endregion
        
        #region BackgroundWorker

        [Export("isBusy")]
        private bool isBusy { get { return _isBusy; } set { this.WillChangeValue("isBusy"); _isBusy = value; this.DidChangeValue("isBusy"); } }

        private void _backgroundWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // DoWork runs on a thread-pool thread; the busy flag is raised through
            // ThreadManager.Invoke here, while the completion handler clears it directly.
            ThreadManager.Invoke(() => isBusy = true, false);

            if (_twoFactorUsageMode == TwoFactorUsageMode.DuoSecurity)
            {
                // SMS gets no token source, so a Cancel click cannot interrupt it; push and phone
                // get one that OnBeforeCancelClick can cancel.
                _cancellationTokenSource = _duoCapability == DuoCapability.Push || _duoCapability == DuoCapability.Phone ? new CancellationTokenSource() : null;

                try
                {
                    RDMSLoginInfo = GetDuoAuthenticationChoice(_duoCapability, _selectedDevice.Device, string.Empty, _cancellationTokenSource?.Token);
                }
                catch (Exception ex)
                {
                    // Exceptions are swallowed here, so RunWorkerCompleted sees no Error and
                    // RDMSLoginInfo keeps the value it had before; TryGoOfflineException is the
                    // one kind not logged.
                    if (!ErrorManager.IsException<TryGoOfflineException>(ex))
                    {
                        LogManager.LogSilentError(ex);
                    }
                }
                finally
                {
                    // Reset so a later Cancel click does not touch a finished request's source.
                    _cancellationTokenSource = null;
                }

                return;
            }

            DuoAuthenticationResponse response = null;

            // Any capability other than these three leaves response null, so nothing is polled.
            switch (this._duoCapability)
            {
                case DuoCapability.Phone:
                    response = DuoManager.AuthenticationByPhone(this.AccountName, _selectedDevice.Device, NetworkUtils.GetPublicIPAddress(), true);
                    break;
                case DuoCapability.Push:
                    response = DuoManager.AuthenticationByPush(this.AccountName, _selectedDevice.Device, NetworkUtils.GetPublicIPAddress(), true);
                    break;
                case DuoCapability.Sms:
                    response = DuoManager.AuthenticationBySms(this.AccountName, _selectedDevice.Device, NetworkUtils.GetPublicIPAddress(), false);
                    break;
            }

            if (response != null)
            {
                // Polling needs a transaction id; with an empty TxID the run ends with the status
                // still null and the completion handler does not close.
                if (!string.IsNullOrEmpty(response.TxID))
                {
                    // Loops until a non-Pending status arrives or CancelAsync was requested;
                    // setting e.Cancel marks the run cancelled so completion skips the close
                    // logic.
                    while (_duoAuthenticationStatusResponse == null || (_duoAuthenticationStatusResponse.AuthenticationStatusResult == DuoAuthenticationStatus.Pending))
                    {
                        if (_workerDoAction.CancellationPending)
                        {
                            e.Cancel = true;
                            break;
                        }

                        this._duoAuthenticationStatusResponse = DuoManager.AuthenticationStatus(response.TxID);
                    }
                }
            }
        }

        /// <summary>
        /// Errors are logged and cancelled runs skip closing, but the push and phone buttons are
        /// restored after every run.
        /// </summary>
        private void _backgroundWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                LogManager.LogSilentError(e.Error);
            }
            else if (!e.Cancelled)
            {
                if (_twoFactorUsageMode == TwoFactorUsageMode.DuoSecurity)
                {
                    if (RDMSLoginInfo != null)
                    {
                        // A SelectTwoFactor result keeps the dialog open; every other result,
                        // including failures, closes it with OK.
                        if (RDMSLoginInfo.Result != ServerLoginResult.SelectTwoFactor)
                        {
                            DialogHost.Close(System.Windows.Forms.DialogResult.OK);
                        }
                    }
                }
                else if (_duoAuthenticationStatusResponse != null)
                {
                    if (_duoAuthenticationStatusResponse.AuthenticationStatusResult == DuoAuthenticationStatus.Allow)
                    {
                        IsAllowed = true;
                        DialogHost.Close(System.Windows.Forms.DialogResult.OK);
                    }
                }
            }

            duoPushText = UIResources.butDuoPush;
            phoneText = UIResources.butPhone;
            // Enabled states are recomputed from the device's capabilities rather than simply set
            // true.
            duoPushEnabled = _selectedDevice.CapabilitiesType.Contains(DuoCapability.Push);
            phoneEnabled = _selectedDevice.CapabilitiesType.Contains(DuoCapability.Phone);
            isBusy = false;
        }

        #endregion

    }
}
