using PririLix.Core;
using System.Net.WebSockets;
namespace PririLix.ILo;

/// <summary>
/// Lifts an ILO failure into the shared <see cref="SessionError"/> envelope.
///
/// <para>ILO has no password retry — a failed attempt ends the session, so no
/// <see cref="ILoConnectFailure"/> value here is a bad-credentials kind.</para>
/// </summary>
internal static class ILoErrorMapper
{
    /// <summary>
    /// The server's failure class as the shared session kind.
    /// </summary>
    internal static SessionErrorKind ToKind(ILoConnectFailure failure) => failure switch
    {
        // The target could not be reached.
        ILoConnectFailure.ConnectionFailure => SessionErrorKind.ConnectionFailed,
        ILoConnectFailure.UntrustedCertificate => SessionErrorKind.CertificateRejected,
        ILoConnectFailure.AuthenticationFailed => SessionErrorKind.AuthenticationError,
        // No credential turns Denied / NoSessions / NoLicense into a successful
        // connect: an outcome, not a protocol fault.
        ILoConnectFailure.Denied or ILoConnectFailure.NoSessions or ILoConnectFailure.NoLicense
            => SessionErrorKind.SessionTerminated,
        ILoConnectFailure.ServerError or ILoConnectFailure.BadState => SessionErrorKind.ProtocolError,
        ILoConnectFailure.InternalError => SessionErrorKind.InternalError,
        _ => SessionErrorKind.Unknown,
    };

    /// <summary>
    /// Classifies a transport exception by type, never by message text. A
    /// transport failure before the session was established is 'the target could
    /// not be reached' (<c>ConnectionFailed</c>); the same transport failure
    /// afterwards is an established session going down (<c>ConnectionLost</c>).
    /// </summary>
    internal static SessionErrorKind ClassifyException(Exception exception, bool established) => exception switch
    {
        SessionException typed => typed.Error.Kind,
        ILoConnectionException ilo => ToKind(ilo.Failure),
        OperationCanceledException => SessionErrorKind.Cancelled,
        System.Security.Authentication.AuthenticationException => SessionErrorKind.CertificateRejected,
        WebSocketException or System.Net.Sockets.SocketException or IOException
            => established ? SessionErrorKind.ConnectionLost : SessionErrorKind.ConnectionFailed,
        System.ObjectDisposedException => SessionErrorKind.ConnectionLost,
        NotSupportedException => SessionErrorKind.UnsupportedFeature,
        ArgumentException or InvalidOperationException => SessionErrorKind.InternalError,
        _ => SessionErrorKind.Unknown,
    };

    /// <summary>
    /// The kind comes from the exception's type, and isFatal is passed through as given rather than
    /// derived from that kind. The established flag matters only for WebSocket, socket and IO
    /// errors: a SocketException gives ConnectionFailed when false and ConnectionLost when true.
    /// Case order matters: ObjectDisposedException derives from InvalidOperationException, so its
    /// earlier case makes it ConnectionLost, not InternalError. Likewise TaskCanceledException is
    /// Cancelled as an OperationCanceledException.
    /// </summary>
    internal static SessionError FromException(Exception exception, bool isFatal, bool established)
        => new(ClassifyException(exception, established), exception.Message, isFatal, exception);
}
