/*
 * Connects the PasswordManagerAccess TrueKey client to this application. The storage class keeps
 * the device ID and token in the application options, and the Ui subclass answers the client's
 * two-factor prompts through one shared dialog. Each prompt runs inside the InvokingTask and waits
 * for its result. It fills the dialog's label, buttons and devices, shows it modally, then reads
 * and clears its Answer string and maps it to an Answer value. Form must be set before any prompt
 * runs.
 */
using Core;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using PasswordManagerAccess.Common;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class TrueKeySecureStorage : ISecureStorage
	{
		/// <summary>
		/// Only "device" and "token" are mapped; any other name returns the empty string.
		/// </summary>
		public string LoadString(string name)
		{
			var value = string.Empty;

			switch (name)
			{
				case "device":
					value = OptionManager.Options.TrueKeyDeviceID;
					break;
				case "token":
					value = OptionManager.Options.TrueKeyDeviceToken;
					break;
			}

			return value;
		}

		/// <summary>
		/// Saves the options after every call, even for a name that matches no case, which changes
		/// nothing but still triggers a save.
		/// </summary>
		public void StoreString(string name, string value)
		{
			switch (name)
			{
				case "device":
					OptionManager.Options.TrueKeyDeviceID = value;
					break;
				case "token":
					OptionManager.Options.TrueKeyDeviceToken = value;
					break;
			}

			OptionManager.SaveOptions(false);
		}
	}

	public class TrueKeyUI : PasswordManagerAccess.TrueKey.Ui
	{
		/// <summary>
		/// Strings compared against Form.Answer after the dialog closes; DEVICE is the answer for
		/// any device choice, and the chosen index comes from Form.Device.
		/// </summary>
		public const string CANCEL = "cancel";
		public const string CHECK = "check";
		public const string DEVICE = "device0";
		public const string EMAIL = "email";
		public const string RESEND = "resend";

		private readonly InvokingTask _invokingTask;
		private TrueKeyUIViewController _form;
		public TrueKeyUIViewController Form { get { return _form; } set { _form = value; } }

		public TrueKeyUI(InvokingTask invokingTask)
		{
			_invokingTask = invokingTask;
		}

		public override PasswordManagerAccess.TrueKey.Ui.Answer AskToChooseOob(string[] names, string email, PasswordManagerAccess.TrueKey.Ui.Answer[] validAnswers)
		{
			return _invokingTask.InvokeAndWait(() =>
			{
				string firstInstructionLabel = Properties.MsgResources.PleaseChooseTheTwoFactorAuthenticationMethod + ":";
				string pushMessageLabelText = Properties.MsgResources.PushMessageAPushMessageWillBeSentToTheSelectedDevice + ":";
				string emailLabelText = string.Format(Properties.MsgResources.VerificationEmailAVerificationEmailWillBeSentToX, email);

				Form.ChangeLabelText(firstInstructionLabel + pushMessageLabelText + emailLabelText);
				Form.SetButtonsStates(validAnswers);
				Form.SetDevices(names);
				Form.ShowDialog();

				string answer = Form.Answer;

				// Cleared so the next prompt on the same dialog does not read this answer.
				Form.Answer = null;

				switch (answer)
				{
					case EMAIL:
						return PasswordManagerAccess.TrueKey.Ui.Answer.Email;
					case DEVICE:
						var index = Form.Device;
						// Form.Device is decremented before it offsets Device0, so a Device of 1
						// gives Device0 and 2 gives the next enum value.
						index--;
						return Answer.Device0 + index;
					// Any other answer, including null when the dialog closed without one, closes
					// the form and returns Check.
					default:
						Form.Close();
						return PasswordManagerAccess.TrueKey.Ui.Answer.Check;
				}
			});
		}

		public override PasswordManagerAccess.TrueKey.Ui.Answer AskToWaitForEmail(string email, PasswordManagerAccess.TrueKey.Ui.Answer[] validAnswers)
		{
			return _invokingTask.InvokeAndWait(() =>
			{
				Form.ChangeLabelText(string.Format(Properties.MsgResources.AVerificationEmailHasBeenSentToXPleaseCheckYourInboxConfirmAndThenpressOk, email));
				Form.SetButtonsStates(validAnswers);

				var res = Form.ShowDialog();

				string answer = Form.Answer;
				Form.Answer = null;

				switch (answer)
				{
					case CHECK:
						Form.Close();
						return PasswordManagerAccess.TrueKey.Ui.Answer.Check;
					case RESEND:
						return PasswordManagerAccess.TrueKey.Ui.Answer.Resend;
					default:
						Form.Close();
						return PasswordManagerAccess.TrueKey.Ui.Answer.Check;
				}
			});
		}

		public override PasswordManagerAccess.TrueKey.Ui.Answer AskToWaitForOob(string name, string email, PasswordManagerAccess.TrueKey.Ui.Answer[] validAnswers)
		{
			return _invokingTask.InvokeAndWait(() =>
			{
				Form.ChangeLabelText(string.Format(Properties.MsgResources.APushMessageHasBeenSentToXPleaseCheckYourDeviceConfirmAndThenPressOk, name, email));
				Form.SetButtonsStates(validAnswers);

				var res = Form.ShowDialog();

				string answer = Form.Answer;
				Form.Answer = null;

				switch (answer)
				{
					case CHECK:
						Form.Close();
						return PasswordManagerAccess.TrueKey.Ui.Answer.Check;
					// Email and Resend return without closing the dialog; only Check and the
					// default case close it.
					case EMAIL:
						return PasswordManagerAccess.TrueKey.Ui.Answer.Email;
					case RESEND:
						return PasswordManagerAccess.TrueKey.Ui.Answer.Resend;
					default:
						Form.Close();
						return PasswordManagerAccess.TrueKey.Ui.Answer.Check;
				}
			});
		}
	}
}
