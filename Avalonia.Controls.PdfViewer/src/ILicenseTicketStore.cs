/*
 * Keyed storage contract for app and library tickets, with get, list, save and delete operations
 * for each kind.
 */
#nullable enable
#pragma warning disable CS1591

using CynoNor.Licensing;


internal interface ILicenseTicketStore
{
    AppTicket GetAppTicket(
        string key);

    LibraryTicket GetLibTicket(
        string key);

    /// <summary>
    /// Listing returns the stored tickets of one kind without the keys they were saved under.
    /// </summary>
    System.Collections.Generic.IReadOnlyCollection<AppTicket> ListAppTickets();

    System.Collections.Generic.IReadOnlyCollection<LibraryTicket> ListLibTickets();

    void SaveAppTicket(
        string key,
        AppTicket ticket);

    void SaveLibTicket(
        string key,
        LibraryTicket ticket);

    void DeleteAppTicket(
        string key);

    void DeleteLibTicket(
        string key);
}
