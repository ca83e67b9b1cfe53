/*
 * Collects a comment and a ticket number when a logged connection is closed, and shows its name
 * and start and end times. The ticket comes from a TicketingServiceChooserView when a ticketing
 * service type is configured, and from the manual entry otherwise. Every input change and every
 * change to IsRequired or IsTicketRequired re-runs SetControlStates. On Ok, a non-empty comment is
 * saved to the close-prompt history unless the dialog is read-only, and OnLastComment fills the
 * comment back from that history.
 */
using System;
using Client.Helpers;
using Client.Views;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using GLib;
using Gtk;

using Object = GLib.Object;
using DateTime = System.DateTime;

namespace Client.Windows
{
    public partial class ConnectionLogCloseConnectionCommentWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Label lblTitle;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly Entry txtStart;
        [Builder.Object] private readonly Entry txtEnd;
        [Builder.Object] private readonly Entry txtTicketNumber;
        [Builder.Object] private readonly TextView txtComment;
        [Builder.Object] private readonly Button butCancel;
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Button butLastComment;
        [Builder.Object] private readonly SizeGroup sgTicketNumber;
        [Builder.Object] private readonly Box boxTicketingServiceChooser;

        private readonly TicketingServiceChooserView ticketingServiceChooserView;
        private bool isReadOnly;
        private bool isRequired;
        private bool isTicketRequired;
        public ConnectionLogCloseConnectionCommentWindow(DateTime? startDateTime, DateTime? endDateTime, bool readOnly = false)
            : this(startDateTime, endDateTime, readOnly, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionLogCloseConnectionCommentWindow(DateTime? startDateTime, DateTime? endDateTime, bool readOnly, Builder builder)
            : base(builder.GetRawOwnedObject(nameof(ConnectionLogCloseConnectionCommentWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            isReadOnly = readOnly;
            txtStart.Text = startDateTime.ToText();
            txtEnd.Text = endDateTime.ToText();

            // The chooser view is created with the engine's data source settings and placed into
            // its box.
            boxTicketingServiceChooser.Add(ticketingServiceChooserView = new TicketingServiceChooserView(EngineCurrencyManager.DataSourceEngine.DataSourceSettings, false));

            // Ticket text edits in the chooser re-evaluate the control states, the same way
            // comment and ticket-entry changes do.
            ticketingServiceChooserView.OnTicketTextChanged += (_, _) => SetControlStates();

            SetControlStates();
        }

        public string Comment
        {
            get => txtComment.Buffer.Text;

            set => txtComment.Buffer.Text = value ?? string.Empty;
        }

        /// <summary>
        /// The setter re-runs SetControlStates right away, so changing this while the dialog is
        /// open takes effect immediately.
        /// </summary>
        public bool IsRequired
        {
            get => isRequired;

            set
            {
                isRequired = value;
                SetControlStates();
            }
        }

        public bool IsTicketRequired
        {
            get => isTicketRequired;

            set
            {
                isTicketRequired = value;
                SetControlStates();
            }
        }

        public string Name
        {
            get => txtName.Text;

            set => txtName.Text = value ?? string.Empty;
        }

        public string TicketNumber
        {
            // The value comes from the chooser when a ticketing service is enabled, otherwise from
            // the manual entry.
            get => IsTicketingServiceEnabled ? ticketingServiceChooserView.SelectedTicket : txtTicketNumber.Text;

            set
            {
                if (IsTicketingServiceEnabled)
                {
                    ticketingServiceChooserView.SelectedTicket = value;
                }

                // The manual entry is written in both modes, and a null value becomes an empty
                // string.
                txtTicketNumber.Text = value ?? string.Empty;
            }
        }

        /// <summary>
        /// Evaluated on every access, so it follows the current ConnectionManager settings.
        /// </summary>
        private bool IsTicketingServiceEnabled => ConnectionManager.DataSourceSettings.TicketingServiceType != TicketingServiceType.None;

        public void DisableEditTicketNumber()
        {
            txtTicketNumber.Sensitive = false;
        }
        
        /// <summary>
        /// Whitespace-only text counts as empty. For example, "\r\n  " becomes "   " and then an
        /// empty string after Trim.
        /// </summary>
        private static bool IsEmpty(string s)
        {
            return s == null || string.IsNullOrEmpty(s.Replace("\r\n", " ").Trim());
        }

        private void OnShown(object sender, EventArgs args)
        {
            // Ticket services are loaded when the dialog is shown, after construction.
            ticketingServiceChooserView.LoadTicketServices();
        }

        private void OnCancel(object sender, EventArgs args)
        {
            Respond(Gtk.ResponseType.Cancel);
            Hide();
        }

        private void OnCommentChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }


        private void OnLastComment(object sender, EventArgs args)
        {
            // Takes the history's First entry, and uses an empty string when that is null.
            txtComment.Buffer.Text = OptionManager.OptionExtension.LastClosePromptSelrovia.First ?? string.Empty;
        }

        private void OnOk(object sender, EventArgs args)
        {
            // A read-only dialog never adds to the comment history, and neither does a blank
            // comment.
            if (!IsEmpty(Comment) && !isReadOnly)
            {
                OptionManager.OptionExtension.LastClosePromptSelrovia.Add(Comment);
                // The option extension is saved right after the add, so the comment survives for
                // later prompts.
                OptionManager.SaveOptionExtension();
            }

            Respond(Gtk.ResponseType.Ok);
            Hide();
        }

        private void OnTicketChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// The manual ticket widget is visible only when the ticketing service type is None.
        /// </summary>
        private void UpdateManualTicketVisibility(Widget w)
        {
            w.Visible = !IsTicketingServiceEnabled;
        }
    }
}
