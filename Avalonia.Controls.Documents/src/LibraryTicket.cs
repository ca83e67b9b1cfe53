/*
 * Holds a library ticket's id and title, both empty by default, and optional issue and expiry
 * times.
 */
#nullable enable

using System;

internal class LibraryTicket
{
    public string LibraryId { get; init; } = "";

    public string Title { get; init; } = "";

    public DateTimeOffset? IssuedAt { get; init; }

    public DateTimeOffset? ExpiresAt { get; init; }
}
