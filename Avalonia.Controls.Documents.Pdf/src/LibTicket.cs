/*
 * Holds one lib ticket's library id, library key and optional validity window, which
 * TicketSerializer reads and writes.
 */
using System;

internal class LibTicket
{
    public string LibraryId { get; init; } = "";
    public string LibraryKey { get; init; } = "";
    public DateTimeOffset? NotBefore { get; init; }
    public DateTimeOffset? ExpiresAt { get; init; }
}
