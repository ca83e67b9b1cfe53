/*
 * Lookup, listing, saving and deleting of app and library tickets by id; the single-ticket Get
 * methods return null when nothing is stored.
 */
#nullable enable

using System.Collections.Generic;

internal interface ITicketStore
{
    AppTicket? GetAppTicket(string id);

    LibraryTicket? GetLibraryTicket(string id);

    IReadOnlyCollection<AppTicket> GetAppTickets();

    IReadOnlyCollection<LibraryTicket> GetLibraryTickets();

    void SaveAppTicket(string id, AppTicket ticket);

    void SaveLibraryTicket(string id, LibraryTicket ticket);

    void DeleteAppTicket(string id);

    void DeleteLibraryTicket(string id);
}
