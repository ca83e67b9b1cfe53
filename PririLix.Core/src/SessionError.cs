namespace PririLix.Core;

/// <summary>
/// A categorized error from a session. Code can act on its kind without parsing
/// message text, and it can carry technical details (exception).
/// <para>
/// <see cref="IsFatal"/> tells whether the failure disconnects the session, or whether
/// it is only a warning that does not interrupt the session.
/// </para>
/// </summary>
public sealed class SessionError
{
    public SessionError(
        SessionErrorKind kind,
        string detail,
        bool isFatal = false,
        Exception? exception = null)
    {
        Kind = kind;
        // A null detail becomes empty, so ToString and callers can test Detail.Length without a
        // null check.
        Detail = detail ?? string.Empty;
        IsFatal = isFatal;
        Exception = exception;
    }

    public SessionErrorKind Kind { get; }

    /// <summary>Whether the session will disconnect because of the failure.</summary>
    public bool IsFatal { get; }

    /// <summary>Human-readable message with the technical cause.
    /// Empty if none.</summary>
    public string Detail { get; }

    /// <summary>Underlying exception, or <c>null</c>.</summary>
    public Exception? Exception { get; }

    /// <summary>
    /// With no detail the text is just the kind, e.g. "Timeout (fatal)"; otherwise the detail
    /// follows a colon.
    /// </summary>
    public override string ToString()
        => Detail.Length > 0
            ? $"{Kind}{(IsFatal ? " (fatal)" : string.Empty)}: {Detail}"
            : $"{Kind}{(IsFatal ? " (fatal)" : string.Empty)}";
}
