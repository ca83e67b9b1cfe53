/*
 * Contract for a ticketing system that exposes named filters and returns the tickets a filter
 * selects, optionally capped by a maximum count.
 */
namespace Daldevel.RemoteDesktopManager.Business.TicketingSystems
{
    using global::RemoteDesktopManager.Business.Shared.Ticketing;

    public interface ITicketingSystem
    {
        TicketingServiceFilter GetFilter(string filterID);
        TicketingServiceFilter[] GetFilters();
        TicketingServiceTicket[] GetTickets(string filterID, int maxResult = -1);
    }
}
