/*
 * Dialog controller that runs a TrueKey vault login and lets the login flow ask the user for
 * choices. OpenVault runs Vault.Open inside an InvokingTask and gives TrueKeyUI this controller as
 * its form. SetButtonsStates, SetDevices and ChangeLabelText update key-value-observed properties
 * that the view binds to. The user's choice comes back as a lowercase string in Answer: OK and
 * Cancel set it through the dialog host's hooks, while the email, resend and push buttons set it
 * and close the dialog themselves. Vault stays null after a failed open.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Controls;
using PasswordManagerAccess.TrueKey;
using Core;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    public partial class TrueKeyUIViewController : BaseViewController
    {
        /// <summary>
        /// Supplies the TrueKey email and password to Vault.Open. It is set only by the
        /// CredentialsConnection constructor.
        /// </summary>
        private readonly CredentialsConnection m_connection;
        private string[] _devices;
        private bool _enabledDeviceCombo;
        private bool _enableEmail;
        private bool _enableOK;
        private bool m_enabledPushToDevice;
        private bool _enableResend;
        private string _selectedDevice;
        private string _text;

        public TrueKeyUIViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TrueKeyUIViewController(NSCoder coder) : base(coder)
        {
        }

        public TrueKeyUIViewController(CredentialsConnection connection) : base("TrueKeyUIViewController", NSBundle.MainBundle)
        {
            m_connection = connection;
        }

        public new TrueKeyUIView View => (TrueKeyUIView)base.View;

        [Export("enableOK")]
        public bool EnableOK
        {
            get
            {
                return _enableOK;
            }
            set
            {
                WillChangeValue("enableOK");
                _enableOK = value;
                DidChangeValue("enableOK");
            }
        }

        [Export("enableEmail")]
        public bool EnableEmail
        {
            get
            {
                return _enableEmail;
            }
            set
            {
                WillChangeValue("enableEmail");
                _enableEmail = value;
                DidChangeValue("enableEmail");
            }
        }

        [Export("enableResend")]
        public bool EnableResend
        {
            get
            {
                return _enableResend;
            }
            set
            {
                WillChangeValue("enableResend");
                _enableResend = value;
                DidChangeValue("enableResend");
            }
        }

        [Export("enablePushToDevice")]
        public bool EnabledPushToDevice
        {
            get
            {
                return m_enabledPushToDevice;
            }
            set
            {
                WillChangeValue("enablePushToDevice");
                m_enabledPushToDevice = value;
                DidChangeValue("enablePushToDevice");
            }
        }

        [Export("enableDeviceCombo")]
        public bool EnableDeviceCombo
        {
            get
            {
                return _enabledDeviceCombo;
            }
            set
            {
                WillChangeValue("enableDeviceCombo");
                _enabledDeviceCombo = value;
                DidChangeValue("enableDeviceCombo");
            }
        }

        [Export("selectedDevice")]
        public string SelectedDevice
        {
            get
            {
                return _selectedDevice;
            }
            set
            {
                WillChangeValue("selectedDevice");
                _selectedDevice = value;
                DidChangeValue("selectedDevice");
            }
        }

        public Vault Vault { get; set; }

        /// <summary>
        /// Device number derived from SelectedDevice: 0 means none, otherwise the 1-based position
        /// in Devices.
        /// </summary>
        public int Device
        {
            get
            {
                if (SelectedDevice == null)
                {
                    return 0;
                }
                else
                {
                    // For Devices of {"a","b"} with "b" selected, IndexOf gives 1 and the result
                    // is 2. A value not in the array gives -1 + 1 = 0, the same as no selection.
                    return Array.IndexOf(Devices, SelectedDevice) + 1;
                }
            }
        }

        [Export("devices")]
        public string[] Devices
        {
            get
            {
                return _devices;
            }
            set
            {
                WillChangeValue("devices");
                _devices = value;
                DidChangeValue("devices");
            }
        }

        [Export("text")]
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                WillChangeValue("text");
                _text = value;
                DidChangeValue("text");
            }
        }

        public string Answer { get; set; }

        /// <summary>
        /// Each flag is cleared first, so a button left from an earlier prompt does not stay
        /// enabled; an empty answers array leaves all five disabled.
        /// </summary>
        public void SetButtonsStates(Ui.Answer[] answers)
        {
            EnableOK = false;
            EnableEmail = false;
            EnableResend = false;
            EnabledPushToDevice = false;
            // The property is set, so observers bound to "enableDeviceCombo" get a change
            // notification here.
            EnableDeviceCombo = false;

            foreach(var answer in answers)
            {
                if (answer == Ui.Answer.OK)
                {
                    EnableOK = true;
                }

                if (answer == Ui.Answer.EmailMe)
                {
                    EnableEmail = true;
                }

                if (answer == Ui.Answer.Resend)
                {
                    EnableResend = true;
                }

                // A push-to-device answer enables both the push button and the device combo, since
                // a device has to be chosen to push to.
                if (answer == Ui.Answer.PushToDevice)
                {
                    EnabledPushToDevice = true;
                    EnableDeviceCombo = true;
                }
            }
        }

        public override void ViewDidLoad()
        {
            headerView.Title = UIResources.FrmTrueKeyUI_WizardTitle;
            headerView.Image = ImageResources.RibbonLockLarge;

            // Ties the host's OK button enabled state to enableOK, so SetButtonsStates also
            // decides whether OK can be clicked. The null-conditional skips the binding when there
            // is no host.
            DialogHost?.OKButton.Bind("enabled".ToNSString(), this, "enableOK", ObjectHelper.NSDictionaryEmpty);
        }

        public void OpenVault()
        {
            // The vault is opened through an InvokingTask that TrueKeyUI also holds, so the login
            // flow has a task handle to go through for its prompts.
            var backgroundTask = new InvokingTask();
            var trueKeyUI = new TrueKeyUI(backgroundTask);

            backgroundTask.RunAndWait(() =>
            {
                try
                {
                    // Gives TrueKeyUI this controller as its form before Vault.Open starts using
                    // it.
                    trueKeyUI.Form = this;
                    Vault = Vault.Open(m_connection.TrueKeyEmail, m_connection.TrueKeyPassword, trueKeyUI, new TrueKeySecureStorage());
                }
                catch (System.Exception ex)
                {
                    // Any failure clears Vault. The error is logged and shown through the task's
                    // InvokeAndWait, and nothing is rethrown to the caller.
                    this.Vault = null;
                    backgroundTask.InvokeAndWait(() =>
                    {
                        LogManager.LogSilentError(ex, true);
                        UIManager.ShowErrorMessage(MsgResources.AnErrorOccured + "\r\n" + ex.Message);
                    });
                }
            });
        }

        public void Close()
        {
            // Marshals the close onto the main thread, so Close can be called from the thread
            // running the vault task.
            NSApplication.SharedApplication.InvokeOnMainThread(() =>
            {
                DialogHost.Close();
            });

        }

        public void ChangeLabelText(string text)
        {
            Text = text;
        }

        public override bool OnBeforeOKClick()
        {
            // Returning true lets the OK click go ahead once Answer is recorded.
            Answer = "ok";

            return true;
        }

        public void SetDevices(string[] devices)
        {
            // A null list becomes an empty array, so Devices is never null after this call.
            if (devices == null)
            {
                devices = new string[0];
            }

            Devices = devices;

            // The first device is preselected when there is one. An empty list leaves
            // SelectedDevice at its previous value.
            if (devices.Length != 0)
            {
                SelectedDevice = Devices[0];
            }
        }

        protected override bool OnBeforeCancelClick()
        {
            Answer = "cancel";
            return true;
        }

        /// <summary>
        /// These buttons are not the host's OK or Cancel, so each one records its answer and closes
        /// the dialog host directly.
        /// </summary>
        partial void butEmailClick(NSObject sender)
        {
            Answer = "email";
            this.DialogHost.Close();
        }

        partial void butPushToDevice(NSObject sender)
        {
            Answer = "pushtodevice";
            this.DialogHost.Close();
        }

        partial void butResendClick(NSObject sender)
        {
            Answer = "resend";
            this.DialogHost.Close();
        }
    }
}
