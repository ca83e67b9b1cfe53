/*
 * Runs a Duo two-factor dialog for one chosen device: the user either types a passcode and
 * confirms with OK, or starts a push, phone call or SMS from buttons. Each button records the
 * chosen capability and starts a BackgroundWorker, which either hands the choice to the
 * caller-supplied GetDuoAuthenticationChoice delegate (DuoMobileApp mode) or calls DuoManager
 * itself and polls the transaction until it stops waiting. The completion handler closes the
 * dialog with OK on success and restores the buttons, and closing the dialog cancels a running
 * poll. Exported properties raise KVO notifications for bound controls, and the outcome reaches
 * the caller through IsAllowed or RDMSLoginInfo.
 */
using System;
using System.Linq;
using System.Drawing;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;

using Analytics;
using Client;
using Core.Windows;
using Daldevel.RemoteDesktopManager.Diagnostics;
using RemoteDesktopManager.AddOn.Components.Preferences;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Utils;
using Docking;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Workers;

using Core.Windows.PlatformServices;
using System.Timers;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Core;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DuoAuthenticationViewController")]
	public partial class DuoAuthenticationViewController : BaseViewController
	{
        public DuoAuthenticationViewController (IntPtr handle) : base (handle)
        {
        }
        [Export("initWithCoder:")]
        public DuoAuthenticationViewController (NSCoder coder) : base (coder)
        {
        }
        
        /// <summary>
        /// May be null; AwakeFromNib then shows the no-device label and the capability flags stay
        /// false.
        /// </summary>
        private readonly DuoDevice _selectedDevice;
        /// <summary>
        /// Chooses the path in both OnBeforeOKClick and the worker: DuoMobileApp goes through
        /// GetDuoAuthenticationChoice, any other mode calls DuoManager directly.
        /// </summary>
        private readonly TwoFactorUsageMode _twoFactorUsageMode;
        /// <summary>
        /// One worker is reused for push, phone and SMS, so only one request can run at a time;
        /// each click handler returns early while it is busy.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker();
        private string _accountName;
        private string _device;
        private string _passcode;
        private bool _duoPushEnabled;
        private string _duoPushText;
        private bool _isBusy;
        private bool _phoneEnabled;
        private string _phoneText;
        private bool _sendSMSEnabled;
        private string _sendSMSText;

        /// <summary>
        /// Only this constructor sets the device and mode and wires the worker; the handle and
        /// decoder constructors leave the worker without handlers.
        /// </summary>
        public DuoAuthenticationViewController(DuoDevice selectedDevice, TwoFactorUsageMode twoFactorUsageMode) : base("DuoAuthenticationViewController", NSBundle.MainBundle)
        {
            this._selectedDevice = selectedDevice;
            // CancelAsync, called from DialogHost_DialogWillClose, throws
            // InvalidOperationException unless cancellation support is on.
            this._backgroundWorker.WorkerSupportsCancellation = true;
            this._backgroundWorker.DoWork += _worker_DoWork;
            this._backgroundWorker.RunWorkerCompleted += _worker_RunWorkerCompleted;
            this._twoFactorUsageMode = twoFactorUsageMode;
        }

        [Export("account")]
        public string AccountName
        {
            get { return _accountName; }
            set
            {
                // The Will/Did pair raises key-value observing notifications so controls bound to
                // "account" refresh.
                WillChangeValue("account");
                _accountName = value;
                DidChangeValue("account");
            }
        }

        [Export("device")]
        public string Device
        {
            get { return _device; }
            // Private in C#, but the exported key still lets Cocoa key-value coding read and write
            // it.
            private set
            {
                WillChangeValue("device");
                _device = value;
                DidChangeValue("device");
            }
        }

        /// <summary>
        /// Set to true only when a direct DuoManager call reports Allow, either from the passcode
        /// check or from the polled push, phone or SMS status.
        /// </summary>
        public bool IsAllowed { get; set; }

        [Export("passcode")]
        public string Passcode
        {
            get { return _passcode; }
            private set
            {
                WillChangeValue("passcode");
                _passcode = value;
                DidChangeValue("passcode");
            }
        }

        /// <summary>
        /// Filled from GetDuoAuthenticationChoice in DuoMobileApp mode, either by OnBeforeOKClick
        /// or by the worker.
        /// </summary>
        public RDMSLoginInfo RDMSLoginInfo { get; set; }


        public new DuoAuthenticationView View
        {
            get { return (DuoAuthenticationView)base.View; }
        }

        /// <summary>
        /// Written by a click handler just before RunWorkerAsync and read by _worker_DoWork, which
        /// runs on another thread.
        /// </summary>
        DuoCapability Capability;


        [Export("duoPushEnabled")]
        private bool DuoPushEnabled
        {
            get { return _duoPushEnabled; }
            set
            {
                WillChangeValue("duoPushEnabled");
                _duoPushEnabled = value;
                DidChangeValue("duoPushEnabled");
            }
        }

        [Export("duoPushText")]
        private string DuoPushText
        {
            get { return _duoPushText; }
            set
            {
                WillChangeValue("duoPushText");
                _duoPushText = value;
                DidChangeValue("duoPushText");
            }
        }

        [Export("isBusy")]
        private bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                WillChangeValue("isBusy");
                _isBusy = value;
                DidChangeValue("isBusy");
            }
        }

        [Export("phoneEnabled")]
        private bool PhoneEnabled
        {
            get { return _phoneEnabled; }
            set
            {
                WillChangeValue("phoneEnabled");
                _phoneEnabled = value;
                DidChangeValue("phoneEnabled");
            }
        }

        [Export("phoneText")]
        private string PhoneText
        {
            get { return _phoneText; }
            set
            {
                WillChangeValue("phoneText");
                _phoneText = value;
                DidChangeValue("phoneText");
            }
        }

        [Export("sendSMSEnabled")]
        private bool SendSMSEnabled
        {
            get { return _sendSMSEnabled; }
            set
            {
                WillChangeValue("sendSMSEnabled");
                _sendSMSEnabled = value;
                DidChangeValue("sendSMSEnabled");
            }
        }

        [Export("sendSMSText")]
        private string SendSMSText
        {
            get { return _sendSMSText; }
            set
            {
                WillChangeValue("sendSMSText");
                _sendSMSText = value;
                DidChangeValue("sendSMSText");
            }
        }

        /// <summary>
        /// Supplied by the caller and used only in DuoMobileApp mode; its arguments are the
        /// capability, the device id and the passcode, and a push, phone or SMS request sends an
        /// empty passcode.
        /// </summary>
        public System.Func<DuoCapability, string, string, RDMSLoginInfo> GetDuoAuthenticationChoice;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // DialogHost
            this.DialogHost.OKButton.Title = UIResources.butValidate;

            //HeaderView
            headerView.Title = UIResources.FrmDuoAuthentication_WizardTitle;
            headerView.Image = ImageResources.RibbonDuoSelectDeviceLarge;

            //Buttons
            DuoPushText = UIResources.butDuoPush;
            SendSMSText = UIResources.butSendSMS;
            PhoneText = UIResources.butPhone;

            // Lets closing the dialog stop a running status poll.
            this.DialogHost.DialogWillClose += DialogHost_DialogWillClose;

            if (this._selectedDevice == null)
            {
                this.Device = UIResources.lblNoSelectedDevice;
            }
            else
            {
                // Shows the device name and enables only the buttons the device supports.
                this.StackDeviceInfo(this._selectedDevice);
            }
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (String.IsNullOrEmpty(Passcode))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.ThePasscodeIsRequired);
                return false;
            }

            // The mobile-app path hands the passcode to the caller's delegate and then clears it,
            // so a failed attempt requires retyping.
            if (this._twoFactorUsageMode == TwoFactorUsageMode.DuoMobileApp)
            {
                RDMSLoginInfo = this.GetDuoAuthenticationChoice(DuoCapability.Null, string.Empty, Passcode) as RDMSLoginInfo;
                Passcode = null;
                if (RDMSLoginInfo.Result != ServerLoginResult.Success)
                {
                    bool result = Kernel.UIService.ShowErrorMessage(MsgResources.UnableToValidateYourDuo, false);
                    return false;
                }
                return true;
            }

            // The direct path has three outcomes: Allow sets IsAllowed and closes, Deny shows an
            // error and keeps the dialog open, and any other status still returns true, so the
            // dialog closes with IsAllowed left false.
            var authResp = DuoManager.AuthenticationByPasscode(this.AccountName, this.Passcode, Daldevel.Utils.NetworkUtils.GetPublicIPAddress(), false);

            if (authResp.AuthenticationStatus == DuoAuthenticationStatus.Allow)
            {
                IsAllowed = true;
                return true;
            }
            if (authResp.AuthenticationStatus == DuoAuthenticationStatus.Deny)
            {
                bool result = Kernel.UIService.ShowErrorMessage(MsgResources.UnableToValidateYourDuo, false);
                return false;
            }
            return true;
        }

        void StackDeviceInfo(DuoDevice device)
		{
			this.Device = device.DisplayName;
			// Each flag is true only when the device lists that capability; a device whose list
			// holds only Push enables only the push button.
			DuoPushEnabled = device.CapabilitiesType.Contains(DuoCapability.Push);
			PhoneEnabled = device.CapabilitiesType.Contains(DuoCapability.Phone);
			SendSMSEnabled = device.CapabilitiesType.Contains(DuoCapability.Sms);
		}

		partial void butDuoPushClick(NSObject sender)
		{
			if (_backgroundWorker.IsBusy)
				return;
			DuoPushText = UIResources.butSending;
			DuoPushEnabled = false;
			Capability = DuoCapability.Push;
			// Clearing the previous status makes the worker's polling loop run at least once for
			// the new transaction.
			authenticationStatusResult = null;
			// RunWorkerAsync throws if the worker is still busy, so a click during a run is
			// ignored above.
			_backgroundWorker.RunWorkerAsync();
		}
		
		partial void butPhoneClick(NSObject sender)
		{
			if (_backgroundWorker.IsBusy)
				return;
			PhoneText = UIResources.butCalling;
			PhoneEnabled = false;
			Capability = DuoCapability.Phone;
			authenticationStatusResult = null;
			_backgroundWorker.RunWorkerAsync();
		}

        DuoAuthenticationStatusResponse authenticationStatusResult;

        void _worker_DoWork(object sender, DoWorkEventArgs p_DoWorkEventArgs)
		{
			// DoWork runs on a background thread, so the bound busy flag is set through
			// ThreadManager.Invoke rather than directly.
			ThreadManager.Invoke(() => { IsBusy = true; }, false, false);

            if (this._twoFactorUsageMode == TwoFactorUsageMode.DuoMobileApp)
            {
                this.RDMSLoginInfo = this.GetDuoAuthenticationChoice(Capability, _selectedDevice.Device, string.Empty) as RDMSLoginInfo;
            }
            else
            {
                DuoAuthenticationResponse resp = null;

                // Capability is set by one of the three click handlers, so the switch never sees
                // Null here; if a call returns null, the poll below is skipped.
                switch (Capability)
                {
                    case DuoCapability.Phone:
                        resp = DuoManager.AuthenticationByPhone(this.AccountName, this._selectedDevice.Device, Daldevel.Utils.NetworkUtils.GetPublicIPAddress(), true);
                        break;
                    case DuoCapability.Push:
                        resp = DuoManager.AuthenticationByPush(this.AccountName, this._selectedDevice.Device, Daldevel.Utils.NetworkUtils.GetPublicIPAddress(), true);
                        break;
                    case DuoCapability.Sms:
                        resp = DuoManager.AuthenticationBySms(this.AccountName, this._selectedDevice.Device, Daldevel.Utils.NetworkUtils.GetPublicIPAddress(), false);
                        break;
                }

                // A response without a transaction id has nothing to poll, and the worker ends
                // with authenticationStatusResult still null.
                if (resp != null && !string.IsNullOrEmpty(resp.TxID))
                {
                    // Polls with no pause until a status other than WaitingForAnswer arrives
                    // (Allow or Deny, for example) or the dialog starts closing and requests
                    // cancellation.
                    while (this.authenticationStatusResult == null || this.authenticationStatusResult.AuthenticationStatusResult == DuoAuthenticationStatus.WaitingForAnswer)
                    {
                        if (this._backgroundWorker.CancellationPending)
                        {
                            // Marks the run as cancelled so the completion handler neither closes
                            // the dialog nor sets IsAllowed.
                            p_DoWorkEventArgs.Cancel = true;
                            break;
                        }

                        this.authenticationStatusResult = DuoManager.AuthenticationStatus(resp.TxID);
                    }
                }
            }
		}
		
		void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// An exception from DoWork is only logged; the buttons are still restored below.
			if (e.Error != null)
			{
				LogManager.LogSilentError(e.Error);
			}
			
			else if (!e.Cancelled)
			{
                if (this._twoFactorUsageMode == TwoFactorUsageMode.DuoMobileApp)
                {
                    // Any result closes the dialog with OK, including a failure (this version's
                    // server login has no pending QR result that would keep it open).
                    this.DialogHost.Close(System.Windows.Forms.DialogResult.OK);
                }
                else
                {
                    // A Deny or a null status leaves the dialog open so the user can retry or type
                    // a passcode.
                    if (this.authenticationStatusResult != null)
                    {
                        if (this.authenticationStatusResult.AuthenticationStatusResult == DuoAuthenticationStatus.Allow)
                        {
                            IsAllowed = true;
                            this.DialogHost.Close(System.Windows.Forms.DialogResult.OK);
                        }
                    }
                }
			}
			
			// Push and phone are re-enabled from the device's capabilities; the SMS button is not
			// reset here, so it keeps its sent text and stays disabled after a send.
			DuoPushText = UIResources.butDuoPush;
			PhoneText = UIResources.butPhone;
			DuoPushEnabled = _selectedDevice.CapabilitiesType.Contains(DuoCapability.Push);
			PhoneEnabled = _selectedDevice.CapabilitiesType.Contains(DuoCapability.Phone);
			IsBusy = false;
		}

        void DialogHost_DialogWillClose()
        {
            // Only sets CancellationPending; the polling loop sees it on its next pass and stops.
            this._backgroundWorker.CancelAsync();
        }

		partial void butSendSMSClick(NSObject sender)
		{
			if (_backgroundWorker.IsBusy)
				return;
			// Uses the sent label at once because the SMS request itself only happens in the
			// worker.
			SendSMSText = UIResources.lblSent;
			SendSMSEnabled = false;
			Capability = DuoCapability.Sms;
			authenticationStatusResult = null;
			_backgroundWorker.RunWorkerAsync();
		}
    }
}
