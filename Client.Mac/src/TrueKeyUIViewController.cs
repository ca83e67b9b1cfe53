/*
 * Controller for the TrueKey sign-in dialog. OpenVault runs Vault.Open inside an InvokingTask and
 * hands the library a TrueKeyUI whose Form is this controller, so the dialog is on hand while the
 * vault is opening. The public methods SetButtonsStates, SetDevices, ChangeLabelText and Close
 * update the dialog's state. The exported properties raise KVO notifications so bound controls
 * refresh, and the OK button's enabled state follows enableOK. Each button stores a fixed string
 * in Answer ("ok", "email", "resend", "push_to_device" or "cancel"). If opening fails, Vault is
 * left null and the error is logged and shown.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Core;
using Core.Environments;
using Core.Data;
using Core.Windows;
using PasswordManagerAccess.Common;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.RemoteDesktopManager.Business;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TrueKeyUIViewController")]
	public class TrueKeyUIViewController : BaseViewController
	{
		/// <summary>
		/// Supplies the TrueKeyEmail and TrueKeyPassword that OpenVault passes to Vault.Open.
		/// </summary>
		readonly CredentialsConnection _session;
		private string[] _devices;
		private bool _enableDeviceCombo;
		private bool _enableOK;
		private bool _enableEmail;
		private bool _enableResend;
		private bool _enableDeviceOption;
		private string _selectedDevice;
		private string _text;
		private PasswordManagerAccess.TrueKey.Vault _vault;
		private string _answer;
		public TrueKeyUIViewController(IntPtr handle) : base (handle) {}

		[Export("initWithCoder:")]
		public TrueKeyUIViewController(NSCoder coder) : base(coder) {}


		public TrueKeyUIViewController(CredentialsConnection connection) : base(UIResources.FrmTrueKeyUI_WizardTitle, NSBundle.MainBundle)
		{
			this._session = connection;
		}

		
		public new TrueKeyUIView View => (TrueKeyUIView)base.View;

		[Outlet]
		HeaderView headerView { get; set; }

		/// <summary>
		/// The setters in this and the following exported properties wrap the assignment in
		/// WillChangeValue/DidChangeValue with the exported key, so that bound controls see the
		/// change. Writing the backing field directly would leave the bindings stale.
		/// </summary>
		[Export("enableOK")]
		public bool EnableOK
		{
			get { return _enableOK; }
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
			get { return _enableEmail; }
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
			get {return _enableResend; }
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
			get { return _enableDeviceOption; }
			set
			{
				WillChangeValue("enablePushToDevice");
				_enableDeviceOption = value;
				DidChangeValue("enablePushToDevice");
			}
		}

		[Export("enableDeviceCombo")]
		public bool EnableDeviceCombo
		{
			get { return _enableDeviceCombo; }
			set
			{
				WillChangeValue("enableDeviceCombo");
				_enableDeviceCombo = value;
				DidChangeValue("enableDeviceCombo");
			}
		}

		[Export("selectedDevice")]
		public string SelectedDevice
		{
			get { return _selectedDevice; }
			set
			{
				WillChangeValue("selectedDevice");
				_selectedDevice = value;
				DidChangeValue("selectedDevice");
			}
		}

		public PasswordManagerAccess.TrueKey.Vault Vault
		{
			get { return _vault; }
			set { _vault = value; }
		}

		/// <summary>
		/// One-based position of the selected device, with 0 meaning no selection. For example,
		/// with Devices {"A","B"} and SelectedDevice "B", IndexOf returns 1, so the result is 2. A
		/// selection that is not in Devices gives -1 + 1 = 0.
		/// </summary>
		public int Device
		{
			get
			{
				if (SelectedDevice == null)
					return 0;

				return Array.IndexOf(Devices, SelectedDevice) + 1;
			}
		}

		[Export("devices")]
		public string[] Devices
		{
			get { return _devices; }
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
			get { return _text; }
			set
			{
				WillChangeValue("text");
				_text = value;
				DidChangeValue("text");
			}
		}

		public string Answer
		{
			get { return _answer; }
			set { _answer = value; }
		}

		/// <summary>
		/// Clears every flag first, so anything not named in answers ends up disabled. An empty
		/// array leaves all of them off, and repeated answers have no further effect. PushToDevice
		/// turns on both the push option and the device combo.
		/// </summary>
		public void SetButtonsStates(PasswordManagerAccess.TrueKey.Ui.Answer[] answers)
		{
			EnableOK = false;
			EnableEmail = false;
			EnableResend = false;
			EnabledPushToDevice = false;
			// Set through the property, so a KVO change is raised for enableDeviceCombo here and
			// below.
			EnableDeviceCombo = false;

			foreach (PasswordManagerAccess.TrueKey.Ui.Answer answer in answers)
			{
				if (answer == PasswordManagerAccess.TrueKey.Ui.Answer.Ok)
					EnableOK = true;

				if (answer == PasswordManagerAccess.TrueKey.Ui.Answer.Email)
					EnableEmail = true;

				if (answer == PasswordManagerAccess.TrueKey.Ui.Answer.Resend)
					EnableResend = true;

				if (answer == PasswordManagerAccess.TrueKey.Ui.Answer.PushToDevice)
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
			
			// The binding happens only when the controller is hosted in a dialog. It ties the OK
			// button's "enabled" to the enableOK key, so SetButtonsStates controls the button.
			if (DialogHost != null)
				DialogHost.OKButton.Bind("enabled".ToNSString(), this, "enableOK", ObjectHelper.NSDictionaryEmpty);
		}

		/// <summary>
		/// RunAndWait blocks the caller until Vault.Open returns or throws. Any exception sets
		/// Vault to null, and InvokeAndWait then logs it and shows an error message.
		/// </summary>
		public void OpenVault()
		{
			InvokingTask task = new InvokingTask();
			TrueKeyUI trueKeyUI = new TrueKeyUI(task);

			task.RunAndWait(() =>
			{
				try
				{
					// Set before Open so the TrueKeyUI has this controller available during the
					// sign-in steps.
					trueKeyUI.Form = this;
					Vault = PasswordManagerAccess.TrueKey.Vault.Open(_session.TrueKeyEmail, _session.TrueKeyPassword, trueKeyUI, new TrueKeySecureStorage());
				}
				catch(Exception ex)
				{
					Vault = null;

					task.InvokeAndWait(() =>
					{
						bool logged = LogManager.LogSilentError(ex);
						bool answer = Kernel.UIService.ShowErrorMessage(MsgResources.AnErrorOccured + " " + ex.Message);
					});
				}
			});
		}

		public void Close()
		{
			// Marshalled to the main thread because AppKit windows must be closed there, and this
			// call can come from the OpenVault task.
			NSApplication.SharedApplication.InvokeOnMainThread(() =>
			{
				DialogHost.Close();
			});
		}

		public void ChangeLabelText(string text)
		{
			Text = text;
		}

		/// <summary>
		/// Records "ok" as the dialog's answer.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			_answer = "ok";

			return true;
		}

		/// <summary>
		/// A null list is replaced by an empty array, so Devices is never set to null here. When
		/// the list has entries, the first one is preselected.
		/// </summary>
		public void SetDevices(string[] devices)
		{
			if (devices == null)
				devices = new string[0];

			Devices = devices;

			if (devices.Length > 0)
			{
				SelectedDevice = Devices[0];
			}
		}

		/// <summary>
		/// The action methods (email, push to device and resend) each set Answer before closing the
		/// dialog, so the answer is already in place once the dialog is gone.
		/// </summary>
		[Action("butEmailClick:")]
		void butEmailClick(NSObject sender)
		{
			Answer = "email";
			DialogHost.Close();
		}

		protected override bool OnBeforeCancelClick()
		{
			Answer = "cancel";

			return true;
		}

		[Action("butPushToDevice:")]
		void butPushToDevice(NSObject sender)
		{
			Answer = "push_to_device";
			DialogHost.Close();
		}

		[Action("butResendClick:")]
		void butResendClick(NSObject sender)
		{
			Answer = "resend";
			DialogHost.Close();
		}

		/// <summary>
		/// Disposes the header outlet and nulls it, so a second call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}
	}
}
