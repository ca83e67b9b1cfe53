/*
 * Edits a connection log entry: its name, start and end dates, comment, notes and ticket number.
 * Two DateTimeSelectors are wrapped around builder objects, and both report to OnDateSelected,
 * which keeps the end no earlier than the start and refreshes the duration label. As in the
 * close-comment dialog, the ticket comes from a TicketingServiceChooserView when a ticketing
 * service is configured, otherwise from the manual entry. Comment and ticket changes re-run
 * SetControlStates. On Ok, a non-empty comment from an enabled comment field is saved to the
 * open-prompt history.
 */
using Client.Helpers;
using Client.Views;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using System;
using GLib;
using Gtk;

using Object = GLib.Object;
using DateTime = System.DateTime;

namespace Client.Windows
{
    public partial class ConnectionLogCommentWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Box boxTicketingServiceChooser;
        [Builder.Object] private readonly Button butLastComment;
        [Builder.Object] private readonly Button butCancel;
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly CheckButton chkEnd;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly Entry txtTicketNumber;
        [Builder.Object] private readonly Entry txtComment;
        [Builder.Object] private readonly Label lblDurationValue;
        [Builder.Object] private readonly Label lblTitle;
        [Builder.Object] private readonly SizeGroup sgTicketNumber;
        [Builder.Object] private readonly TextView txtNotes;
        private readonly DateTimeSelector dtsStartDate;
        private readonly DateTimeSelector dtsEndDate;
        private readonly TicketingServiceChooserView ticketingServiceChooserView;
        private bool isReadOnly;
        private bool isTicketRequired;

        public ConnectionLogCommentWindow(string name, DateTime start, DateTime end)
            : this(name, start, end, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionLogCommentWindow(string name, DateTime start, DateTime end, Builder builder)
            : base(builder.GetRawOwnedObject(nameof(ConnectionLogCommentWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            txtName.Text = name;
            // Wraps the builder object named "dtsStartDate". The chained initializer sets its
            // label and initial date right after the wrapper is created.
            dtsStartDate = new DateTimeSelector(builder.GetRawOwnedObject("dtsStartDate"))
            {
                Name = UIResources.gbStartDateOnly,
                Date = start
            };
            // Both selectors share this handler, so changing either date re-checks their order and
            // the duration.
            dtsStartDate.OnDateSelected += OnDateSelected;

            dtsEndDate = new DateTimeSelector(builder.GetRawOwnedObject("dtsEndDate"))
            {
                Name = UIResources.gbEndDateOnly,
                Date = end
            };
            dtsEndDate.OnDateSelected += OnDateSelected;

            // The chooser view uses the engine's data source settings and is packed into its box.
            boxTicketingServiceChooser.Add(ticketingServiceChooserView = new TicketingServiceChooserView(EngineCurrencyManager.DataSourceEngine.DataSourceSettings, false));

            // Ticket text edits in the chooser re-evaluate the control states.
            ticketingServiceChooserView.OnTicketTextChanged += (_, _) => SetControlStates();

            SetControlStates();
        }

        /// <summary>
        /// When true, OnCancel returns without responding or hiding, so the dialog stays open.
        /// </summary>
        public bool AllowXCancel { get; set; }

        public string Comment
        {
            get => txtComment.Buffer.Text;

            set => txtComment.Buffer.Text = value ?? string.Empty;
        }

        public DateTime EndDateTime => dtsEndDate.DateValue;

        /// <summary>
        /// Reads the same comment entry as Comment.
        /// </summary>
        public string Message => txtComment.Text;

        public string Notes => txtNotes.Buffer.Text;

        public DateTime StartDateTime => dtsStartDate.DateValue;

        public string TicketNumber
        {
            // The value comes from the chooser when a ticketing service type is configured,
            // otherwise from the manual entry.
            get => IsTicketingServiceEnabled ? ticketingServiceChooserView.SelectedTicket : txtTicketNumber.Text;

            set
            {
                if (IsTicketingServiceEnabled)
                {
                    ticketingServiceChooserView.SelectedTicket = value;
                }

                // The manual entry is always updated, and a null value becomes an empty string.
                txtTicketNumber.Text = value ?? string.Empty;
            }
        }

        private bool IsTicketingServiceEnabled => ConnectionManager.DataSourceSettings.TicketingServiceType != TicketingServiceType.None;

        public bool NoteIsRequired { get; set; }

        /// <summary>
        /// Whitespace-only text counts as empty. For example, "  \r\n" trims down to an empty
        /// string.
        /// </summary>
        private static bool IsEmpty(string s)
        {
            return s == null || string.IsNullOrEmpty(s.Replace("\r\n", " ").Trim());
        }


        private void OnShown(object sender, EventArgs args)
        {
            ticketingServiceChooserView.LoadTicketServices();
        }

        private void OnCancel(object sender, EventArgs args)
        {
            if (AllowXCancel)
            {
                return;
            }

            Respond(Gtk.ResponseType.Cancel);
            Hide();
        }

        private void OnCommentChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnDateSelected(object sender, EventArgs args)
        {
            // If the end was picked before the start, the end is moved to the start. For example,
            // a start on day 5 and an end on day 4 gives an end on day 5.
            if (dtsEndDate.Date < dtsStartDate.Date)
            {
                dtsEndDate.Date = dtsStartDate.Date;
            }

            // The duration is computed after any correction, from the DateValue of each selector.
            lblDurationValue.Text = FormatManager.GetDurationText(dtsStartDate.DateValue, dtsEndDate.DateValue);
        }


        private void OnOk(object sender, EventArgs args)
        {
            // The comment is recorded only when it is non-blank and its field is enabled.
            if (!IsEmpty(Comment) && txtComment.Sensitive)
            {
                OptionManager.OptionExtension.LastOpenPromptSelrovia.Add(Comment);
                // The option extension is saved immediately, so the new history entry persists.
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
        /// The manual ticket widget is shown only when no ticketing service type is set.
        /// </summary>
        private void UpdateManualTicketVisibility(Widget w)
        {
            w.Visible = !IsTicketingServiceEnabled;
        }
    }
}
