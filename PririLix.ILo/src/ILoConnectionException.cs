using PririLix.Core;
namespace PririLix.ILo;

/// <summary>
/// The server refused or ended an ILO session with a classified failure. The
/// <see cref="ILoConnectFailure"/> carries the server's own class for it, which
/// maps to a <see cref="SessionError"/> with a session-level kind.
/// </summary>
public class ILoConnectionException : Exception
{
    /// <summary>The failure class the server reported.</summary>
    public ILoConnectFailure Failure { get; }

    /// <summary>
    /// Only the failure class decides how this exception is mapped; the message is carried as text
    /// and never used to classify it.
    /// </summary>
    public ILoConnectionException(ILoConnectFailure failure, string message, Exception? innerException = null)
        : base(message, innerException)
    {
        Failure = failure;
    }
}
