/*
 * Shows a modal dialog that collects an email address, name, company and message text for a
 * database-schema message, prefilled from an EmailInfo and an optional body. The constructor
 * splits a combined "company/name" value into two fields. OnOk validates the email, copies the
 * edited controls back into the held EmailInfo and responds Accept. The EmailInfo getter then
 * rejoins company and name and converts the message for web display. Reading EmailInfo rewrites
 * the held object's fields in place, so what it returns depends on whether OnOk has already copied
 * the controls back.
 */
using Builder = Gtk.Builder;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.StringHelpers;
using Daldevel.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;

namespace Client.Windows.RDMO
{
    public class RDMOSendSchemaMessageWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Entry txtCompany;
        [Builder.Object] private readonly Entry txtEmail;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly Label lblTitle;
        [Builder.Object] private readonly TextView txtViewDetails;

        /// <summary>
        /// The EmailInfo given to the constructor; the constructor, OnOk and the EmailInfo getter
        /// all write to this field's members.
        /// </summary>
        private EmailInfo emailInfo;

        public RDMOSendSchemaMessageWindow(EmailInfo emailInfo, string body, Core.IWindow window) : this(emailInfo, body, window, BuilderHelper.CreateBuilder()) { }

        private RDMOSendSchemaMessageWindow(EmailInfo emailInfo, string body, Core.IWindow window, Builder builder) : base(builder.GetRawOwnedObject(nameof(RDMOSendSchemaMessageWindow)))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.EmailInfo = emailInfo;

            // Only a slash after the first character triggers the split, and Split with a count of
            // 2 keeps later slashes in the name: "Acme/Jane/Doe" gives company "Acme" and name
            // "Jane/Doe", while "/Acme" is left unsplit. NullToEmpty lets a null company pass the
            // test.
            if (StringUtils.NullToEmpty(this.emailInfo.CompanyName).IndexOf('/') > 0)
            {
                var companyInfo = this.emailInfo.CompanyName.Split(new[] { '/' }, 2);

                this.emailInfo.CompanyName = companyInfo[0];
                this.emailInfo.Name = companyInfo[1];
            }
            


            this.txtEmail.Text = StringUtils.NullToEmpty(this.emailInfo.Email);
            this.txtName.Text = StringUtils.NullToEmpty(this.emailInfo.Name);
            this.txtCompany.Text = StringUtils.NullToEmpty(this.emailInfo.CompanyName);

            // A non-empty body replaces the stored message so the text view and EmailInfo.Message
            // agree; otherwise the existing message is shown, with null shown as empty.
            if (!string.IsNullOrEmpty(body))
            {
                this.emailInfo.Message = body;
                this.txtViewDetails.Buffer.Text = body;
            }
            else
            {
                this.txtViewDetails.Buffer.Text = StringUtils.NullToEmpty(this.emailInfo.Message);
            }


            lblTitle.Text = UIResources.gbSendDBSchemaMessage;
        }

        public EmailInfo EmailInfo
        {
            get
            {
                // The getter normalizes on read. The email is trimmed. Company and name are merged
                // back into CompanyName as "company/name", so "Acme" and "Jane" give "Acme/Jane".
                // A name alone becomes the company, and Name itself is not changed.
                this.emailInfo.Email = StringUtils.NullToEmpty(this.emailInfo.Email).Trim();

                if(!string.IsNullOrEmpty(this.emailInfo.CompanyName) && !string.IsNullOrEmpty(this.emailInfo.Name))
                {
                    this.emailInfo.CompanyName = (this.emailInfo.CompanyName + "/" + this.emailInfo.Name).Trim();
                }
                else if (!string.IsNullOrEmpty(this.emailInfo.CompanyName) && string.IsNullOrEmpty(this.emailInfo.Name))
                {
                    this.emailInfo.CompanyName = this.emailInfo.CompanyName.Trim();
                }
                else if (string.IsNullOrEmpty(this.emailInfo.CompanyName) && !string.IsNullOrEmpty(this.emailInfo.Name))
                {
                    this.emailInfo.CompanyName = this.emailInfo.Name.Trim();
                }

                this.emailInfo.Message = AdaptDetailsForWeb(this.emailInfo.Message);


                return this.emailInfo;
            }
            private set => this.emailInfo = value;
        }

        /// <summary>
        /// Null or empty text yields an empty string; anything else is passed through
        /// StringUtils.ReplaceEnterForWeb and prefixed with a "&lt;br/&gt;" tag.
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
        /// Cancel leaves emailInfo as the constructor left it, with none of the control edits
        /// copied in.
        /// </summary>
        private void OnCancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            // When validation fails, the dialog stays open and sends no response;
            // CanSaveFromControls has already shown the reason.
            if (this.CanSaveFromControls())
            {
                // Control values are copied raw; trimming, joining and web conversion happen later
                // in the EmailInfo getter.
                this.emailInfo.Email = this.txtEmail.Text;
                this.emailInfo.Name = this.txtName.Text;
                this.emailInfo.CompanyName = this.txtCompany.Text;
                this.emailInfo.Message = this.txtViewDetails.Buffer.Text;
                Respond(ResponseType.Accept);
                Hide();
            }
        }

        /// <summary>
        /// Requires a non-empty email that ValidationHelper.IsValidEmail accepts; name, company and
        /// message are optional. The empty check runs first, so an empty field reports "required"
        /// rather than "invalid".
        /// </summary>
        private bool CanSaveFromControls()
        {
            if (string.IsNullOrEmpty(this.txtEmail.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheEmailIsRequired);
                return false;
            }
            if (!ValidationHelper.IsValidEmail(this.txtEmail.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheEmailIsInvalid);
                return false;
            }
            return true;
        }
    }
}
