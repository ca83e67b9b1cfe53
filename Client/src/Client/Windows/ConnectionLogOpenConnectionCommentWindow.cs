/*
 * Collects a comment, a name and a ticket number in a modal dialog, with a title for either
 * opening a connection or viewing credentials. The ticket number comes from the ticketing service
 * chooser view when the data source has a ticketing service type set, and from the plain entry
 * otherwise. Edits to the comment or ticket, and changes to IsRequired or IsTicketRequired, all
 * re-run SetControlStates. Pressing OK stores a non-empty comment in the last-comment list and
 * saves the options, and the Last Comment button reads back the list's First entry.
 */
#nullable enable

using Client.Helpers;
using Client.Views;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Managers.OptionManager;
using System;

namespace Client.Windows
{
    public partial class ConnectionLogOpenConnectionCommentWindow : BaseModalDialog
    {
#pragma warning disable CS0649
        [Gtk.Builder.Object]
        private readonly Gtk.Button butLastComment;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butCancel;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butOk;

        [Gtk.Builder.Object]
        private readonly Gtk.Label lblTitle;

        [Gtk.Builder.Object]
        private readonly Gtk.TextView txtComment;

        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtName;

        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtTicketNumber;

        [Gtk.Builder.Object]
        private readonly Gtk.SizeGroup sgTicketNumber;

        [Gtk.Builder.Object]
        private readonly Gtk.Box boxTicketingServiceChooser;
#pragma warning restore

        /// <summary>
        /// Created in the constructor and placed inside boxTicketingServiceChooser; any change to
        /// its ticket text re-runs SetControlStates.
        /// </summary>
        private readonly TicketingServiceChooserView ticketingServiceChooserView;
        private bool isReadOnly;

        private bool isRequired;

        private bool isTicketRequired;

        public ConnectionLogOpenConnectionCommentWindow(bool isOpenCredentialComment = false, bool readOnly = false)
            : this(isOpenCredentialComment, readOnly, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionLogOpenConnectionCommentWindow(bool isOpenCredentialComment, bool readOnly, Gtk.Builder builder)
            : base(builder.GetRawOwnedObject(nameof(ConnectionLogOpenConnectionCommentWindow)))
        {
            // Autoconnect fills the builder-bound fields, so it must run before any of them,
            // including lblTitle and boxTicketingServiceChooser below, is touched.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The credential-viewing variant only swaps the title text; all other behaviour is
            // shared.
            if (isOpenCredentialComment)
            {
                lblTitle.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.lblCredentialsViewedComment;
            }

            isReadOnly = readOnly;

            // The chooser is built from the data source settings of the current data source
            // engine.
            boxTicketingServiceChooser.Add(ticketingServiceChooserView = new TicketingServiceChooserView(EngineCurrencyManager.DataSourceEngine.DataSourceSettings));
            ticketingServiceChooserView.OnTicketTextChanged += delegate
            {
                SetControlStates();
            };

            // Run once so the initial widget states match the default flags before the dialog is
            // shown.
            SetControlStates();
        }

        public string Comment
        {
            get { return txtComment.Buffer.Text; }
            // Null becomes an empty string, because the text buffer is always given a string.
            set { txtComment.Buffer.Text = value ?? string.Empty; }
        }

        public bool IsRequired
        {
            get { return isRequired; }
            set
            {
                isRequired = value;
                SetControlStates();
            }
        }

        public bool IsTicketRequired
        {
            get { return isTicketRequired; }
            set
            {
                isTicketRequired = value;
                SetControlStates();
            }
        }

        public string Name
        {
            get { return txtName.Text; }
            set { txtName.Text = value ?? string.Empty; }
        }

        /// <summary>
        /// The getter reads from the chooser or the entry, depending on IsTicketingServiceEnabled.
        /// The setter writes to the chooser only when the service is enabled, but always writes to
        /// the entry, so a null value leaves the entry at "".
        /// </summary>
        public string TicketNumber
        {
            get
            {
                if (IsTicketingServiceEnabled)
                {
                    return ticketingServiceChooserView.SelectedTicket;
                }
                return txtTicketNumber.Text;
            }
            set
            {
                if (IsTicketingServiceEnabled)
                {
                    ticketingServiceChooserView.SelectedTicket = value;
                }

                txtTicketNumber.Text = value ?? string.Empty;
            }
        }

        /// <summary>
        /// Any non-zero TicketingServiceType counts as enabled.
        /// </summary>
        private bool IsTicketingServiceEnabled => ConnectionManager.DataSourceSettings.TicketingServiceType != 0;

        /// <summary>
        /// CRLF pairs become spaces before trimming, so text made only of line breaks and blanks
        /// counts as empty; for example, "\r\n  " becomes "   ", then "", which returns true.
        /// </summary>
        private static bool IsEmpty(string? s) => s == null || string.IsNullOrEmpty(s.Replace("\r\n", " ").Trim());

        /// <summary>
        /// Ticket services are loaded when the dialog is shown rather than in the constructor.
        /// </summary>
        private void OnShown(object sender, EventArgs args)
        {
            ticketingServiceChooserView.LoadTicketServices();
        }

        private void OnCancel(object? sender, EventArgs args)
        {
            // The response is sent first and the dialog is then only hidden, not disposed.
            Respond(Gtk.ResponseType.Cancel);
            Hide();
        }

        private void OnCommentChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnLastComment(object sender, EventArgs args)
        {
            // Puts in the most recent stored comment, or clears the box when the list has no first
            // entry.
            txtComment.Buffer.Text = OptionExtension.LastOpenPromptSelrovia.First ?? string.Empty;
        }

        private void OnOk(object? sender, EventArgs args)
        {
            // A comment is only remembered when it has real text and the comment box is enabled.
            if (!IsEmpty(Comment) && txtComment.Sensitive)
            {
                OptionExtension.LastOpenPromptSelrovia.Add(Comment);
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
        /// When a ticketing service supplies ticket numbers, the given widget is hidden; otherwise
        /// it is shown.
        /// </summary>
        private void UpdateTicketNumberVisibility(Gtk.Widget w)
        {
            w.Visible = !IsTicketingServiceEnabled;
        }
    }
}
