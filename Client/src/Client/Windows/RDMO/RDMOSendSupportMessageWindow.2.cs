/*
 * Collects an email, name, company, subject and message in a modal dialog, either for a support
 * message or for an error report. The caller loads an EmailInfo with LoadInControls and the user
 * edits it. OnOk validates through CanSaveFromControls before answering Ok, and SaveFromControls
 * writes the fields back into that same EmailInfo. Error-report mode hides the subject and the two
 * send-info boxes, drops the subject and message requirements, and stores the include-diagnostic
 * choice in the options.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows.RDMO
{
    public class RDMOSendSupportMessageWindow : BaseModalDialog
    {
        /// <summary>
        /// Assigned only in LoadInControls, so SaveFromControls depends on LoadInControls having
        /// run first.
        /// </summary>
        private EmailInfo emailInfo;
        
        #region Builder Controls

        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly CheckButton chkIncludeDiagnostic;
        [Builder.Object] private readonly CheckButton chkSendDataSourceInformation;
        [Builder.Object] private readonly CheckButton chkSendDiagnosticInformation;
        [Builder.Object] private readonly Entry txtCompanyName;
        [Builder.Object] private readonly Entry txtEmail;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly Entry txtSubject;
        [Builder.Object] private readonly TextView tvDetails;
        [Builder.Object] private readonly Label lblMessageLabel;
        [Builder.Object] private readonly Label lblTitle;
        [Builder.Object] private readonly Label lblSubject;

        #endregion
        
        public RDMOSendSupportMessageWindow(bool isErrorReport = false) : base()
        {
            this.IsErrorReport = isErrorReport;
            
            if (isErrorReport)
            {
                this.lblTitle.Text = UIResources.lblSendErrorMessageToDaldevel;
                this.lblMessageLabel.Text = UIResources.lblDetailsOfWhatYouWereDoing;
                this.chkSendDiagnosticInformation.Visible = false;
                this.chkSendDataSourceInformation.Visible = false;
                this.txtSubject.Visible = false;
                this.lblSubject.Visible = false;
                // The box starts from the stored option, and SaveFromControls writes the user's
                // choice back to it.
                this.chkIncludeDiagnostic.Active = OptionManager.Options.ErrorIncludeDiagnostic;
            }
            else
            {
                this.chkIncludeDiagnostic.Visible = false;
            }
        }

        /// <summary>
        /// Gates both send-info properties and the visibility of their boxes in SetControlStates; a
        /// ticked box counts only while this is true.
        /// </summary>
        public bool IncludeInfo { get; set; }
        
        public bool IsErrorReport { get; set; }

        public bool SendDataSourceInfo
        {
            get { return this.chkSendDataSourceInformation.Active && this.IncludeInfo; }
        }

        public bool SendDiagnostic
        {
            get { return this.chkSendDiagnosticInformation.Active && this.IncludeInfo; }
        }
        
        public void LoadInControls(EmailInfo info)
        {
            this.emailInfo = info;

            this.txtEmail.Text = info.Email;

            if (string.IsNullOrEmpty(this.emailInfo.CompanyName))
            {
                this.emailInfo.CompanyName = string.Empty;
            }

            // An index above 0 means a slash that is not the first character, and the text is
            // split once, at the first slash, into name and company. For dev/Team/EU the name
            // becomes dev and the company Team/EU. The text /Team has its slash at index 0, so it
            // goes whole into the company field, as text without a slash does; in both cases the
            // name field is left as it was.
            if (this.emailInfo.CompanyName.IndexOf('/') > 0)
            {
                this.txtCompanyName.Text = this.emailInfo.CompanyName.Split(new []{'/'}, 2)[1];
                this.txtName.Text = this.emailInfo.CompanyName.Split(new []{'/'}, 2)[0];
            }
            else
            {
                this.txtCompanyName.Text = this.emailInfo.CompanyName;
            }

            this.tvDetails.Buffer.Text = this.emailInfo.Message;

            this.txtSubject.Text = this.emailInfo.Subject;

            this.SetControlStates();
        }

        public EmailInfo SaveFromControls()
        {
            this.emailInfo.Email = txtEmail.Text;
            this.emailInfo.Subject = txtSubject.Text;

           
            // Rebuilds the "name/company" form read in LoadInControls. If both fields are empty,
            // CompanyName is cleared.
            if (!string.IsNullOrEmpty(this.txtCompanyName.Text) && !string.IsNullOrEmpty(txtName.Text))
            {
                // Trim applies to the joined text only, so spaces at the ends are removed but
                // spaces around the slash stay: " dev " and " Team " give "dev / Team".
                this.emailInfo.CompanyName = (this.txtName.Text + "/" + this.txtCompanyName.Text).Trim();
            }
            else if (!string.IsNullOrEmpty(this.txtCompanyName.Text) && string.IsNullOrEmpty(this.txtName.Text))
            {
                this.emailInfo.CompanyName = this.txtCompanyName.Text.Trim();
            }
            else if (string.IsNullOrEmpty(txtCompanyName.Text) && !string.IsNullOrEmpty(this.txtName.Text))
            {
                this.emailInfo.CompanyName = this.txtName.Text.Trim();
            }
            else
            {
                this.emailInfo.CompanyName = string.Empty;
            }
            this.emailInfo.Message = AdaptDetailsForWeb(this.tvDetails.Buffer.Text);

            if (this.IsErrorReport)
            {
                OptionManager.Options.ErrorIncludeDiagnostic = this.chkIncludeDiagnostic.Active;
            }

            return this.emailInfo;
        }

        /// <summary>
        /// Empty or null text gives an empty string. Any other text gets a leading &lt;br/&gt; and
        /// is passed through StringUtils.ReplaceEnterForWeb.
        /// </summary>
        private static string AdaptDetailsForWeb(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            return "<br/>" + StringUtils.ReplaceEnterForWeb(text);
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, which shows a message and focuses the
        /// field. The email must be present and valid per ValidationHelper. Outside error-report
        /// mode, a subject and a message are also required.
        /// </summary>
        private bool CanSaveFromControls()
        {
            if (string.IsNullOrEmpty(this.txtEmail.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheEmailIsRequired);
                this.txtEmail.GrabFocus();
                return false;
            }

            if (!ValidationHelper.IsValidEmail(this.txtEmail.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheEmailIsInvalid);
                this.txtEmail.GrabFocus();
                return false;
            }

            if (!this.IsErrorReport && string.IsNullOrEmpty(this.txtSubject.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.ASubjectIsRequired);
                this.txtSubject.GrabFocus();
                return false;
            }

            if (!this.IsErrorReport && string.IsNullOrEmpty(this.tvDetails.Buffer.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.AMessageIsRequired);
                this.tvDetails.GrabFocus();
                return false;
            }

            return true;

        }

        #region Control Events

        /// <summary>
        /// OK is enabled as soon as the email is non-empty; whether it is valid is checked only
        /// when OK is pressed.
        /// </summary>
        private void OnEmailChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnOk(object sender, EventArgs args)
        {
            // On a failed check the dialog stays open, with focus on the field that failed.
            if (!this.CanSaveFromControls())
            {
                return;
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        #endregion

        #region Methods

        private void SetControlStates()
        {
            this.chkSendDataSourceInformation.Visible = IncludeInfo;
            this.chkSendDiagnosticInformation.Visible = IncludeInfo;
            butOk.Sensitive = !string.IsNullOrEmpty(this.txtEmail.Text);
        }
        #endregion
        
    }
}
