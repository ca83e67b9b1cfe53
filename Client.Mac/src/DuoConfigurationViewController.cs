/*
 * Runs the Duo two-factor setup dialog on macOS: once the nib loads, it hands the data source's
 * Duo keys to DuoManager and runs a preauthentication. The result picks one of four outcomes: an
 * enrollment panel, the device buttons, closing with Cancel, or closing with OK. Push, phone and
 * SMS buttons send a request and start a background worker that polls the transaction status every
 * second, closing with OK once authenticated. The enrollment link starts a second worker that
 * polls preauthentication until devices appear, then rebuilds the device panel. OK validates
 * either the configure-later choice or a typed passcode, and closing the dialog cancels both
 * workers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using AppKit;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Domain.Enums;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using Daldevel.Utils.Extensions;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using RemoteDesktopManager.Business.Managers;
using RemoteDesktopManager.Domain.Enums;
using Shared.Extension;

namespace Daldevel.RemoteDesktopManager
{
	[Register("DuoConfigurationViewController")]
	public class DuoConfigurationViewController : Client.BaseViewController
	{
		/// <summary>
		/// Polls the status of the last push, phone or SMS request; it shares _txid and
		/// _duoStatusResponse with its handlers, which CreateDuoManager attaches.
		/// </summary>
		private readonly BackgroundWorker _duoPoussePasscodeListener = new BackgroundWorker();
		/// <summary>
		/// Polls preauthentication after the enrollment link is clicked and leaves the refreshed
		/// list in _devices for its completion handler.
		/// </summary>
		private readonly BackgroundWorker _duoStatusListener = new BackgroundWorker();
		private List<DuoDevice> _devices = new List<DuoDevice>();
		/// <summary>
		/// Built in code rather than in the nib and handed to the dialog host through
		/// AdditionalDialogControls; AwakeFromNib binds its value to canConfigureLater.
		/// </summary>
		private readonly NSButton _configureLater = new NSButton();
		/// <summary>
		/// Transaction id that the status poll queries; it is reset to empty when the poll
		/// completes.
		/// </summary>
		private string _txid = string.Empty;

		private readonly ISecurityManager _securityManager;
		private string _username;
		private bool _buttonsPanelVisible;
		private bool _canConfigureLater;
		private string _device;
		/// <summary>
		/// Null means no status yet, which keeps the poll loop running; the completion handler
		/// resets it so the next request starts fresh.
		/// </summary>
		private DuoAuthenticationStatusResponse _duoStatusResponse;
		private bool _duoPushEnabled;
		private string _duoPushText;
		/// <summary>
		/// Enrollment portal address from preauthentication, opened by OnEnrollClick.
		/// </summary>
		private string _wlEnrollUrl;
		private bool _isBusy;
		private bool _noDevicePanelActive;
		private bool _notEnrolledPanelVisible;
		private string _passcode;
		private bool _phoneEnabled;
		private string _phoneText;
		private bool _sendSMSEnabled;
		private string _sendSMSText;
		private TwoFactorUsageMode _twoFactorUsageMode;
		private BaseConnectionDataSource _dataSource;

		[Outlet]
		private Client.HeaderView headerView { get; set; }

		[Outlet]
		private Client.Controls.RDMWebLink wlEnroll { get; set; }

		/// <summary>
		/// Each exported setter wraps the assignment in WillChangeValue/DidChangeValue so key-value
		/// observers and nib bindings on that key see the change.
		/// </summary>
		[Export("account")]
		public string AccountName
		{
			get { return _username; }
			set
			{
				this.WillChangeValue("account"); _username = value; this.DidChangeValue("account");
			}
		}

		/// <summary>
		/// The dialog host shows these controls next to its own buttons; here only the
		/// configure-later checkbox.
		/// </summary>
		public override IEnumerable<NSControl> AdditionalDialogControls =>
			new NSControl[] { _configureLater };

		[Export("canConfigureLater")]
		public bool CanConfigureLater
		{
			get { return _canConfigureLater; }

			// The checkbox binding writes its state through this exported key, so toggling the
			// checkbox updates the field read by OnBeforeOKClick.
			private set { this.WillChangeValue("canConfigureLater"); _canConfigureLater = value; this.DidChangeValue("canConfigureLater"); }
		}

		[Export("device")]
		public string Device
		{
			get { return _device; }

			private set { this.WillChangeValue("device"); _device = value; this.DidChangeValue("device"); }
		}

		public string Key => string.Empty;

		[Export("passcode")]
		public string Passcode
		{
			get { return _passcode; }

			private set { this.WillChangeValue("passcode"); _passcode = value; this.DidChangeValue("passcode"); }
		}

		public TwoFactorUsageMode TwoFactorUsageMode
		{
			get { return _twoFactorUsageMode; }
			set { _twoFactorUsageMode = value; }
		}

		/// <summary>
		/// Casts base.View, so it throws InvalidCastException if the loaded view is of another
		/// type.
		/// </summary>
		public new DuoConfigurationView View => (DuoConfigurationView)base.View;

		[Export("buttonsPanelVisible")]
		private bool ButtonsPanelVisible
		{
			get { return _buttonsPanelVisible; }
			set { this.WillChangeValue("buttonsPanelVisible"); _buttonsPanelVisible = value; this.DidChangeValue("buttonsPanelVisible"); }
		}

		private BaseConnectionDataSource DataSource
		{
			get { return _dataSource; }
			set { _dataSource = value; }
		}

		[Export("duoPushEnabled")]
		private bool DuoPushEnabled
		{
			get { return _duoPushEnabled; }
			set { this.WillChangeValue("duoPushEnabled"); _duoPushEnabled = value; this.DidChangeValue("duoPushEnabled"); }
		}

		[Export("duoPushText")]
		private string DuoPushText
		{
			get { return _duoPushText; }
			set { this.WillChangeValue("duoPushText"); _duoPushText = value; this.DidChangeValue("duoPushText"); }
		}

		[Export("isBusy")]
		private bool IsBusy
		{
			get { return _isBusy; }
			set { this.WillChangeValue("isBusy"); _isBusy = value; this.DidChangeValue("isBusy"); }
		}

		[Export("noDevicePanelVisible")]
		private bool NoDevicePanelVisible
		{
			get { return _noDevicePanelActive; }
			set { this.WillChangeValue("noDevicePanelVisible"); _noDevicePanelActive = value; this.DidChangeValue("noDevicePanelVisible"); }
		}

		[Export("notEnrolledPanelVisible")]
		private bool NotEnrolledPanelVisible
		{
			get { return _notEnrolledPanelVisible; }
			set { this.WillChangeValue("notEnrolledPanelVisible"); _notEnrolledPanelVisible = value; this.DidChangeValue("notEnrolledPanelVisible"); }
		}

		[Export("phoneEnabled")]
		private bool PhoneEnabled
		{
			get { return _phoneEnabled; }
			set { this.WillChangeValue("phoneEnabled"); _phoneEnabled = value; this.DidChangeValue("phoneEnabled"); }
		}

		[Export("phoneText")]
		private string PhoneText
		{
			get { return _phoneText; }
			set { this.WillChangeValue("phoneText"); _phoneText = value; this.DidChangeValue("phoneText"); }
		}

		[Export("sendSMSEnabled")]
		private bool SendSMSEnabled
		{
			get { return _sendSMSEnabled; }
			set { this.WillChangeValue("sendSMSEnabled"); _sendSMSEnabled = value; this.DidChangeValue("sendSMSEnabled"); }
		}

		[Export("sendSMSText")]
		private string SendSMSText
		{
			get { return _sendSMSText; }
			set { this.WillChangeValue("sendSMSText"); _sendSMSText = value; this.DidChangeValue("sendSMSText"); }
		}

		public DuoConfigurationViewController(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public DuoConfigurationViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// AwakeFromNib reads the data source, usage mode and manager stored here. Hiding the
		/// checkbox when configure-later is not allowed also disables that shortcut in
		/// OnBeforeOKClick.
		/// </summary>
		public DuoConfigurationViewController(bool canConfigureLater, BaseConnectionDataSource dataSource, TwoFactorUsageMode twoFactorUsageMode, ISecurityManager manager) : base("DuoConfigurationViewController", NSBundle.MainBundle)
		{
			_configureLater.Hidden = !canConfigureLater;
			DataSource = dataSource;
			TwoFactorUsageMode = twoFactorUsageMode;

			_securityManager = manager;
		}

		#region Lifecycle

		/// <summary>
		/// Null checks make repeated calls harmless; each outlet is disposed once and then cleared.
		/// </summary>
		private void DisposeGui()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}

			if (wlEnroll != null)
			{
				wlEnroll.Dispose();
				wlEnroll = null;
			}
		}

		/// <summary>
		/// The workers' handlers are wired before PreregistrationSetting runs, because
		/// preauthentication can show the enrollment link whose click starts a worker;
		/// preauthentication may also close the dialog right away.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			headerView.Title = UIResources.FrmDuoConfiguration_WizardTitle;
			headerView.Image = ImageResources.RibbonDuoSelectDeviceLarge;

			DialogHost.OKButton.Title = UIResources.butValidate;

			_configureLater.SetButtonType(NSButtonType.Switch);
			_configureLater.Title = UIResources.lblConfigureLaterByUser;

			// Binding the checkbox's value to canConfigureLater keeps the control and the property
			// in step in both directions.
			_configureLater.Bind(new NSString("value"), this, "canConfigureLater", ObjectHelper.NSDictionaryEmpty);

			DuoPushText = UIResources.butDuoPush;
			SendSMSText = UIResources.butSendSMS;
			PhoneText = UIResources.butPhone;

			// Lets both polling workers stop when the dialog closes.
			DialogHost.DialogWillClose += HandleDialogWillClose;
			wlEnroll.Click += OnEnrollClick;

			CreateDuoManager();

			PreregistrationSetting();
		}

		/// <summary>
		/// Builds the Duo settings from the data source and registers the integration key, secret
		/// key and API host with DuoManager. It then preauthenticates the account name with the
		/// public address from GetPublicIP, which may be empty. On a non-Ok status it shows an
		/// error and leaves the dialog open with no panel. Otherwise Enroll stores the portal
		/// address and shows that panel, Auth goes to device selection, Deny warns and closes with
		/// Cancel, and Allow closes with OK.
		/// </summary>
		private void PreregistrationSetting()
		{
			var duoSetting = new DuoSettingsEntity();
			duoSetting.IntegrationKey = DataSource.DuoIntegrationKey;
			duoSetting.SecretKey = DataSource.DuoSecretKey;
			duoSetting.ApiHostname = DataSource.DuoApiHostname;
			duoSetting.DuoUsername = DataSource.DuoUsername;

			DuoManager.SetSettings(duoSetting.IntegrationKey, duoSetting.SecretKey, duoSetting.ApiHostname);

			PreauthResponse result = DuoManager.Preauthentication(AccountName, GetPublicIP(), string.Empty);

			if (result.Status != DuoStatus.Ok)
			{
				var _ = UIService.ShowErrorMessage(MsgResources.UnableToConnectToDuo, false);
				return;
			}

			// User is not enrolled
			if (result.DuoPreAuthResult == DuoPreAuthResult.Enroll)
			{
				_wlEnrollUrl = result.EnrollPortalUrl;
				NotEnrolledPanelVisible = true;
			}
			else if (result.DuoPreAuthResult == DuoPreAuthResult.Auth)
			{
				PreauthentificationDevice(result.Devices);
			}
			else if (result.DuoPreAuthResult == DuoPreAuthResult.Deny)
			{
				UIService.ShowWarningMessage(MsgResources.StatusUserDeny, false);
				DialogHost.Close(System.Windows.Forms.DialogResult.Cancel);
			}
			else if (result.DuoPreAuthResult == DuoPreAuthResult.Allow)
			{
				UIService.ShowMessage(MsgResources.UserAutomaticAccepted);
				DialogHost.Close(System.Windows.Forms.DialogResult.OK);
			}
		}

		/// <summary>
		/// Returning true lets the dialog close. A visible, checked configure-later box accepts
		/// without contacting Duo. Otherwise a passcode is required and checked with DuoManager:
		/// Authenticated accepts, Exception shows an error, and any other status shows a validation
		/// message and keeps the dialog open.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			if (!_configureLater.Hidden && CanConfigureLater)
			{
				CanConfigureLater = true;
				return true;
			}

			if (Passcode.IsNullOrEmpty())
			{
				UIService.ShowValidationMessage(MsgResources.ThePasscodeIsRequired);
				return false;
			}

			DuoAuthenticationResponse result = DuoManager.AuthenticationByPasscode(AccountName, Passcode, GetPublicIP(), false);

			if (result.AuthenticationStatus == DuoAuthenticationStatus.Authenticated)
			{
				return true;
			}

			if (result.AuthenticationStatus == DuoAuthenticationStatus.Exception)
			{
				var _ = UIService.ShowErrorMessage(MsgResources.UnableToValidateYourDuo, false);
				return false;
			}

			UIService.ShowValidationMessage(MsgResources.UnableToValidateYourDuo);
			return false;
		}

		#endregion Lifecycle

		#region Controller Actions

		/// <summary>
		/// Each button changes its caption and disables itself before sending, so one request
		/// cannot be sent twice; only DropDownList_SelectedIndexChanged enables the buttons again.
		/// </summary>
		[Action("butDuoPushClick:")]
		private void OnDuoPushClick(NSObject sender)
		{
			DuoPushText = UIResources.butSending;
			DuoPushEnabled = false;
			SendAuthRequest(DuoCapability.push);
		}

		[Action("butPhoneClick:")]
		private void OnPhoneClick(NSObject sender)
		{
			PhoneText = UIResources.butCalling;
			PhoneEnabled = false;
			SendAuthRequest(DuoCapability.phone);
		}

		[Action("butSendSMSClick:")]
		private void OnSendSMSClick(NSObject sender)
		{
			SendSMSText = UIResources.lblSent;
			SendSMSEnabled = false;
			SendAuthRequest(DuoCapability.sms);
		}

		#endregion Controller Actions

		/// <summary>
		/// Sends the request for the chosen capability to _selectedDevice and keeps the returned
		/// transaction id for the poll. An unlisted capability returns before _txid changes or a
		/// poll starts.
		/// </summary>
		private void SendAuthRequest(DuoCapability capabilities)
		{
			DuoAuthenticationResponse result;

			switch (capabilities)
			{
				case DuoCapability.phone:

					result = DuoManager.AuthenticationByPhone(AccountName, _selectedDevice.Device, GetPublicIP(), true);
					break;

				case DuoCapability.push:

					result = DuoManager.AuthenticationByPush(AccountName, _selectedDevice.Device, GetPublicIP(), true);
					break;

				case DuoCapability.sms:

					result = DuoManager.AuthenticationBySms(AccountName, _selectedDevice.Device, GetPublicIP(), true);
					break;

				default:

					return;
			}

			_txid = result.TxID;

			// RunWorkerAsync throws InvalidOperationException if the worker is still busy, so a
			// running poll is left to continue with the new transaction id.
			if (!_duoPoussePasscodeListener.IsBusy)
				_duoPoussePasscodeListener.RunWorkerAsync();
		}

		/// <summary>
		/// When the poll was not cancelled, its loop only ends with a non-null, non-Waiting
		/// response, so the status can be read here. Authenticated closes with OK. Exception shows
		/// a message unless the attempt is InvalidTXID. Every path then clears the shared state and
		/// the busy flag.
		/// </summary>
		private void OnDuoPoussePasscodeListenerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (!e.Cancelled)
			{
				// success tu close the dialog
				if (_duoStatusResponse.AuthenticationStatusResult == DuoAuthenticationStatus.Authenticated)
				{
					DialogHost.Close(System.Windows.Forms.DialogResult.OK);
				}

				if (_duoStatusResponse.AuthenticationStatusResult == DuoAuthenticationStatus.Exception &&
					_duoStatusResponse.AuthenticationStatusAttempt != DuoAuthenticationStatusAttempt.InvalidTXID)
				{
					UIService.ShowMessage(MsgResources.UnableToValidateYourDuo);
				}
			}

			_duoStatusResponse = null;
			_txid = string.Empty;

			IsBusy = false;
		}

		/// <summary>
		/// Set by PreauthentificationDevice and read by SendAuthRequest for every request.
		/// </summary>
		private DuoDevice _selectedDevice;

		/// <summary>
		/// The busy flag is set through ThreadManager.Invoke instead of directly from the worker
		/// thread. The first pass always sleeps before querying because the response starts null.
		/// Example: Waiting, Waiting, Authenticated ends after three queries, about three seconds.
		/// Cancellation is checked once per pass.
		/// </summary>
		private void OnDuoPoussePasscodeListenerDoWork(object sender, DoWorkEventArgs e)
		{
			ThreadManager.Invoke(() => IsBusy = true, false, false);

			while (_duoStatusResponse == null || _duoStatusResponse.AuthenticationStatusResult == DuoAuthenticationStatus.Waiting)
			{
				if (_duoPoussePasscodeListener.CancellationPending)
				{
					e.Cancel = true;
					return;
				}

				// wait for 1 sec
				Thread.Sleep(1000);

				_duoStatusResponse = DuoManager.AuthenticationStatus(_txid);
			}
		}

		/// <summary>
		/// In WithSSOIfAvailable mode, the address is looked up only when the server supports and
		/// enforces public IP validation; otherwise it returns an empty string. That branch casts
		/// ConnectionManager.DataSource to RDMSConnectionDataSource, which throws for any other
		/// type. All other modes always look up the public address.
		/// </summary>
		private string GetPublicIP()
		{
			if (TwoFactorUsageMode == TwoFactorUsageMode.WithSSOIfAvailable)
			{
				var dataSource = (RDMSConnectionDataSource)ConnectionManager.DataSource;

				var isPublicIPWhiteListingEnabled = false;

				if (dataSource.Security.IsForcePublicIPValidationSupported)
				{
					isPublicIPWhiteListingEnabled = dataSource.Client.GetForcePublicIPValidation();
				}

				if (!isPublicIPWhiteListingEnabled)
				{
					return string.Empty;
				}

				return NetworkUtils.GetPublicIPAddress();
			}

			return NetworkUtils.GetPublicIPAddress();
		}

		/// <summary>
		/// Both workers accept cancellation so that CancelAsync in HandleDialogWillClose sets
		/// CancellationPending instead of throwing. This runs once from AwakeFromNib; a second call
		/// would subscribe each handler again.
		/// </summary>
		private void CreateDuoManager()
		{
			_duoStatusListener.WorkerSupportsCancellation = true;
			_duoStatusListener.DoWork += OnDuoPreauthentificationPasscodeListenerDoWork;
			_duoStatusListener.RunWorkerCompleted += OnDuoPreauthentificationPasscodeListenerCompleted;

			_duoPoussePasscodeListener.WorkerSupportsCancellation = true;
			_duoPoussePasscodeListener.DoWork += OnDuoPoussePasscodeListenerDoWork;
			_duoPoussePasscodeListener.RunWorkerCompleted += OnDuoPoussePasscodeListenerCompleted;
		}

		/// <summary>
		/// Shows the device name and enables each button only for the capabilities the device
		/// lists. Example: a device with push and sms enables Duo Push and Send SMS and leaves
		/// Phone disabled.
		/// </summary>
		private void DropDownList_SelectedIndexChanged(DuoDevice selectedDevice)
		{
			Device = selectedDevice.DisplayName;
			DuoPushEnabled = selectedDevice.CapabilitiesType.Contains(DuoCapability.push);
			PhoneEnabled = selectedDevice.CapabilitiesType.Contains(DuoCapability.phone);
			SendSMSEnabled = selectedDevice.CapabilitiesType.Contains(DuoCapability.sms);
		}

		/// <summary>
		/// An empty list shows the no-device panel and disables OK. Otherwise the buttons panel
		/// replaces the other panels. Several devices open a picker; dismissing it leaves a
		/// placeholder name and the buttons unchanged. A single device is used directly.
		/// </summary>
		private void PreauthentificationDevice(List<DuoDevice> devices)
		{
			if (devices.Count == 0)
			{
				NoDevicePanelVisible = true;
				DialogHost.OKButton.Enabled = false;
			}
			else
			{
				ButtonsPanelVisible = true;
				NoDevicePanelVisible = false;
				NotEnrolledPanelVisible = false;

				//if multiple device, ask the user what device he want to use.
				if (devices.Count > 1)
				{
					DuoDevice selectedDevice = UIService.SelectDuoDevice(devices.ToArray());

					if (selectedDevice == null)
					{
						Device = UIResources.lblNoSelectedDevice;
						return;
					}
					else
					{
						_selectedDevice = selectedDevice;
					}
				}
				else
				{
					_selectedDevice = devices[0];
				}

				DropDownList_SelectedIndexChanged(_selectedDevice);
			}
		}

		/// <summary>
		/// After enrollment finishes, rebuilds the panels from the refreshed list; a cancelled poll
		/// changes nothing.
		/// </summary>
		private void OnDuoPreauthentificationPasscodeListenerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (!e.Cancelled)
			{
				PreauthentificationDevice(_devices);
			}
		}

		/// <summary>
		/// Re-runs preauthentication every second. Only an Auth result with at least one device
		/// ends the loop. It then waits five seconds, asks again and keeps that second list, so
		/// devices added during the wait are included. Enroll or Deny results keep it polling until
		/// cancelled.
		/// </summary>
		private void OnDuoPreauthentificationPasscodeListenerDoWork(object sender, DoWorkEventArgs e)
		{
			bool hasResponse = false;

			while (!hasResponse)
			{
				if (_duoStatusListener.CancellationPending)
				{
					e.Cancel = true;
					return;
				}

				// wait for 1 sec
				Thread.Sleep(1000);

				string publicIP = GetPublicIP();

				PreauthResponse response = DuoManager.Preauthentication(AccountName, publicIP, string.Empty);

				if (response.DuoPreAuthResult == DuoPreAuthResult.Auth)
				{
					// wait 5 seconds for the user to complete his registration process before refreshing the device list
					if (response.Devices.Count > 0)
					{
						Thread.Sleep(5000);

						response = DuoManager.Preauthentication(AccountName, publicIP, string.Empty);

						_devices = response.Devices;
						hasResponse = true;
					}
				}
			}
		}

		/// <summary>
		/// CancelAsync only sets a flag; each loop stops at its next check, after finishing any
		/// sleep or Duo call already under way.
		/// </summary>
		private void HandleDialogWillClose()
		{
			_duoStatusListener.CancelAsync();
			_duoPoussePasscodeListener.CancelAsync();
		}

		/// <summary>
		/// Hands the stored enrollment address to Process.Start, then polls in the background. A
		/// second click while the poll runs leaves the running poll in place.
		/// </summary>
		private void OnEnrollClick(object sender, EventArgs e)
		{
			Process.Start(_wlEnrollUrl);

			// Polls preauthentication in the background until the user finishes enrolling in the
			// browser; a second click while it runs leaves the running poll in place.
			if (!_duoStatusListener.IsBusy)
				_duoStatusListener.RunWorkerAsync();
		}
	}
}
