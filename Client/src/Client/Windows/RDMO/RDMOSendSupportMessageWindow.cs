/*
 * Collects a support message or ticket in a modal form: contact details, subject, ticket type and
 * details text. It also offers choices to attach data-source, diagnostic and application-log
 * information. LoadInControls fills the widgets from the given EmailInfo, and SetControlStates
 * shows the attachment options only with IncludeInfo and enables OK only when the required fields
 * are filled. OnOk validates only the email and answers Ok; the caller then reads the form back
 * through SaveFromControls and the Send* properties. The preview buttons open each report in a
 * TextViewerWindow, and OnSendToFile writes the message and its attachments to files the user
 * picks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

using Client.Utils;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Client.Windows.RDMO
{
    public class RDMOSendSupportMessageWindow : BaseModalDialog
    {
        [UI] private readonly Label lblTitle = null;
        [UI] private readonly Button butOk = null;

        [UI] private readonly CheckButton chkSendDataSourceInformation = null;
        [UI] private readonly CheckButton chkSendDiagnosticInformation = null;
        [UI] private readonly CheckButton chkSendApplicationLogs = null;
        [UI] private readonly Entry txtCompanyName = null;
        [UI] private readonly Entry txtEmail = null;
        [UI] private readonly Entry txtName = null;
        [UI] private readonly ComboBox cbTicketType = null;

        [UI] private readonly Entry txtSubject = null;
        [UI] private readonly TextView tvDetails = null;

        [UI] private readonly Button butPreviewApplicationLogs = null;
        [UI] private readonly Button butPreviewDiagnosticInfo = null;
        [UI] private readonly Button butPreviewDataSourceInfo = null;

        [UI] private readonly Button butSaveToFile = null;


        private EmailInfo emailInfo;

        public RDMOSendSupportMessageWindow(EmailInfo emailInfo, bool includeInfo, bool isTicket = false, SupportMessageSubject supportMessageSubject = SupportMessageSubject.NoSubject) : base()
        {
            // The ticket-type combo is populated before LoadInControls so SelectValue can find the
            // stored ticket type.
            cbTicketType.PopulateLocalized<TicketType>(TicketType.NoType);

            IncludeInfo = includeInfo;
            IsTicket = isTicket;
            SupportMessageSubject = supportMessageSubject;
            LoadInControls(emailInfo);
        }

        public List<RDMOEmailAttachment> Attachments { get; set; }
        public bool IncludeInfo { get; }
        public bool IsTicket { get; }
        public string Message { get; set; }
        public SupportMessageSubject SupportMessageSubject { get; }

        /// <summary>
        /// Application logs are never sent for the ProcessRevokedLicense subject, matching
        /// SetControlStates, which hides that checkbox and its preview for that subject.
        /// </summary>
        public bool SendApplicationLogs
        {
            get => chkSendApplicationLogs.Active && IncludeInfo && SupportMessageSubject != SupportMessageSubject.ProcessRevokedLicense;
        }
        /// <summary>
        /// Like the other Send* flags, this is false whenever IncludeInfo is off, even if the
        /// hidden box is checked.
        /// </summary>
        public bool SendDataSourceInfo
        {
            get => chkSendDataSourceInformation.Active && IncludeInfo;
        }
        public bool SendDiagnostic
        {
            get => chkSendDiagnosticInformation.Active && IncludeInfo;
        }

        public TicketType TicketType
        {
            get => cbTicketType.GetSelectedValue<TicketType>();
        }
        public string Title
        {
            get => lblTitle.Text;
            set => lblTitle.Text = value;
        }

        /// <summary>
        /// Writes the widgets into the EmailInfo held since LoadInControls and returns that same
        /// object. The subject gets the ticket type appended in brackets, so subject "Login fails"
        /// with type T gives "Login fails [T]".
        /// </summary>
        public EmailInfo SaveFromControls()
        {

            emailInfo.Email = txtEmail.Text;
            emailInfo.Subject = $"{txtSubject.Text} [{this.TicketType}]";
            emailInfo.TicketType = TicketType;
            emailInfo.Message = AdaptDetailsForWeb(tvDetails.Buffer.Text);

            // The logs choice is saved in the shared options, so LoadInControls uses it as the
            // checkbox state the next time the form opens.
            OptionManager.Options.ErrorIncludeApplicationLogs = chkSendApplicationLogs.Active;

            // Saved as "name/company", the order LoadInControls splits back. With both boxes
            // empty, CompanyName is cleared.
            if (!string.IsNullOrEmpty(txtCompanyName.Text) && !string.IsNullOrEmpty(txtName.Text))
            {
                emailInfo.CompanyName = (txtName.Text + "/" + txtCompanyName.Text).Trim();
            }
            else if (!string.IsNullOrEmpty(txtCompanyName.Text) && string.IsNullOrEmpty(txtName.Text))
            {
                emailInfo.CompanyName = txtCompanyName.Text.Trim();
            }
            else if (string.IsNullOrEmpty(txtCompanyName.Text) && !string.IsNullOrEmpty(txtName.Text))
            {
                emailInfo.CompanyName = txtName.Text.Trim();
            }
            else
            {
                emailInfo.CompanyName = string.Empty;
            }

            return emailInfo;
        }

        /// <summary>
        /// Null or empty text gives an empty string; otherwise the result of
        /// StringUtils.ReplaceEnterForWeb is returned with a leading &lt;br/&gt;.
        /// </summary>
        private static string AdaptDetailsForWeb(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            return "<br/>" + StringUtils.ReplaceEnterForWeb(text);
        }

        private void LoadInControls(EmailInfo info)
        {
            this.emailInfo = info;

            txtEmail.Text = info.Email;

            // A null or empty CompanyName is set to empty on the EmailInfo itself, so the IndexOf
            // call below never sees null.
            if (string.IsNullOrEmpty((emailInfo.CompanyName)))
            {
                emailInfo.CompanyName = string.Empty;
            }

            // Example: "Ann/Acme" puts "Ann" in the name box and "Acme" in the company box. With
            // no slash, or a slash at position 0, the whole value goes in the company box and the
            // name box is not set.
            if (emailInfo.CompanyName.IndexOf('/') > 0)
            {
                txtCompanyName.Text = emailInfo.CompanyName.Split(new[] { '/' }, 2)[1];
                txtName.Text = emailInfo.CompanyName.Split(new[] { '/' }, 2)[0];
            }
            else
            {
                txtCompanyName.Text = emailInfo.CompanyName;
            }
            // The logs checkbox state comes from the saved option, not from the EmailInfo.
            chkSendApplicationLogs.Active = OptionManager.Options.ErrorIncludeApplicationLogs;
            tvDetails.Buffer.Text = emailInfo.Message;
            txtSubject.Text = emailInfo.Subject;
            cbTicketType.SelectValue<TicketType>(emailInfo.TicketType);
            // SetControlStates runs last, after every widget it reads has been filled.
            SetControlStates();

        }
        
        /// <summary>
        /// Stops at the first failure and moves the focus to the email box so the user can correct
        /// it.
        /// </summary>
        private bool CanSaveFromControls()
        {
            if (string.IsNullOrEmpty(txtEmail.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheEmailIsRequired);
                txtEmail.GrabFocus();
                return false;
            }
            if (!ValidationHelper.IsValidEmail(txtEmail.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheEmailIsInvalid);
                txtEmail.GrabFocus();
                return false;
            }

            return true;
        }

        private void OnSetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Only the email is checked here; the other required fields already keep OK disabled
        /// through SetControlStates.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            if (!CanSaveFromControls())
            {
                return;
            }

            Respond(ResponseType.Ok);
            Hide();
        }

        private void OnPreviewApplicationLogs(object sender, EventArgs args)
        {
            // The viewer is disposed as soon as the modal Run call returns.
            using (var pageViewer = new TextViewerWindow
            {
                Title = UIResources.lblApplicationLogs,
                DocumentText = LocalLogManager.CreateReportLogsAttachement(),
                Monospace = true
            })
            {
                pageViewer.Run();
            }
        }

        private void OnPreviewDataSourceInfo(object sender, EventArgs args)
        {
            // The data-source report is shown as web content in a larger window, unlike the two
            // plain-text monospace previews.
            using (var pageViewer = new TextViewerWindow
            {
                Title = UIResources.gbDataSourceInfo,
                DocumentWeb = DataSourceInformationManager.Export(ConnectionManager.DataSource)
            })
            {
                pageViewer.Resize(1000, 700);
                pageViewer.Run();
            }
        }

        private void OnPreviewDiagnosticInfo(object sender, EventArgs args)
        {
            using (var pageViewer = new TextViewerWindow
            {
                Title = UIResources.lblDiagnosticInformation,
                DocumentText = DiagnosticManager.CreateDiagnosticReport(Engine),
                Monospace = true
            })
            {
                pageViewer.Run();
            }
        }

        private void OnSendToFile(object sender, EventArgs args)
        {
            var fileName = string.Empty;
            // ShowSavePanel hands back the chosen path through the callback; if no path is set,
            // nothing is written.
            UIManager.ShowSavePanel(FilterConsts.TEXT_FILE_FILTER, "message.txt", s => fileName = s);
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            // Attachments is created on demand, and the log text is added on each call while
            // SendApplicationLogs holds, so repeated saves add it again.
            if (this.Attachments == null)
            {
                this.Attachments = new List<RDMOEmailAttachment>();
            }

            if (this.SendApplicationLogs)
            {
                var logs = LocalLogManager.CreateReportLogsAttachement();
                this.Attachments.Add(new RDMOEmailAttachment { Name = "ApplicationLogs.txt", Bytes = StringUtils.ToBytes(logs) });
            }

            // Writes Message, not the details box, through CloudManager.BuildSendMessage and turns
            // "<br />" tags back into newlines; the write is started and not awaited.
            File.WriteAllTextAsync(fileName, CloudManager.BuildSendMessage(this.Message).Replace("<br />", Environment.NewLine), CancellationToken.None);

            // Each attachment gets its own save prompt with its own extension as the filter. An
            // empty path skips only that attachment, and any exception while saving one is
            // swallowed so the rest still run.
            this.Attachments.ForEach(item =>
            {
                try
                {
                    var ext = FileUtils.GetExtension(item.Name);

                    UIManager.ShowSavePanel(new[] { ext }, item.Name, s => fileName = s);
                    if (string.IsNullOrEmpty(fileName))
                    {
                        return;
                    }


                    File.WriteAllBytesAsync(fileName, item.Bytes, CancellationToken.None);
                }
                catch { }
            });
        }


        private void SetControlStates()
        {
            // The info checkboxes and their preview buttons appear only with IncludeInfo; the logs
            // pair is also hidden for ProcessRevokedLicense.
            chkSendDataSourceInformation.Visible = IncludeInfo;
            chkSendDiagnosticInformation.Visible = IncludeInfo;
            chkSendApplicationLogs.Visible = IncludeInfo && SupportMessageSubject != SupportMessageSubject.ProcessRevokedLicense;

            butPreviewDataSourceInfo.Visible = IncludeInfo;
            butPreviewDiagnosticInfo.Visible = IncludeInfo;
            butPreviewApplicationLogs.Visible = IncludeInfo && SupportMessageSubject != SupportMessageSubject.ProcessRevokedLicense;

            // The save-to-file button is hidden for tickets.
            butSaveToFile.Visible = !IsTicket;


            // OK needs an email, a subject, details text and a ticket type other than NoType. A
            // company name also requires a name, so company "Acme" with an empty name keeps OK
            // disabled, while a name alone is enough.
            butOk.Sensitive = !string.IsNullOrEmpty(txtEmail.Text) && (string.IsNullOrEmpty(txtCompanyName.Text) || !string.IsNullOrEmpty(txtName.Text)) && !string.IsNullOrEmpty(txtSubject.Text) && !string.IsNullOrEmpty(tvDetails.Buffer.Text) && TicketType != TicketType.NoType;
        }
    }
}
