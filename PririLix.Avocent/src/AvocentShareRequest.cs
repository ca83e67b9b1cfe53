/*
 * Read-only share request carrying a username, an optional numeric user id and an optional
 * requested timeout; only this assembly constructs it.
 */
namespace PririLix.Avocent;

public sealed class AvocentShareRequest
{
    internal AvocentShareRequest(string username, ushort? userId, TimeSpan? requestedTimeout)
    {
        Username = username;
        UserId = userId;
        RequestedTimeout = requestedTimeout;
    }

    public string Username { get; }

    public ushort? UserId { get; }

    public TimeSpan? RequestedTimeout { get; }
}
