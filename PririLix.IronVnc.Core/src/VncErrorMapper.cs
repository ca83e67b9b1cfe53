/*
 * Turns failures from the native VNC layer and from .NET into the session layer's error kinds and
 * SessionError values. ToKind folds each IronVncErrorKind into a coarser SessionErrorKind.
 * ClassifyException switches on the exception type and hands native errors to ToKind.
 * FromException uses that kind to build the final SessionError, or reuses one already carried when
 * no context is added. The class holds no state.
 */
using System.Net.Sockets;
using System.Security.Authentication;
using Daldevel.IronVnc;
using PririLix.Core;

namespace PririLix.IronVnc.Core;

internal static class VncErrorMapper
{
    /// <summary>
    /// Several native kinds collapse into one session kind; for example ConnectionReset and
    /// NotConnected both become Connection. Any kind not listed here becomes Unknown.
    /// </summary>
    internal static SessionErrorKind ToKind(IronVncErrorKind kind) => kind switch
    {
        IronVncErrorKind.ServerSecurityNegotiationFailed => SessionErrorKind.SecurityNegotiation,
        IronVncErrorKind.AuthenticationFailed
        or IronVncErrorKind.ActiveDirectoryCredentialsRequired
        or IronVncErrorKind.VncPasswordRequired => SessionErrorKind.Authentication,
        IronVncErrorKind.AuthenticationLockedOut => SessionErrorKind.Unauthorized,
        IronVncErrorKind.WrongAuthenticationMode => SessionErrorKind.Protocol,
        IronVncErrorKind.ConnectionRefused
        or IronVncErrorKind.ConnectionReset
        or IronVncErrorKind.ConnectionClosed
        or IronVncErrorKind.ConnectionTimedOut
        or IronVncErrorKind.ConnectionAlreadyInProgress
        or IronVncErrorKind.NotConnected => SessionErrorKind.Connection,
        IronVncErrorKind.TlsHandshakeFailed => SessionErrorKind.TlsHandshake,
        IronVncErrorKind.ProtocolError
        or IronVncErrorKind.UnexpectedServerResponse => SessionErrorKind.Protocol,
        IronVncErrorKind.MissingPublicKey => SessionErrorKind.Unsupported,
        IronVncErrorKind.ServerRequestedReconnect => SessionErrorKind.Reconnect,
        IronVncErrorKind.ServerBusy
        or IronVncErrorKind.TooManyConnections => SessionErrorKind.ServerUnavailable,
        IronVncErrorKind.InvalidArgument
        or IronVncErrorKind.MissingHostname
        or IronVncErrorKind.InvalidHostname
        or IronVncErrorKind.InvalidPort
        or IronVncErrorKind.InvalidConfiguration => SessionErrorKind.Configuration,
        IronVncErrorKind.ImageTooLarge => SessionErrorKind.ResourceLimit,
        IronVncErrorKind.NativeAllocationFailure => SessionErrorKind.Internal,
        IronVncErrorKind.AttributeMissing
        or IronVncErrorKind.AttributeOutOfBounds
        or IronVncErrorKind.AttributeWrongType
        or IronVncErrorKind.ConstraintViolation => SessionErrorKind.Internal,
        _ => SessionErrorKind.Unknown,
    };

    /// <summary>
    /// Patterns are tried in order, so SessionException and IronVncException are checked before the
    /// general .NET types. The established flag only affects socket and I/O errors: true gives
    /// Network, false gives Timeout.
    /// </summary>
    internal static SessionErrorKind ClassifyException(Exception exception, bool established) => exception switch
    {
        SessionException wrapped => wrapped.Error.Kind,
        IronVncException native => ToKind(native.Inner.Kind),
        OperationCanceledException => SessionErrorKind.Cancelled,
        AuthenticationException => SessionErrorKind.Tls,
        SocketException or IOException => established ? SessionErrorKind.Network : SessionErrorKind.Timeout,
        ObjectDisposedException => SessionErrorKind.Network,
        PlatformNotSupportedException or NotSupportedException => SessionErrorKind.Unsupported,
        ArgumentException or InvalidOperationException => SessionErrorKind.Configuration,
        _ => SessionErrorKind.Unknown,
    };

    internal static SessionError FromException(Exception exception, bool isFatal, bool established, string? context = null)
    {
        // A SessionException with null or empty context is returned as it is, keeping its own
        // kind, message and fatal flag; isFatal and established are not used on this path.
        if (exception is SessionException wrapped && (context is null || context.Length == 0))
        {
            return wrapped.Error;
        }

        var kind = ClassifyException(exception, established);
        // With context "connect" and message "refused", the message becomes "connect: refused".
        var prefix = context is null || context.Length == 0 ? exception.Message : $"{context}: {exception.Message}";
        // For a SessionException, its stored inner exception is kept when it is not null;
        // otherwise the thrown exception itself is kept.
        var preserved = (exception as SessionException)?.Error.Exception ?? exception;
        return new SessionError(kind, prefix, isFatal, preserved);
    }
}
