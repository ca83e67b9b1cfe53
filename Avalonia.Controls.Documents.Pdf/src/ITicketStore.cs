/*
 * Defines keyed storage for app and lib tickets: load one by key, list all, save, and delete.
 * TicketStore implements it on disk, and its loads return null for a key with no file.
 */
using System.Collections.Generic;

internal interface ITicketStore
{
    AppTicket? LoadAppTicket(string key);
    LibTicket? LoadLibTicket(string key);
    IReadOnlyCollection<AppTicket> ListAppTickets();
    IReadOnlyCollection<LibTicket> ListLibTickets();
    void SaveAppTicket(string key, AppTicket ticket);
    void SaveLibTicket(string key, LibTicket ticket);
    void DeleteAppTicket(string key);
    void DeleteLibTicket(string key);
}
