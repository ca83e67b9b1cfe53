namespace PririLix.Core;

/// <summary>
/// Session failure carrying the full <see cref="SessionError"/> (kind, exception,
/// fatality). Catch it to make decisions by kind instead of losing the information
/// by converting to plain <c>string</c>.
/// </summary>
public sealed class SessionException : Exception
{
    public SessionException(SessionError error)
        : base(error.Detail.Length > 0 ? error.Detail : error.Kind.ToString(), error.Exception)
    {
        Error = error;
    }

    /// <summary>Full error information.</summary>
    public SessionError Error { get; }
}
