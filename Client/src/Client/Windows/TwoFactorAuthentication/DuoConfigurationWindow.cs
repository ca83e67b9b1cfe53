/*
 * Runs the Duo second-factor dialog. When the dialog is shown, LoadData loads the Duo keys from
 * the TwoFactorInfo into DuoManager and preauthenticates the account. Depending on the result, it
 * shows the enrollment page, picks a device, cancels, or accepts without a second factor. The
 * push, SMS and phone buttons start a transaction through AuthenticateByAsync, and
 * duoAuthenticationWorker then polls that transaction's txid once a second until it stops waiting.
 * After enrollment, worker polls preauthentication until devices appear and then hands them to
 * ShowDevices. The passcode path in OnValidate runs synchronously.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Utils;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;

namespace Client.Windows.TwoFactorAuthentication
{
	/// <summary>
	/// The outcome is reported through Respond: Ok on success or automatic allow, Cancel on deny or
	/// when no device is chosen, and Reject in enroll-only mode.
	/// </summary>
	public class DuoConfigurationWindow : TwoFactorWindow
	{


#pragma warning disable 649
		/// <summary>
		/// These fields are filled by builder.Autoconnect from the UI objects of the same names, so
		/// they stay null until that call in the private constructor.
		/// </summary>
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Box panel;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Entry txtAccount;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Stack stack;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblYouAreNotEnrolled;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.LinkButton lnkEnroll;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.LinkButton lnkRefresh;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblPasscode;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Entry txtPasscode;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblDevice;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblDuoPush;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Button butDuoPush;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblSendSMS;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Button butSendSMS;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Label lblPhone;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Button butPhone;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.CheckButton chkPreConfigured;
		[Gtk.Builder.ObjectAttribute] private readonly Gtk.Button butValidate;
#pragma warning restore 649
		/// <summary>
		/// Supplies the Duo integration key, secret key and API hostname that LoadData passes to
		/// DuoManager.SetSettings.
		/// </summary>
		private readonly TwoFactorInfo info;
		/// <summary>
		/// When true, the validate button stays visible on the notEnrolled page, OnValidate answers
		/// Reject, and OnEnroll skips polling for devices.
		/// </summary>
		private readonly bool enrollOnlyMode;
		private DuoCapability currentDuoCapability;
		/// <summary>
		/// A null value means no poll result yet, so DuoAuthenticationDoWork keeps looping.
		/// DuoAuthenticationCompleted sets it back to null so the next transaction is polled from
		/// scratch.
		/// </summary>
		private DuoAuthenticationStatusResponse duoAuthenticationStatusResponse = null;

		public DuoConfigurationWindow(bool canConfigureLater, TwoFactorInfo info, TwoFactorUsageMode twoFactorUsageMode) : this(canConfigureLater, info, twoFactorUsageMode, false, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/TwoFactorAuthentication/DuoConfigurationWindow.cs"))
		{
		}

		/// <summary>
		/// Used for enrollment only, with canConfigureLater false, so the configure-later check box
		/// stays hidden.
		/// </summary>
		public DuoConfigurationWindow(TwoFactorInfo info, TwoFactorUsageMode twoFactorUsageMode, bool enrollOnlyMode) : this(false, info, twoFactorUsageMode, enrollOnlyMode, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/TwoFactorAuthentication/DuoConfigurationWindow.cs"))
		{
		}

		private DuoConfigurationWindow(bool canConfigureLater, TwoFactorInfo info, TwoFactorUsageMode twoFactorUsageMode, bool enrollOnlyMode, Gtk.Builder builder) : base(canConfigureLater, builder.GetRawOwnedObject("DuoConfigurationWindow"))
		{
			// This must run before any widget field is touched, because the fields are null until
			// it assigns them.
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);
			// Cancels both background pollers when the window is destroyed.
			this.Destroyed += OnDestroyed;

			this.lblYouAreNotEnrolled.Text = UIResources.lblYouAreNotEnrolled + ":";
			// OnValidate honours the check box only while it is visible, so hiding it here also
			// disables the configure-later path.
			this.chkPreConfigured.Visible = canConfigureLater;
			this.TwoFactorUsageMode = twoFactorUsageMode;
			this.info = info;
			this.enrollOnlyMode = enrollOnlyMode;
		}

		public string AccountName
		{
			get
			{
				return txtAccount.Text;
			}
			set
			{
				txtAccount.Text = value;
			}
		}

		public bool AllowWithout2FA { get; set; }

		public bool CanConfigureLater { get; private set; }

		public string Key
		{
			get
			{
				return string.Empty; // We don't need RawKey for Duo.
			}
		}

		public DuoCapability SelectedCapability { get; private set; }

		/// <summary>
		/// Stays null until ShowDevices picks a device, either the single one or the one chosen in
		/// DuoChooseDeviceWindow.
		/// </summary>
		public DuoDevice SelectedDevice
		{
			get
			{
				return this.selectedDevice;
			}
		}

		public TwoFactorUsageMode TwoFactorUsageMode { get; set; }

		public string ValidationCode
		{
			get
			{
				return txtPasscode.Text;
			}
		}

		/// <summary>
		/// CancelAsync only raises CancellationPending. Each loop checks it once per iteration, so
		/// a request or sleep already in progress finishes before the worker stops.
		/// </summary>
		public void OnDestroyed(object sender, EventArgs args)
		{
			worker.CancelAsync();
			duoAuthenticationWorker.CancelAsync();
		}

		/// <summary>
		/// With configure-later checked, the panel is frozen and validate stays usable so the user
		/// can close the dialog. Otherwise validate is hidden on the notEnrolled page unless
		/// enrollOnlyMode is set, and disabled after an empty device list.
		/// </summary>
		private void SetControlStates()
		{
			if (this.chkPreConfigured.Active)
			{
				panel.Sensitive = false;
				butValidate.Visible = true;
				butValidate.Sensitive = true;
			}
			else
			{
				panel.Sensitive = true;
				butValidate.Visible = stack.VisibleChildName != "notEnrolled" || this.enrollOnlyMode;
				butValidate.Sensitive = !this.noDevicesFound;
			}
		}

		/// <summary>
		/// Polls one push, SMS or call transaction whose id is stored in txid.
		/// </summary>
		BackgroundWorker duoAuthenticationWorker = new BackgroundWorker();
		/// <summary>
		/// Polls preauthentication after enrollment. Its thread writes returnDevices, and
		/// WorkerCompleted reads it.
		/// </summary>
		BackgroundWorker worker = new BackgroundWorker();
		List<DuoDevice> returnDevices = new List<DuoDevice>();
		/// <summary>
		/// Set only by LoadData's Enroll branch and opened by OnEnroll.
		/// </summary>
		string enrollUrl;
		bool noDevicesFound = false;
		string txid = string.Empty;
		DuoDevice selectedDevice;
		/// <summary>
		/// The worker handlers are attached here rather than in the constructor. Preauthentication
		/// uses txtAccount.Text, so AccountName must be set before the dialog is shown. Early
		/// returns skip the SetControlStates call at the end, but OnShown calls it again anyway.
		/// </summary>
		private void LoadData()
		{
			worker.WorkerSupportsCancellation = true;
			worker.DoWork += WorkerDoWork;
			worker.RunWorkerCompleted += WorkerCompleted;
			duoAuthenticationWorker.WorkerSupportsCancellation = true;
			duoAuthenticationWorker.DoWork += DuoAuthenticationDoWork;
			duoAuthenticationWorker.RunWorkerCompleted += DuoAuthenticationCompleted;
			
			var data = new DuoSettingsEntity()
			{
				IntegrationKey = this.info.DuoIntegrationKey,
				SecretKey = this.info.DuoSecretKey,
				ApiHostname = this.info.DuoApiHostname,
				DuoUsername = this.info.DuoUsername
			};
			// The keys are loaded here, before any DuoManager request this window makes.
			DuoManager.SetSettings(data.IntegrationKey, data.SecretKey, data.ApiHostname);

			var preauthResponse = DuoManager.Preauthentication(this.txtAccount.Text, NetworkUtils.GetPublicIPAddress(), string.Empty);
			if (preauthResponse.Status != DuoStatus.Ok)
			{
				UIManager.ShowErrorMessage(MsgResources.UnableToConnectToDuo);
				return;
			}

			if (preauthResponse.DuoPreAuthResult == DuoPreAuthResult.Enroll)
			{
				enrollUrl = preauthResponse.EnrollPortalUrl;
				this.stack.SetVisibleChildFull("notEnrolled", Gtk.StackTransitionType.None);
			}
			else if (preauthResponse.DuoPreAuthResult == DuoPreAuthResult.Auth)
			{
				ShowDevices(preauthResponse.Devices);
				// selectedDevice is still null when the device list was empty or the chooser was
				// dismissed, and in both cases the dialog cancels.
				if (this.selectedDevice == null)
				{
					this.Respond(Gtk.ResponseType.Cancel);
					this.Hide();
					return;
				}
			}
			else if (preauthResponse.DuoPreAuthResult == DuoPreAuthResult.Deny)
			{
				UIManager.ShowWarningMessage(MsgResources.StatusUserDeny);
				this.Respond(Gtk.ResponseType.Cancel);
				this.Hide();
				return;
			}
			else if (preauthResponse.DuoPreAuthResult == DuoPreAuthResult.Allow)
			{
				// AllowWithout2FA tells the caller that Duo accepted the user without a second
				// factor.
				AllowWithout2FA = true;
				UIManager.ShowMessage(MsgResources.UserAutomaticAccepted);
				this.Respond(Gtk.ResponseType.Ok);
				this.Hide();
				return;
			}
			SetControlStates();
		}

		/// <summary>
		/// Enables each method button only if the device lists that capability. After a failed
		/// attempt, this call also re-enables the button that OnDuoPush, OnSendSMS or OnPhone
		/// disabled. Devices of type "token" get the hardware-token passcode label.
		/// </summary>
		private void SetSelectedDevice(DuoDevice device)
		{
			lblDevice.Text = device.DisplayName;
			butDuoPush.Sensitive = device.CapabilitiesType.Contains(DuoCapability.Push);
			butPhone.Sensitive = device.CapabilitiesType.Contains(DuoCapability.Call);
			butSendSMS.Sensitive = device.CapabilitiesType.Contains(DuoCapability.Sms);
			lblPasscode.Text = device.Type == "token" ? UIResources.lblHardwareTokenPasscode : UIResources.lblPasscode;
		}

		/// <summary>
		/// An empty or null list switches to the noDevice page and sets noDevicesFound. One device
		/// is taken directly. Several devices open a modal chooser; dismissing it keeps the
		/// previous selectedDevice, which is null on the first call.
		/// </summary>
		private void ShowDevices(List<DuoDevice> devices)
		{
			if (devices == null || devices.Count == 0)
			{
				this.stack.SetVisibleChildFull("noDevice", Gtk.StackTransitionType.None);
				butValidate.Sensitive = false;
				noDevicesFound = true;
				return;
			}

			this.stack.SetVisibleChildFull("button", Gtk.StackTransitionType.None);
			SetControlStates();

			if (devices.Count > 1)
			{
				using (var chooseDevice = new DuoChooseDeviceWindow(devices))
				{
					if (chooseDevice.Run() != (int)Gtk.ResponseType.Ok)
					{
						lblDevice.Text = UIResources.lblNoSelectedDevice;
						return;
					}
					this.selectedDevice = chooseDevice.SelectedDevice;
				}
			}
			else
			{
				this.selectedDevice = devices[0];
			}

			SetSelectedDevice(this.selectedDevice);
		}

		/// <summary>
		/// Ignored while either worker runs or no device is selected. The start request itself
		/// blocks the UI thread; only the status polling is moved to duoAuthenticationWorker. A
		/// null response or empty TxID reports failure and restores the buttons through
		/// SetSelectedDevice.
		/// </summary>
		private void AuthenticateByAsync(DuoCapability capability)
		{
			if (this.worker.IsBusy || this.duoAuthenticationWorker.IsBusy || this.selectedDevice == null)
			{
				return;
			}

			var ipAddress = NetworkUtils.GetPublicIPAddress();
			DuoAuthenticationResponse authResponse;
			switch (capability)
			{
				case DuoCapability.Call:
					authResponse = DuoManager.AuthenticationByPhone(this.AccountName, this.selectedDevice.Device, ipAddress, true);
					break;
				case DuoCapability.Push:
					authResponse = DuoManager.AuthenticationByPush(this.AccountName, this.selectedDevice.Device, ipAddress, true);
					break;
				case DuoCapability.Sms:
					authResponse = DuoManager.AuthenticationBySms(this.AccountName, this.selectedDevice.Device, ipAddress, true);
					break;
				default:
					return;
			}

			if (string.IsNullOrEmpty(authResponse?.TxID))
			{
				UIManager.ShowErrorMessage(MsgResources.UnableToValidateYourDuo);
				SetSelectedDevice(this.selectedDevice);
				return;
			}

			SelectedCapability = capability;
			txid = authResponse.TxID;
			duoAuthenticationWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Runs on the worker thread. The first status request comes only after a one-second sleep.
		/// For example, if the user approves after four seconds, the status is queried about four
		/// times before the loop exits.
		/// </summary>
		private void DuoAuthenticationDoWork(object sender, DoWorkEventArgs e)
		{
			while (this.duoAuthenticationStatusResponse == null || this.duoAuthenticationStatusResponse.AuthenticationStatusResult == DuoAuthenticationStatus.Waiting)
			{
				if (this.duoAuthenticationWorker.CancellationPending)
				{
					e.Cancel = true;
					return;
				}

				Thread.Sleep(1000);
				duoAuthenticationStatusResponse = DuoManager.AuthenticationStatus(txid);
			}
		}

		/// <summary>
		/// Allow closes the dialog with Ok. Deny shows a message and re-enables the buttons unless
		/// tries are exhausted. Any other final status leaves the dialog open with no message.
		/// </summary>
		private void DuoAuthenticationCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (!e.Cancelled)
			{
				if (this.duoAuthenticationStatusResponse.AuthenticationStatusResult == DuoAuthenticationStatus.Allow)
				{
					this.Respond(Gtk.ResponseType.Ok);
					this.Hide();
					return;
				}
				else if (duoAuthenticationStatusResponse.AuthenticationStatusResult == DuoAuthenticationStatus.Deny && this.duoAuthenticationStatusResponse.AuthenticationStatusAttempt != DuoAuthenticationStatusAttempt.ExceedTries)
				{
					UIManager.ShowMessage(MsgResources.UnableToValidateYourDuo);
					SetSelectedDevice(this.selectedDevice);
				}
			}

			// This reset also runs after cancellation, so a later AuthenticateByAsync never sees a
			// stale result.
			this.duoAuthenticationStatusResponse = null;
			this.txid = string.Empty;
		}

		/// <summary>
		/// The argument is the account text that OnEnroll passed in. The loop preauthenticates
		/// every second until the account can authenticate with at least one device.
		/// </summary>
		private void WorkerDoWork(object sender, DoWorkEventArgs args)
		{
			var account = (string)args.Argument;
			bool exit = false;
			while (!exit)
			{
				if (this.worker.CancellationPending)
				{
					args.Cancel = true;
					return;
				}

				Thread.Sleep(1000);
				var ipAddress = NetworkUtils.GetPublicIPAddress();
				var preauthResponse = DuoManager.Preauthentication(account, ipAddress, string.Empty);
				if (preauthResponse.DuoPreAuthResult == DuoPreAuthResult.Auth && preauthResponse.Devices.Count > 0)
				{
					//quick bypass to wait for duo backend to be synchronized
					Thread.Sleep(5000);
					preauthResponse = DuoManager.Preauthentication(account, ipAddress, string.Empty);
					// The devices come from the second query, which may still be empty.
					// ShowDevices handles an empty list by showing the noDevice page.
					returnDevices = preauthResponse.Devices;
					exit = true;
				}
			}
		}

		private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
		{
			// Skipped after cancellation, because the window may already be destroyed.
			if (!args.Cancelled)
			{
				this.ShowDevices(returnDevices);
			}
		}

		private void OnShown(object sender, EventArgs args)
		{
			// LoadData may close the dialog through Respond and Hide before SetControlStates runs.
			LoadData();
			SetControlStates();
		}

		private void OnDuoPush(object sender, EventArgs args)
		{
			// The pressed button is disabled to prevent a second request. SetSelectedDevice
			// re-enables it if the attempt fails.
			lblDuoPush.Text = UIResources.butSending + "...";
			butDuoPush.Sensitive = false;
			this.AuthenticateByAsync(DuoCapability.Push);
		}

		private void OnSendSMS(object sender, EventArgs args)
		{
			lblSendSMS.Text = UIResources.lblSent;
			butSendSMS.Sensitive = false;
			this.AuthenticateByAsync(DuoCapability.Sms);
		}

		private void OnPhone(object sender, EventArgs args)
		{
			lblPhone.Text = UIResources.butCalling + "...";
			butPhone.Sensitive = false;
			this.AuthenticateByAsync(DuoCapability.Call);
		}

		private void OnEnroll(object sender, EventArgs args)
		{
			// The enrollment page opens in the desktop's default handler through xdg-open.
			Process.Start("xdg-open", enrollUrl);
			if (this.enrollOnlyMode)
				return;
			// BackgroundWorker.RunWorkerAsync throws if the worker is already running, so repeated
			// clicks only reopen the page.
			if (this.worker.IsBusy)
			{
				return;
			}

			worker.RunWorkerAsync(this.txtAccount.Text);
		}

		/// <summary>
		/// The checks run in this order: enroll-only rejects, configure-later accepts without
		/// checking anything, then an empty passcode is refused. Only after these does a blocking
		/// passcode check run, and only an Allow status closes the dialog with Ok.
		/// </summary>
		private void OnValidate(object sender, EventArgs args)
		{
			if (this.enrollOnlyMode)
			{
				this.Respond(Gtk.ResponseType.Reject);
				this.Hide();
				return;
			}

			if (this.chkPreConfigured.Visible && this.chkPreConfigured.Active)
			{
				this.CanConfigureLater = true;
				this.Respond(Gtk.ResponseType.Ok);
				this.Hide();
				return;
			}

			if (string.IsNullOrEmpty(txtPasscode.Text))
			{
				UIManager.ShowValidationMessage(MsgResources.ThePasscodeIsRequired);
				return;
			}

			var ipAddress = NetworkUtils.GetPublicIPAddress();
			var authResponse = DuoManager.AuthenticationByPasscode(this.AccountName, txtPasscode.Text, ipAddress, false);
			if (authResponse == null || authResponse.AuthenticationStatus != DuoAuthenticationStatus.Allow)
			{
				UIManager.ShowErrorMessage(MsgResources.UnableToValidateYourDuo);
				return;
			}

			this.Respond(Gtk.ResponseType.Ok);
			this.Hide();
		}

		private void OnConfigureLaterToggle(object sender, EventArgs args)
		{
			this.SetControlStates();
		}
	}
}
