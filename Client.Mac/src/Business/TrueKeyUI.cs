/*
 * Answers the TrueKey library's two-factor prompts through one shared TrueKeyUIViewController, run
 * through the invoking task. Each override sets the dialog's label and enabled buttons, and the
 * device list when choosing a method. It then shows the dialog modally, reads and clears the
 * button string the dialog stored in Answer, and maps it to a library Answer. Form must be
 * assigned before any prompt arrives. Resend, check and device answers return without calling
 * Close, while cancel and unrecognized answers close the dialog.
 */
using System.Windows.Forms;
using PasswordManagerAccess.TrueKey;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class TrueKeyUI : PasswordManagerAccess.TrueKey.Ui
    {
        /// <summary>
        /// These are the button strings the dialog writes into Form.Answer. DEVICE stands for any
        /// device pick, and the chosen index is read separately from Form.Device.
        /// </summary>
        public const string CHECK = "check";
        public const string EMAIL = "email";
        public const string DEVICE = "device0";
        public const string RESEND = "resend";
        public const string CANCEL = "cancel";

        private readonly Core.InvokingTask _invokingTask;
        /// <summary>
        /// A single dialog is reused across all prompts, and each Ask method uses it directly, so
        /// it must be set first.
        /// </summary>
        private TrueKeyUIViewController _form;

        public TrueKeyUIViewController Form
        {
            get { return this._form; }
            set { this._form = value; }
        }

        public TrueKeyUI(Core.InvokingTask invokingTask)
        {
            this._invokingTask = invokingTask;
        }

        public override Answer AskToChooseOob(string[] names, string email, Answer[] validAnswers)
        {
            // The dialog work runs inside InvokeAndWait, and the Answer mapped in the lambda is
            // what the library receives.
            return this._invokingTask.InvokeAndWait(() =>
            {
                var lblPleaseChoose = Properties.MsgResources.PleaseChooseTheTwoFactorAuthenticationMethod + "\n";
                var lblPushMessage = Properties.MsgResources.PushMessageAPushMessageWillBeSentToTheSelectedDevice + "\n";
                var lblVerificationEmail = string.Format(Properties.MsgResources.VerificationEmailAVerificationEmailWillBeSentToX, email);

                Form.ChangeLabelText(lblPleaseChoose + lblPushMessage + lblVerificationEmail);
                Form.SetButtonsStates(validAnswers);
                Form.SetDevices(names);
                var dialogResult = Form.ShowDialog();

                string answer = Form.Answer;
                // Clearing Answer keeps one prompt's button value from being read again by the
                // next prompt on the reused dialog.
                Form.Answer = null;

                switch (answer)
                {
                    // When choosing a method, the check button selects email verification, so it
                    // maps to Answer.Email.
                    case CHECK:
                        return Answer.Email;
                    case DEVICE:
                        int i = Form.Device;
                        // Form.Device is treated as one-based: a value of 1 gives Answer.Device0,
                        // and 3 gives Device0 + 2.
                        i = i - 1;
                        return (Answer) (Answer.Device0 + i);
                    // Any other answer, including none, closes the dialog and returns
                    // Answer.Check.
                    default:
                        Form.Close();
                        return Answer.Check;
                }
            });
        }

        public override Answer AskToWaitForEmail(string email, Answer[] validAnswers)
        {
            return this._invokingTask.InvokeAndWait(() =>
            {
                Form.ChangeLabelText(string.Format(Properties.MsgResources.AVerificationEmailHasBeenSentToXPleaseCheckYourInboxConfirmAndThenpressOk, email));
                Form.SetButtonsStates(validAnswers);
                var dialogResult = Form.ShowDialog();

                string answer = Form.Answer;
                Form.Answer = null;

                switch (answer)
                {
                    case CANCEL:
                        Form.Close();
                        return Answer.Check;
                    // Resend returns without closing, leaving the dialog available for the prompt
                    // that follows.
                    case RESEND:
                        return Answer.Resend;
                    default:
                        Form.Close();
                        return Answer.Check;
                }
            });
        }

        public override Answer AskToWaitForOob(string name, string email, Answer[] validAnswers)
        {
            return this._invokingTask.InvokeAndWait(() =>
            {
                Form.ChangeLabelText(string.Format(Properties.MsgResources.APushMessageHasBeenSentToXPleaseCheckYourDeviceConfirmAndThenPressOk, name, email));
                Form.SetButtonsStates(validAnswers);
                var dialogResult = Form.ShowDialog();

                string answer = Form.Answer;
                Form.Answer = null;

                switch (answer)
                {
                    case CANCEL:
                        Form.Close();
                        return Answer.Check;
                    case RESEND:
                        return Answer.Resend;
                    // While waiting for a push message, the check button maps to Answer.Email,
                    // switching to email verification.
                    case CHECK:
                        return Answer.Email;
                    default:
                        Form.Close();
                        return Answer.Check;
                }
            });
        }
    }
}
