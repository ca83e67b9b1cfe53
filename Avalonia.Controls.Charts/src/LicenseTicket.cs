/*
 * Holds a license ticket's id, status, message and optional issue and expiry times, all set only
 * at creation through init accessors.
 */
using System;

internal class LicenseTicket
{
    private readonly DateTimeOffset? _issuedAt = null;
    private readonly DateTimeOffset? _expiresAt = null;

    public string TicketId { get; init; } = "";
    public string TicketStatus { get; init; } = "";
    public string TicketMessage { get; init; } = "";

    public DateTimeOffset? IssuedAt { get => _issuedAt; init => _issuedAt = value; }
    public DateTimeOffset? ExpiresAt { get => _expiresAt; init => _expiresAt = value; }
}
