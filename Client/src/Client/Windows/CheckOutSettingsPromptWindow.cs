/*
 * Prompts for check-out settings: it shows the entry name with variables replaced, an optional
 * comment and an automatic check-in time. When the data source has auto check-in on, the box is
 * ticked and the spin button is prefilled with the data source's value. When a comment is forced,
 * Ok stays disabled until the comment has a character other than a space, and the Ok handler
 * checks again. The caller reads Comment and ExpirationMinutes after an Ok response.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using ResponseType = Gtk.ResponseType;

namespace Client.Windows
{
    public class CheckOutSettingsPromptWindow : BaseModalDialog
    {
        [Builder.Object]
        private readonly Gtk.CheckButton chkAutomaticCheckInAfter;

        [Builder.Object]
        private readonly Gtk.Entry txtName;

        [Builder.Object]
        private readonly Gtk.SizeGroup sgName;

        [Builder.Object]
        private readonly Gtk.SpinButton spinCheckoutTime;

        [Builder.Object]
        private readonly Gtk.TextView txtComment;

        [Builder.Object]
        private readonly Gtk.Button butOk;

        private bool isCommentForced;
        
        public CheckOutSettingsPromptWindow(ConnectionEngine engine, Connection connection, bool forceComment) : this(engine, connection, forceComment, BuilderHelper.CreateBuilder())
        {
        }
        
        private CheckOutSettingsPromptWindow(ConnectionEngine engine, Connection connection, bool forceComment, Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(CheckOutSettingsPromptWindow)))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            txtName.Text = VariableManager.ReplaceVariables(engine, connection.Name, connection);

            if (engine.DataSourceSettings.IsAutoCheckIn)
            {
                this.chkAutomaticCheckInAfter.Active = true;
                this.spinCheckoutTime.Value = engine.DataSourceSettings.AutoCheckInAfter;
            }
            
            this.isCommentForced = forceComment;

            SetControlStates();
        }

        public string Comment
        {
            get
            {
                // Returns an empty string instead of null when the buffer has no text.
                if (String.IsNullOrEmpty(this.txtComment.Buffer.Text))
                {
                    return String.Empty;
                }
                return this.txtComment.Buffer.Text;
            }
        }

        /// <summary>
        /// -1 means no expiry. It is returned when the spin button is insensitive or its value is
        /// zero or less; a sensitive value of 30 returns 30.
        /// </summary>
        public int ExpirationMinutes
        {
            get
            {
                if (this.spinCheckoutTime.Sensitive && this.spinCheckoutTime.Value > 0)
                {
                    return this.spinCheckoutTime.ValueAsInt;
                }

                return -1;
            }
        }
        
        private void SetControlStates()
        {
            // Only spaces are stripped, so a comment made only of tabs or newlines still enables
            // Ok, while "   " does not.
            this.butOk.Sensitive = !this.isCommentForced || !String.IsNullOrEmpty(this.txtComment.Buffer.Text.Replace(" ", ""));
        }

        private void OnCommentChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnOK(object sender, EventArgs args)
        {
            // Repeats the rule from SetControlStates, so Ok never responds with a forced comment
            // that is missing.
            if (this.isCommentForced && System.String.IsNullOrEmpty(this.txtComment.Buffer.Text.Replace(" ", "")))
            {
                return;
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        /// <summary>
        /// Shows the given widget only when the resolved name is not empty.
        /// </summary>
        private void SetNameWidgetVisibility(Widget widget)
        {
            widget.Visible = !String.IsNullOrEmpty(this.txtName.Text);
        }
    }
}
