/*
 * Runs Duo second-factor sign-in for one chosen device inside a modal dialog. The push, SMS and
 * phone buttons store the chosen capability in selectedCapability and start a BackgroundWorker.
 * Its DoWork starts the request through DuoManager, then polls the status until the answer is no
 * longer Waiting. RunWorkerCompleted reads the last status, sets IsAllowed and closes with Ok on
 * Allow. The passcode path calls DuoManager directly from OnValidate instead. Callers read
 * AccountName, IsAllowed and Passcode after the dialog responds; a None response means the user
 * picked another method.
 */
using System;
using System.ComponentModel;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Builder = Gtk.Builder;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client.Windows.TwoFactorAuthentication
{
    public class DuoAuthenticationWindow : BaseModalDialog
    {
        #pragma warning disable CS0649
        /// <summary>
        /// These widgets are filled by builder.Autoconnect in the constructor from builder objects
        /// of the same name, and they stay null until then.
        /// </summary>
        [Builder.ObjectAttribute] private readonly Entry txtAccount;
        [Builder.ObjectAttribute] private readonly Label lblPasscode;
        [Builder.ObjectAttribute] private readonly Label lblDevice;
        [Builder.ObjectAttribute] private readonly Label lblDuoPush;
        [Builder.ObjectAttribute] private readonly Button butDuoPush;
        [Builder.ObjectAttribute] private readonly Label lblSendSMS;
        [Builder.ObjectAttribute] private readonly Button butSendSMS;
        [Builder.ObjectAttribute] private readonly Label lblPhone;
        [Builder.ObjectAttribute] private readonly Button butPhone;
        [Builder.ObjectAttribute] private readonly Entry txtPasscode;
        #pragma warning restore CS0169
        
        /// <summary>
        /// One worker is reused for every push, SMS or phone request. Cancellation is enabled so
        /// that OnDestroyed can stop the polling loop.
        /// </summary>
        private readonly BackgroundWorker worker = new BackgroundWorker();
        readonly DuoDevice selectedDevice;
        /// <summary>
        /// Written by DoWork on the worker thread and read by RunWorkerCompleted. It is reset to
        /// null at the start of each run, so a status from an earlier run is not read as the new
        /// result.
        /// </summary>
        DuoAuthenticationStatusResponse duoAuthenticationStatusResponse;
        /// <summary>
        /// Set by a button handler before RunWorkerAsync. DoWork reads it to choose which
        /// DuoManager call to make.
        /// </summary>
        DuoCapability selectedCapability;
        
        public DuoAuthenticationWindow(DuoDevice selectedDevice) : 
            this(selectedDevice, BuilderHelper.CreateBuilder()) {}

        /// <summary>
        /// Loads the dialog from the builder, binds widgets and handlers, then wires the worker.
        /// With no device, only the device label is set, and the three action buttons keep the
        /// sensitivity the builder layout gives them.
        /// </summary>
        private DuoAuthenticationWindow(DuoDevice selectedDevice, Builder builder) :
            base(builder.GetRawOwnedObject("DuoAuthenticationWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Destroyed += OnDestroyed;

            this.selectedDevice = selectedDevice;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += DoWork;
            worker.RunWorkerCompleted += RunWorkerCompleted;
           
            if (this.selectedDevice == null)
                this.lblDevice.Text = UIResources.lblNoSelectedDevice;
            else
                this.SetSelectedDevice(this.selectedDevice);
        }

        /// <summary>
        /// Output Account Name username.
        /// </summary>
        public string AccountName
        {
            get => txtAccount.Text;
            set => txtAccount.Text = value;
        }

        /// <summary>
        /// Output
        /// Determine if the authentication is allowed.
        /// </summary>
        public bool IsAllowed { get; set; }

        /// <summary>
        /// Output
        /// Passcode to use for the authentication.
        /// </summary>
        public string Passcode { get; set; }
        
        public RDMSLoginInfo RDMSLoginInfo { get; set; }
        
        /// <summary>
        /// Shows the device name and enables each action button only when the device lists that
        /// capability. For example, a device with Push and SMS leaves the phone button insensitive.
        /// Devices of type "token" get the hardware-token passcode label. RunWorkerCompleted also
        /// calls this after a worker error, to re-enable the buttons that the click handlers
        /// disabled.
        /// </summary>
        void SetSelectedDevice(DuoDevice device)
        {
            this.lblDevice.Text = device.DisplayName;

            this.butDuoPush.Sensitive = device.CapabilitiesType.Contains(DuoCapability.Push);
            this.butPhone.Sensitive = device.CapabilitiesType.Contains(DuoCapability.Phone);
            this.butSendSMS.Sensitive = device.CapabilitiesType.Contains(DuoCapability.SMS);

            lblPasscode.Text = device.Type == "token" ? UIResources.lblHardwareTokenPasscode : UIResources.lblPasscode;
        }
        
        /// <summary>
        /// Runs on the worker thread and receives the account name that RunWorkerAsync passed in
        /// args.Argument.
        /// </summary>
        private void DoWork(object sender, DoWorkEventArgs args)
        {
            DuoAuthenticationResponse duoAuthentication = null;
            var accountName = (string)args.Argument;
            this.duoAuthenticationStatusResponse = null;
            
            // If selectedCapability matches none of the three cases, duoAuthentication stays null
            // and the polling below is skipped.
            switch (this.selectedCapability)
            {
                case DuoCapability.Phone:
                {
                    duoAuthentication = DuoManager.AuthenticationByPhone(accountName, this.selectedDevice.Device, NetworkUtils.GetPublicIPAddress(), true);
                    break;
                }
                case DuoCapability.Push:
                {
                    duoAuthentication = DuoManager.AuthenticationByPush(accountName, this.selectedDevice.Device, NetworkUtils.GetPublicIPAddress(), true);
                    break;
                }
                case DuoCapability.SMS:
                {
                    duoAuthentication = DuoManager.AuthenticationBySms(accountName, this.selectedDevice.Device, NetworkUtils.GetPublicIPAddress(), false);
                    break;
                }
            }

            // Polling starts only when the request returned a transaction id. The loop queries the
            // status again and again and ends on the first status other than Waiting, or on
            // cancellation. Cancellation sets args.Cancel, so RunWorkerCompleted returns at once.
            if (!string.IsNullOrEmpty(duoAuthentication?.TxID))
            {
                while (this.duoAuthenticationStatusResponse == null || this.duoAuthenticationStatusResponse.AuthenticationStatusResult == DuoAuthenticationStatus.Waiting)
                {
                    if (worker.CancellationPending)
                    {
                        args.Cancel = true;
                        break;
                    }

                    this.duoAuthenticationStatusResponse = DuoManager.AuthenticationStatus(duoAuthentication.TxID);
                }
            }
        }
        
        /// <summary>
        /// Turns the worker's result into the dialog's outcome. A cancelled run, or a dialog
        /// without a device, changes nothing.
        /// </summary>
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            if (args.Cancelled)
                return;
            
            if (this.selectedDevice == null)
                return;

            // An exception thrown in DoWork arrives here. The device buttons are re-enabled so the
            // user can try again, and the message is shown.
            if (args.Error != null)
            {
                this.SetSelectedDevice(this.selectedDevice);
                UIManager.ShowWarningMessage(args.Error.Message);
                return;
            }

            // Allow sets IsAllowed and closes with Ok. Deny shows a warning only while the dialog
            // is still visible. Any other status, or no status at all, leaves the dialog open
            // without a message.
            if (this.duoAuthenticationStatusResponse != null && this.duoAuthenticationStatusResponse.AuthenticationStatusResult == DuoAuthenticationStatus.Allow)
            {
                IsAllowed = true;
                Respond(ResponseType.Ok);
                Hide();
            }
            else if (this.duoAuthenticationStatusResponse != null && this.duoAuthenticationStatusResponse.AuthenticationStatusResult == DuoAuthenticationStatus.Deny && Visible)
                UIManager.ShowWarningMessage(MsgResources.TheRequestHasExpiredOrHasBeenDenied);
        }

        /// <summary>
        /// Asks the worker to stop when the dialog is destroyed. The loop checks
        /// CancellationPending once before each status request.
        /// </summary>
        private void OnDestroyed(object sender, EventArgs e)
        {
            worker.CancelAsync();
        }
        
        /// <summary>
        /// Each action handler updates its label, disables its button and records the capability,
        /// then starts the worker. If the worker is already busy, no new request starts, but the
        /// label, the button and selectedCapability still change.
        /// </summary>
        private void OnDuoPush(object sender, EventArgs args)
        {
            this.lblDuoPush.Text = UIResources.butSending + "...";
            this.butDuoPush.Sensitive = false;
            this.selectedCapability = DuoCapability.Push;

            if (!worker.IsBusy)
                worker.RunWorkerAsync(AccountName);
        }

        private void OnSendSMS(object sender, EventArgs args)
        {
            this.lblSendSMS.Text = UIResources.lblSent;
            this.butSendSMS.Sensitive = false;
            this.selectedCapability = DuoCapability.SMS;

            if (!worker.IsBusy)
                worker.RunWorkerAsync(AccountName);
        }

        private void OnPhone(object sender, EventArgs args)
        {
            this.lblPhone.Text = UIResources.butCalling + "...";
            this.butPhone.Sensitive = false;
            // Calling also disables the SMS button; the push and SMS handlers leave the other
            // buttons alone.
            this.butSendSMS.Sensitive = false;
            this.selectedCapability = DuoCapability.Phone;

            if (!worker.IsBusy)
                worker.RunWorkerAsync(AccountName);
        }

        /// <summary>
        /// Closes with None rather than Ok, so the caller can tell a switch to another method from
        /// a finished check. IsAllowed keeps its current value.
        /// </summary>
        private void OnUseAlternate(object sender, EventArgs args)
        {
            Respond(ResponseType.None);
            Hide();
        }

        /// <summary>
        /// Checks the typed passcode synchronously on the UI thread. An empty passcode only shows a
        /// message and keeps the dialog open. Otherwise the dialog closes with Ok whatever the
        /// result. Only Allow sets IsAllowed and Passcode, and Deny shows a message first, so
        /// callers must test IsAllowed rather than the response.
        /// </summary>
        private void OnValidate(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(txtPasscode.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.ThePasscodeIsRequired);
                return;
            }

            var authenticationByPasscode = DuoManager.AuthenticationByPasscode(AccountName, txtPasscode.Text, NetworkUtils.GetPublicIPAddress(), false);
            if (authenticationByPasscode.AuthenticationStatus == DuoAuthenticationStatus.Allow)
            {
                IsAllowed = true;
                Passcode = txtPasscode.Text;
            }
            else if (authenticationByPasscode.AuthenticationStatus == DuoAuthenticationStatus.Deny)
                UIManager.ShowValidationMessage(MsgResources.UnableToValidateYourDuo);
                
            Respond(ResponseType.Ok);
            Hide();
        }
    }
}
