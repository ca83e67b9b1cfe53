/*
 * Shows a modal form for sending a database-schema message, seeded from an EmailInfo and an
 * optional body, and hands the edited EmailInfo back through the EmailInfo property. The
 * constructor splits a combined "company/name" value into separate fields and fills the entries.
 * OnOk validates the email, copies the entries and details text back into the same EmailInfo
 * object, and answers Accept. Reading EmailInfo then rejoins company and name into CompanyName and
 * converts the message text for web display.
 */
using System;

using Gtk;

using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client.Windows.RDMO
{
    public class RDMOSendSchemaMessageWindow : BaseModalDialog
    {
#pragma warning disable CS0649

        [Builder.Object] private readonly Entry txtCompany;
        [Builder.Object] private readonly Entry txtEmail;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly Label lblTitle;
        [Builder.Object] private readonly TextView txtViewDetails;
        private EmailInfo emailInfo;
        
#pragma warning restore CS0649
        
        public RDMOSendSchemaMessageWindow(EmailInfo emailInfo, string body, Core.IWindow window) : this(emailInfo, body, window, BuilderHelper.CreateBuilder())
        {
            
        }

        private RDMOSendSchemaMessageWindow(EmailInfo emailInfo, string body, Core.IWindow window, Builder builder) : base(builder.GetRawOwnedObject("RDMOSendSchemaMessageWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The private setter only stores the reference; the rest of the constructor edits that
            // same object through the field.
            EmailInfo = emailInfo;

            // Only a slash after the first character splits, and only at the first slash: "C/N/X"
            // gives company "C" and name "N/X". A null CompanyName is read as empty.
            if (StringUtils.NullToEmpty(this.emailInfo.CompanyName).IndexOf('/') > 0)
            {
                var results = this.emailInfo.CompanyName.Split(new[] { '/' }, 2);
                this.emailInfo.CompanyName = results[0];
                this.emailInfo.Name = results[1];
            }

            txtEmail.Text = StringUtils.NullToEmpty(this.emailInfo.Email);
            txtName.Text = StringUtils.NullToEmpty(this.emailInfo.Name);
            txtCompany.Text = StringUtils.NullToEmpty(this.emailInfo.CompanyName);

            // An empty body keeps the existing Message and shows it in the details box.
            if (!string.IsNullOrEmpty(body))
            {
                this.emailInfo.Message = body;
                txtViewDetails.Buffer.Text = body;
            }
            else
            {
                txtViewDetails.Buffer.Text = StringUtils.NullToEmpty(this.emailInfo.Message);
            }

            lblTitle.Text = UIResources.gbSendDBSchemaMessage;

        }

        /// <summary>
        /// Each read rewrites the stored object's own fields rather than a copy, so a second read
        /// works on the already joined CompanyName and the already adapted Message.
        /// </summary>
        public EmailInfo EmailInfo
        {
            get
            {
                emailInfo.Email = StringUtils.NullToEmpty(emailInfo.Email).Trim();

                // Company "C" and name "N" become CompanyName "C/N", the form the constructor
                // splits again. With only a name, the name moves into CompanyName. With neither,
                // CompanyName is left as it is.
                if (!string.IsNullOrEmpty(emailInfo.CompanyName) && !string.IsNullOrEmpty(emailInfo.Name))
                {
                    emailInfo.CompanyName = (emailInfo.CompanyName + "/" + emailInfo.Name).Trim();
                }
                else if (!string.IsNullOrEmpty(emailInfo.CompanyName) && string.IsNullOrEmpty(emailInfo.Name))
                {
                    emailInfo.CompanyName = emailInfo.CompanyName.Trim();
                }
                else if (string.IsNullOrEmpty(emailInfo.CompanyName) && !string.IsNullOrEmpty(emailInfo.Name))
                {
                    emailInfo.CompanyName = emailInfo.Name.Trim();
                }

                emailInfo.Message = AdaptDetailsForWeb(emailInfo.Message);

                return emailInfo;
            }
            private set => emailInfo = value;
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

        private void OnCancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            // The fields are written only after validation passes, so a failed check leaves the
            // EmailInfo untouched and the dialog open.
            if (CanSaveFromControls())
            {
                emailInfo.Email = txtEmail.Text;
                emailInfo.Name = txtName.Text;
                emailInfo.CompanyName = txtCompany.Text;
                emailInfo.Message = txtViewDetails.Buffer.Text;
                // The dialog answers Accept rather than Ok, so a caller must test for Accept.
                Respond(ResponseType.Accept);
                Hide();
            }
        }

        /// <summary>
        /// Checks stop at the first failure and show one message: first for an empty email, then
        /// for a format rejected by ValidationHelper.IsValidEmail.
        /// </summary>
        private bool CanSaveFromControls()
        {
            if (string.IsNullOrEmpty(txtEmail.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheEmailIsRequired);
                return false;
            }
            if (!ValidationHelper.IsValidEmail(txtEmail.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheEmailIsInvalid);
                return false;
            }

            return true;
        }
    }
}
