/*
 * Connects the library's out-of-band second-factor prompts to a modal dialog. Each override fills
 * the shared Form with a message and the allowed buttons, and for the method choice it also fills
 * the device names. It then runs the form through invokingTask.InvokeAndWait and maps the button
 * string left in Form.Answer to a Ui.Answer. Form must be assigned before any prompt arrives, as
 * OpenVault in TrueKeyUIWindow does before it passes this object to Vault.Open. Form.Answer is
 * cleared to null after each read, so a later prompt never sees an earlier click.
 */
namespace Client.Windows.TrueKey
{
    using System;
    using Core;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using PasswordManagerAccess.Common;
    using PasswordManagerAccess.TrueKey;

    public class TrueKeyUI : Ui
    {
        /// <summary>
        /// These are the button identifiers that TrueKeyUIWindow's click handlers write into its
        /// Answer and that the prompts below compare against. DEVICE means a push to the device
        /// chosen in the combo box.
        /// </summary>
        public const string CANCEL = "cancel";
        public const string CHECK = "check";
        public const string DEVICE = "device0";
        public const string EMAIL = "email";
        public const string RESEND = "resend";
        private readonly InvokingTask invokingTask;

        public TrueKeyUI(InvokingTask invokingTask)
        {
            this.invokingTask = invokingTask;
        }

        public TrueKeyUIWindow Form { get; set; }

        public override Answer AskToChooseOob(string[] names, string email, Answer[] validAnswers)
        {
            return this.invokingTask.InvokeAndWait(() =>
            {
                var labelText = MsgResources.PleaseChooseTheTwoFactorAuthenticationMethod + "\n\n";
                var pushMessageLabelText = MsgResources.PushMessageAPushMessageWillBeSentToTheSelectedDevice + "\n\n";
                var emailMessageText = string.Format(MsgResources.VerificationEmailAVerificationEmailWillBeSentToX, email);

                this.Form.ChangeLabelText(labelText + pushMessageLabelText + emailMessageText);
                this.Form.SetButtonsStates(validAnswers);
                this.Form.SetDevices(names);

                this.Form.Run();

                var ans = this.Form.Answer;
                this.Form.Answer = null;

                // Any value other than email or device lands on the default branch, which closes
                // the form and answers Check. That includes CANCEL, CHECK and a null left by a
                // dialog closed without a click.
                switch (ans)
                {
                    case EMAIL: return Answer.Email;

                    case DEVICE:
                        // Device is the combo's zero-based Active plus one, so the decrement
                        // restores the row index. For example, the third row gives Device 3, index
                        // 2 and the answer Device0 + 2.
                        var index = this.Form.Device;
                        index--;
                        return (Answer)((int)Answer.Device0 + Convert.ToInt32(index));

                    default:
                        this.Form.Close();
                        return Answer.Check;
                }
            });
        }

        public override Answer AskToWaitForEmail(string email, Answer[] validAnswers)
        {
            return this.invokingTask.InvokeAndWait(() =>
            {
                this.Form.ChangeLabelText(string.Format(MsgResources.AVerificationEmailHasBeenSentToXPleaseCheckYourInboxConfirmAndThenpressOk, email));
                this.Form.SetButtonsStates(validAnswers);
                this.Form.Run();

                string ans = this.Form.Answer;
                this.Form.Answer = null;

                // Only RESEND keeps the form open for another round. Every other answer closes it
                // and returns Check.
                if (ans == RESEND)
                {
                    return Answer.Resend;
                }
                else
                {
                    this.Form.Close();
                    return Answer.Check;
                }
            });
        }

        public override Answer AskToWaitForOob(string name, string email, Answer[] validAnswers)
        {
            return this.invokingTask.InvokeAndWait(() =>
            {
                this.Form.ChangeLabelText(string.Format(MsgResources.APushMessageHasBeenSentToXPleaseCheckYourDeviceConfirmAndThenPressOk, name, email));
                this.Form.SetButtonsStates(validAnswers);
                this.Form.Run();

                var ans = this.Form.Answer;
                this.Form.Answer = null;

                switch (ans)
                {
                    case EMAIL: return Answer.Email;

                    case RESEND:
                        return Answer.Resend;

                    default:
                        this.Form.Close();
                        return Answer.Check;
                }
            });
        }
    }
}
