/*
 * Hosts the TrueKey login dialog and drives the vault open. OpenVault pairs this window with a
 * TrueKeyUI, runs Vault.Open on an InvokingTask and stores the result in Vault; if the open
 * throws, it stores null and logs and shows the error. During that call the TrueKeyUI prompts
 * reuse this dialog: they set its text, enabled buttons and device list, then read the button
 * string that each click handler leaves in Answer. The device id and token that the library stores
 * go through TrueKeySecureStorage into the application options.
 */
namespace Client.Windows.TrueKey
{
    using System;
    using Core;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.Utils;
    using Client.Helpers;
    using Client.Windows;
    using PasswordManagerAccess.Common;
    using PasswordManagerAccess.TrueKey;
    using Gtk;
    using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

    public class TrueKeyUIWindow : BaseModalDialog
    {
        // Widgets
        #pragma warning disable CS0649, CS8618
        [Builder.Object]
        private readonly Label lblText;

        [Builder.Object]
        private readonly Button butOk;

        [Builder.Object]
        private readonly Button butEmail;

        [Builder.Object]
        private readonly Button butResend;

        [Builder.Object]
        private readonly Button butPushToDevice;

        [Builder.Object]
        private readonly ComboBox cbDevices;

        [Builder.Object]
        private readonly ListStore storeDevices;

        private readonly CredentialsConnection connection;

        public TrueKeyUIWindow(CredentialsConnection credentialsConnection) : this(credentialsConnection, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Answer starts as CANCEL, and TrueKeyUI resets it to null after each read.
        /// </summary>
        public string Answer { get; set; } = TrueKeyUI.CANCEL;

        private TrueKeyUIWindow(CredentialsConnection credentialsConnection, Builder builder) : base(builder.GetRawOwnedObject("TrueKeyUIWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = credentialsConnection;
        }

        public Vault Vault { get; set; }

        public int Device
        {
            // This is the one-based position of the selected device. It is 0 when nothing is
            // selected, because Active is -1 then.
            get { return this.cbDevices.Active + 1; }
        }

        public void Close()
        {
            // Hide and Dispose are handed to ThreadManager.Invoke rather than called inline. After
            // this the window is disposed and must not be reused.
            ThreadManager.Invoke(() =>
            {
                this.Hide();
                this.Dispose();
            }, false, false);
        }

        public void OpenVault()
        {
            var task = new InvokingTask();
            var ui = new TrueKeyUI(task);

            task.RunAndWait(() =>
            {
                try
                {
                    // The TrueKeyUI needs the form before Vault.Open runs, because its prompt
                    // methods use Form directly.
                    ui.Form = this;
                    this.Vault = Vault.Open(this.connection.TrueKeyEmail, this.connection.TrueKeyPassword, ui, new TrueKeySecureStorage());
                }
                catch (Exception e)
                {
                    // A failed open leaves Vault null rather than holding an older vault. The
                    // window is hidden, and the error is logged and shown through
                    // task.InvokeAndWait.
                    this.Vault = null;
                    task.InvokeAndWait(() =>
                    {
                        this.Hide();
                        LogManager.LogSilentError(e, true);
                        UIManager.ShowErrorMessage(MsgResources.AnErrorOccured + "\n\n" + e.Message);
                    });
                }
            });
        }

        public void SetButtonsStates(Ui.Answer[] answers)
        {
            // Every control is disabled first, so only the answers the library currently accepts
            // end up enabled. For example, {Check, Resend} enables OK and Resend, while Email, the
            // push button and the device list stay off. Only Device0 maps to the push controls;
            // other answer values enable nothing.
            this.butOk.Sensitive = false;
            this.butEmail.Sensitive = false;
            this.butResend.Sensitive = false;
            this.butPushToDevice.Sensitive = false;
            this.cbDevices.Sensitive = false;

            foreach (var answer in answers)
            {
                switch (answer)
                {
                    case Ui.Answer.Check:
                        this.butOk.Sensitive = true;
                        break;
                    case Ui.Answer.Email:
                        this.butEmail.Sensitive = true;
                        break;
                    case Ui.Answer.Resend:
                        this.butResend.Sensitive = true;
                        break;
                    case Ui.Answer.Device0:
                        this.butPushToDevice.Sensitive = true;
                        this.cbDevices.Sensitive = true;
                        break;
                }
            }
        }

        public void SetDevices(string[] devices)
        {
            // Active is reset before refilling so that no old row stays selected. An empty list
            // leaves Active at -1; otherwise the first device is preselected.
            this.storeDevices.Clear();
            this.cbDevices.Active = -1;

            foreach (string device in devices)
            {
                this.storeDevices.AppendValues(device);
            }

            if (devices.Length < 1)
            {
                return;
            }

            this.cbDevices.Active = 0;
        }

        public void ChangeLabelText(string text)
        {
            this.lblText.Text = text;
        }

        private void OnOk(object sender, EventArgs args)
        {
            this.Answer = TrueKeyUI.CHECK;
            // OK and Cancel end the dialog with their own response types. The email, push and
            // resend handlers below respond with None, and TrueKeyUI tells them apart only through
            // Answer.
            this.Respond(ResponseType.Ok);
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Answer = TrueKeyUI.CANCEL;
            this.Respond(ResponseType.Cancel);
        }

        private void OnEmail(object sender, EventArgs args)
        {
            this.Answer = TrueKeyUI.EMAIL;
            this.Respond(ResponseType.None);
        }

        private void OnPushToDevice(object sender, EventArgs args)
        {
            this.Answer = TrueKeyUI.DEVICE;
            this.Respond(ResponseType.None);
        }

        private void OnResend(object sender, EventArgs args)
        {
            this.Answer = TrueKeyUI.RESEND;
            this.Respond(ResponseType.None);
        }

        /// <summary>
        /// Maps the library's storage names onto application options: "id" goes to TrueKeyDeviceID
        /// and "token" goes to TrueKeyDeviceToken. Other names load as an empty string and store
        /// nothing.
        /// </summary>
        private class TrueKeySecureStorage : ISecureStorage
        {
            public string LoadString(string name)
            {
                string value = string.Empty;

                switch (name)
                {
                    case "id":
                        value = OptionManager.Options.TrueKeyDeviceID;
                        break;
                    case "token":
                        value = OptionManager.Options.TrueKeyDeviceToken;
                        break;
                    default:
                        // do not throw here
                        break;
                }

                return value;
            }

            public void StoreString(string name, string value)
            {
                switch (name)
                {
                    case "id":
                        OptionManager.Options.TrueKeyDeviceID = value;
                        break;
                    case "token":
                        OptionManager.Options.TrueKeyDeviceToken = value;
                        break;
                    default:
                        // do not throw here
                        break;
                }
                // Options are saved on every store call, even when the name matched neither case.
                OptionManager.SaveOptions();
            }
        }
    }
}
