/*
 * Box that lets the user pick or type a ticket code from the configured ticketing service. The
 * constructor locks the combo entry against typing unless the data source settings say ticketing
 * enforcement is None, and can hide the label. LoadTicketServices fills the combo's store from the
 * ticketing system, and the browse button opens a ticket selection window whose result replaces
 * the entry text. Each change to the ticket text is forwarded through OnTicketTextChanged.
 */
namespace Client.Views;

using System;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.TicketingSystems;
using Daldevel.RemoteDesktopManager.Managers;

public class TicketingServiceChooserView : Gtk.Box
{
#pragma warning disable CS0649, CS8618, SA1306, SA1401
    [Gtk.Builder.Object] private readonly Gtk.Label lblTicketNumber;
    [Gtk.Builder.Object] private readonly Gtk.ComboBox cbTickets;
    /// <summary>
    /// Rows hold the ticket code and the ticket object.
    /// </summary>
    [Gtk.Builder.Object] private readonly Gtk.ListStore storeTickets;
    [Gtk.Builder.Object] private readonly Gtk.Button butBrowse;
#pragma warning restore CS0649, CS8618, SA1306, SA1401

    private ITicketingSystem? ticketingSystem;
    private Daldevel.RemoteDesktopManager.Business.DataSourceSettings? dataSourceSettings;

    public TicketingServiceChooserView(Daldevel.RemoteDesktopManager.Business.DataSourceSettings? dataSourceSettings, bool hideLabel = false) : this(dataSourceSettings, hideLabel, Client.Helpers.BuilderHelper.CreateBuilder())
    {
    }

    private TicketingServiceChooserView(Daldevel.RemoteDesktopManager.Business.DataSourceSettings? dataSourceSettings, bool hideLabel, Gtk.Builder builder) : base(builder.GetRawOwnedObject("TicketingServiceChooserView"))
    {
        builder.Autoconnect(this);
        Client.Helpers.BuilderHelper.Translate(this);

        this.dataSourceSettings = dataSourceSettings;

        // Null settings also lock the entry, since the null-conditional yields null, which is not
        // None. The user must then pick a ticket rather than type one.
        if (this.dataSourceSettings?.TicketingServiceEnforcement != Daldevel.RemoteDesktopManager.TicketingServiceEnforcement.None)
        {
            this.cbTickets.Entry.IsEditable = false;
            this.cbTickets.Entry.CanFocus = false;
        }

        if (hideLabel)
        {
            this.lblTicketNumber.Visible = false;
        }
    }

    /// <summary>
    /// Invoked with the combo box as sender on every ticket text change.
    /// </summary>
    public EventHandler OnTicketTextChanged { get; set; }

    public string SelectedTicket
    {
        get => this.cbTickets.Entry.Text;
        // Null is stored as an empty string, so the entry never receives null.
        set => this.cbTickets.Entry.Text = value ?? string.Empty;
    }

    /// <summary>
    /// Returns early only when the service type is explicitly None; null settings still go on to
    /// the lookup. If no ticketing system is returned, an empty list is used and the store stays
    /// unchanged. Rows are appended, so calling this twice duplicates them.
    /// </summary>
    public void LoadTicketServices()
    {
        if (this.dataSourceSettings?.TicketingServiceType == Daldevel.RemoteDesktopManager.TicketingServiceType.None)
        {
            return;
        }

        this.ticketingSystem = TicketingServiceManager.GetTicketingServiceSystem(this.dataSourceSettings);

        var ticketList = this.ticketingSystem?.GetTickets(this.dataSourceSettings?.TicketingServiceFilterID, -1) ?? [];

        foreach (var ticket in ticketList)
        {
            this.storeTickets.AppendValues(ticket.Code, ticket);
        }
    }

    public void DisableEditTicketNumber()
    {
        this.cbTickets.Sensitive = false;
        this.butBrowse.Sensitive = false;
    }

    /// <summary>
    /// The window is disposed on every path through the finally block. The entry changes only on an
    /// OK response.
    /// </summary>
    private void OnBrowse(object sender, EventArgs args)
    {
        var view = new SelectTicketingServiceTicketWindow();
        try
        {
            if ((Gtk.ResponseType)view.Run() != Gtk.ResponseType.Ok)
            {
                return;
            }

            this.cbTickets.Entry.Text = view.Ticket.Code ?? string.Empty;
        }
        finally
        {
            view.Dispose();
        }
    }

    private void OnTicketChange(object sender, EventArgs args)
    {
        this.OnTicketTextChanged?.Invoke(this.cbTickets, args);
    }
}
