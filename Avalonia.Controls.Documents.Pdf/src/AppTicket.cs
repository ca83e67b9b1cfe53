/*
 * Holds one app ticket's identifiers, platform and optional validity window. Its string members
 * default to empty, not null.
 */
using System;

internal class AppTicket
{
    public string AppIdentifier { get; init; } = "";
    public string AppBundleIdentifier { get; init; } = "";
    public string Platform { get; init; } = "";
    public DateTimeOffset? NotBefore { get; init; }
    public DateTimeOffset? ExpiresAt { get; init; }
}
